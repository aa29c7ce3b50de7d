using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pushes a target out by desplazamiento when the player, in the matching movement type, enters
/// this trigger, and pulls it back when the player leaves. Update runs a three-state cycle. Entry
/// tweens the target out, and ExecuteSound marks it final after 0.1 s. Exit from the final state
/// tweens it back, and DejaDeMoverse resets it to inicial. Input during transicion is held until
/// that state ends.
/// </summary>
public class MoveOnApproach : MonoBehaviour
{
    AudioSource _source;
    AudioClip[] clips;

    public Transform target;
    public Vector3 desplazamiento;
    private Vector3 initial_position;

    enum posicion
    {
        inicial,
        transicion,
        final
    }

    posicion posicion_actual;
    bool on_trigger;

    public GameObject onda;
    public Personaje.tipo_movimiento referencia;

    private void Start()
    {
        clips = AudioController.instance.move_on_approach;
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;

        // Volume is half the larger of the target's x and y scale. For example, scale (3,1) gives
        // 1.5.
        float _chosen_scale = target.localScale.x > target.localScale.y ? target.localScale.x : target.localScale.y;
        _source.volume = _chosen_scale / 2;

        GetComponent<SpriteRenderer>().enabled = false;

        // Every such trigger is parented under one shared container, which is created if it is
        // missing.
        if (GameObject.Find("ContenedorTriggers"))
        {
            transform.parent = GameObject.Find("ContenedorTriggers").transform;
        }
        else
        {
            GameObject _new = new GameObject("ContenedorTriggers");
            transform.parent = _new.transform;
        }
        // The rest position is stored once here, so both tweens are measured from it rather than
        // from wherever the target currently is.
        initial_position = target.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && referencia == Personaje.instance.tipo_actual)
        {
            on_trigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player" && referencia == Personaje.instance.tipo_actual)
        {
            on_trigger = false;
        }
    }

    void Update()
    {
        if(on_trigger)
        {
            if(posicion_actual == posicion.inicial)
            {
                posicion_actual = posicion.transicion;
                // DOKill stops any tween still running on the target before a new one starts.
                target.DOKill();
                target.DOMove(initial_position + desplazamiento, 0.25f).SetEase(Ease.OutBounce);
                Invoke("ExecuteSound", 0.1f);
            }
        }
        else
        {
            if (posicion_actual == posicion.final)
            {
                posicion_actual = posicion.transicion;
                target.DOKill();
                target.DOMove(initial_position, 0.5f).OnComplete(DejaDeMoverse);
            }
        } 
    }

    void DejaDeMoverse()
    {
        posicion_actual = posicion.inicial;
    }

    void ExecuteSound()
    {
        // This state is set before the 0.25 s tween ends, so a player who leaves early sees the
        // return begin at about 0.1 s.
        posicion_actual = posicion.final;
        if (onda)
        {
            _source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
            // The wave spawns one unit toward -z from the target and scales from the target's size
            // to six times it.
            GameObject _new = Instantiate(onda, target.position - Vector3.forward, target.rotation);
            _new.GetComponent<OndaController>().EjecutarOnda(target.position - Vector3.forward, target.localScale, target.localScale * 6, 1, Color.white);
        }
    }
}
