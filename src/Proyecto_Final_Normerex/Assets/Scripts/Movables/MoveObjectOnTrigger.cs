/*
 * Acts as an invisible trigger zone. When the player first enters it, it tweens one object forward
 * and another back by a set displacement, and once the move ends it plays a randomly varied
 * opening sound. A shake duration above zero raises the light controller's high-pass, and above
 * 0.5 it also selects the final-zone clips and punches the camera rotation.
 */
using DG.Tweening;
using UnityEngine;

public class MoveObjectOnTrigger : MonoBehaviour
{

    /// <summary>
    /// Shared by every instance, so each sound steps away from the clip index the previous trigger
    /// used, even across zones.
    /// </summary>
    public static int last_value_used = -1;

    AudioSource _source;
    AudioClip[] clips;

    public Vector3 desplazamiento;
    public Transform traslado_pos, traslado_neg;

    public float duracion_shake;

    float volumen_usado = 0.5f;

    private void Start()
    {
        // The same 0.5 threshold later turns on the camera punch, so shaking zones also use the
        // final-zone clips.
        if(duracion_shake > 0.5f)
        {
            clips = AudioController.instance.open_last_zone;
        }
        else
        {
            clips = AudioController.instance.open_zone;
        }

        GetComponent<SpriteRenderer>().enabled = false;
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            // Disabling the collider makes the zone fire only once.
            GetComponent<BoxCollider2D>().enabled = false;
            if (traslado_pos)
            {
                traslado_pos.DOMove(traslado_pos.position + desplazamiento, 0.25f).SetEase(Ease.OutBounce).OnComplete(EjecutarSonido);
            }

            if (traslado_neg)
            {
                // The sound is attached to only one tween: the forward one when it exists,
                // otherwise this one.
                traslado_neg.DOMove(traslado_neg.position - desplazamiento, 0.25f).SetEase(Ease.OutBounce).OnComplete(traslado_pos ? null : (TweenCallback)EjecutarSonido);
            }

        }
    }

    void EjecutarSonido()
    {
        if (duracion_shake > 0)
        {
            FindObjectOfType<ControlLuz>().IncrementarHighPass();
            if (duracion_shake > 0.5f)
            {
                Controlador.instance.main_camera.transform.DOPunchRotation(Vector3.forward, duracion_shake, 10, 1);
            }
        }

        if (last_value_used == -1)
        {
            last_value_used = Random.Range(0, clips.Length);
            AudioClip _clip = clips[last_value_used];
            _source.PlayOneShot(_clip);
        }
        else
        {
            // The index moves by 1 or 2 in a random direction. Overshooting resets to the opposite
            // end rather than wrapping, so with 5 clips 4+2 gives 0 and 1−2 gives 4.
            if (Random.Range(0, 2) == 0)
            {
                last_value_used += Random.Range(1, 3);
            }
            else
            {
                last_value_used -= Random.Range(1, 3);
            }

            if (last_value_used >= clips.Length)
            {
                last_value_used = 0;
            }
            else if (last_value_used < 0)
            {
                last_value_used = clips.Length - 1;
            }

            _source.PlayOneShot(clips[last_value_used]);
        }
    }
}
