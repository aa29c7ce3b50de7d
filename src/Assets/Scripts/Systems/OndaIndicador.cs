/*
 * Plays a single pulse with a sound. The sprite grows from zero to ancho_max over 2 seconds while
 * fading out over 1.75 seconds, with the clip taken from AudioController.call.
 */
using DG.Tweening;
using UnityEngine;

public class OndaIndicador : MonoBehaviour
{
    public float ancho_max;

    bool activado;

    SpriteRenderer _renderer;

    AudioSource _source;

    AudioClip clip;

    private void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        _renderer = GetComponent<SpriteRenderer>();
    }
    void Start()
    {
        clip = AudioController.instance.call;
    }
    public void EjecutarUnaVez(bool destroy_on_complete = true)
    {
        // Ignores calls while a transform tween is still running, so pulses never overlap.
        if (!DOTween.IsTweening(transform))
        {
            _source.PlayOneShot(clip);
            transform.localScale = Vector3.zero;
            _renderer.color = Color.white;

            if (destroy_on_complete)
            {
                // The object is destroyed when the fade ends, 0.25 seconds before the scale tween
                // would finish.
                _renderer.DOFade(0, 1.75f).OnComplete(Destruir);
            }
            else
            {
                _renderer.DOFade(0, 1.75f);
            }

            transform.DOScale(new Vector3(ancho_max, ancho_max, 1), 2);
        }
    }
    void Destruir()
    {
        Destroy(gameObject);
    }
    public void Desactivar()
    {
        // Kills only tweens targeting the transform, so a running sprite fade continues.
        transform.DOKill();
        activado = false;
    }
}
