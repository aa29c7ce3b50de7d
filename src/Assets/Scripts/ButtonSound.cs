/*
 * Plays a quiet random selection sound when this UI element gets selected, unless its menu's
 * CanvasGroup is non-interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSound : MonoBehaviour, ISelectHandler {
    AudioSource _source;
    CanvasGroup _group;

    void Start()
    {
        // The CanvasGroup is looked for on the parent, then on the grandparent if the parent has
        // none.
        if(transform.parent.GetComponent<CanvasGroup>())
        {
            _group = transform.parent.GetComponent<CanvasGroup>();
        }
        else
        {
            _group = transform.parent.parent.GetComponent<CanvasGroup>();
        }
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
    }
    public void OnSelect(BaseEventData eventData)
    {
        if (_group.interactable)
        {
            _source.PlayOneShot(AudioController.instance.RandomSelectSound(), .25f);
        }
    }
}
