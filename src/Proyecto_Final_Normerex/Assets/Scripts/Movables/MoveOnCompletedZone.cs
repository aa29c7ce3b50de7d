using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shifts this object by desplazamiento once per zone completion. Move does it with sound, camera
/// shake and a bounce tween, while SetElement places it instantly. desplazado blocks a second Move
/// until ResetValues clears it.
/// </summary>
public class MoveOnCompletedZone : MonoBehaviour
{
    AudioSource _source;
    AudioClip[] clips;

    public Vector3 desplazamiento;
    EtherealObject ethereal_object;

    public bool desplazado;
    bool showing_change;

    public bool dont_show_line;
    MovableOutline outline;

    private void Awake()
    {
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        ethereal_object = gameObject.GetComponent<EtherealObject>();
        // dont_show_line must be set in the inspector, because it is read in Awake.
        if (!dont_show_line)
        {
            outline = gameObject.AddComponent<MovableOutline>();
        }
    }

    private void Start()
    {
        clips = AudioController.instance.open_zone;
    }

    public void ResetValues()
    {
        desplazado = false;
    }

    public void Move(float tiempo_espera)
    {
        if (!desplazado)
        {
            desplazado = true;
            _source.PlayOneShot(clips[Random.Range(0, clips.Length)],1);
            CameraController.instance.Shake(tiempo_espera);
            transform.DOMove(transform.position + desplazamiento, tiempo_espera).SetEase(Ease.OutBounce);
            if (outline)
            {
                outline.Highlight(Color.white);
            }
        }
    }

    public void SetElement()
    {
        desplazado = true;

        if (outline)
        {
            outline.HighlightDiscrete(Color.white);
        }

        if (GetComponent<SolidoGeneral>())
        {
            // Unlike Move, SetElement does not check desplazado, so each call adds the offset
            // again.
            GetComponent<SolidoGeneral>().transform.position += desplazamiento;
        }
        else
        {
            // Objects without SolidoGeneral go through EtherealObject, with the offset passed
            // through UpdateTraslation along with a 0.
            ethereal_object.UpdateTraslation(desplazamiento, 0);
        }
    }
}
