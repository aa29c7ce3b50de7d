/*
 * Makes a collectable 2D node that the player picks up by entering its trigger. Trigger callbacks
 * set on_trigger, and Update consumes it each frame, so a player who stays inside while unable to
 * move still takes the node once movement is allowed. Taking the node recolors the player and
 * starts the player's TakeNode coroutine with this transform. It also shrinks the sprite, plays
 * the effect, zooms the camera and recolors nearby solids. Activar and Desactivar start and stop a
 * repeating pulse, and Desactivar chooses whether the node vanishes or comes back.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Target : MonoBehaviour
{
    /// <summary>
    /// While true, Update disables the collider and clears on_trigger, so the node cannot be taken
    /// again until Desactivar(false) resets it.
    /// </summary>
    public bool activado;
    private GameObject efecto;
    public SpriteRenderer _renderer;
    private BoxCollider2D _collider;
    private GameObject onda_indicador;

    public bool highlight_on_start = true;

    public GameObject onda;

    private bool on_trigger;

    /// <summary>
    /// Captured in Awake before any tween runs. Highlight and ActivarCoroutine declare locals with
    /// the same name, read from the current scale, which hide this field.
    /// </summary>
    private Vector3 escala_inicial;

    void Awake()
    {
        _renderer = transform.FindChild("Front").GetComponent<SpriteRenderer>();
        escala_inicial = _renderer.transform.localScale;
        _collider = GetComponent<BoxCollider2D>();
    }

    IEnumerator Start()
    {
        
        if (onda)
        {
            onda_indicador = Instantiate(onda, transform.position, Quaternion.identity);
        }
        efecto = transform.FindChild("Efecto").gameObject;
        if (highlight_on_start)
        {
            // The random 0.5–1.5 s delay keeps several targets from pulsing in unison.
            yield return new WaitForSeconds(Random.Range(0.5f,1.5f));
            StartCoroutine("Highlight");
        }
    }

    void Update()
    {
        if (activado)
        {
            _collider.enabled = false;
            on_trigger = false;
        }
        else
        {
            _collider.enabled = true;
            if (on_trigger)
            {
                if (Personaje.instance.puede_moverse)
                {
                    TakeNode();
                }
                
            }
        }
    }

    IEnumerator Highlight()
    {
        // With scale 1, the sprite grows to 1.125 over 0.25 s, and then eases back to 1 over 0.5
        // s.
        float escala_inicial = _renderer.transform.localScale.x;
        float incremento = 0.125f, duracion = 0.25f;
        _renderer.transform.DOScale(escala_inicial + incremento, duracion).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(duracion);
        if (onda)
        {
            GameObject on = Instantiate(onda, transform.position, Quaternion.identity);
            on.GetComponent<OndaIndicador>().EjecutarUnaVez(true);
        }
        _renderer.transform.DOScale(escala_inicial, duracion * 2f);
    }

    public void Activar()
    {
        if (onda_indicador)
        {
            // Started by name so that Desactivar's StopCoroutine("ActivarCoroutine") can stop it.
            StartCoroutine("ActivarCoroutine");
        }
    }

    IEnumerator ActivarCoroutine()
    {
        OndaIndicador onda = onda_indicador.GetComponent<OndaIndicador>();
        float escala_inicial = _renderer.transform.localScale.x;
        float incremento = 0.5f, duracion = 1f;
        // Each cycle grows for 1 s and fires the wave. The 1 s shrink then runs during the 5 s
        // wait, so the pulse repeats every 6 s.
        while (true)
        {
            _renderer.transform.DOScale(escala_inicial + incremento, duracion).SetEase(Ease.InBack);
            yield return new WaitForSeconds(duracion);
            onda.EjecutarUnaVez(false);
            _renderer.transform.DOScale(escala_inicial, duracion);
            yield return new WaitForSeconds(5f);
        }
    }

    public void Desactivar(bool is_completed = false)
    {
        StopCoroutine("ActivarCoroutine");
        if (is_completed)
        {
            // DOKill(false) drops running tweens without completing them, so the scale doesn't
            // jump before the new tween starts.
            _renderer.transform.DOKill(false);
            _renderer.transform.DOScale(0f, 1f).SetEase(Ease.InOutElastic);
        }
        else
        {
            // Only this branch clears activado. A completed node stays inactive and shrinks to
            // zero.
            activado = false;
            _renderer.transform.DOKill(false);
            _renderer.transform.DOScale(escala_inicial, 1f).SetEase(Ease.InOutElastic);
        }
        
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // The on_trigger guard ignores repeated enters, for example from a second player collider.
        if(col.tag == "Player" && !on_trigger)
        {
            on_trigger = true;
            Personaje.instance.inside_trigger = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player" && on_trigger)
        {
            on_trigger = false;
            Personaje.instance.inside_trigger = false;
        }
    }

    void TakeNode()
    {
        // Alpha is forced to 1 so the player always receives an opaque color.
        Color color = _renderer.color;
        color.a = 1f;
        Personaje.instance.ChangeColors(color);
        // The player's earlier TakeNode run is stopped first, so the new one starts cleanly with
        // this transform.
        Personaje.instance.StopCoroutine("TakeNode");
        Personaje.instance.StartCoroutine("TakeNode",transform);

        activado = true;

        _renderer.transform.DOScale(Vector2.zero, 1f).SetEase(Ease.InOutElastic);

        ActivarEfecto();

        StartCoroutine("IluminarBloques");
    }

    IEnumerator IluminarBloques()
    {
        SelectorColoresBase.instance.ChangeColor();


        Controlador.instance.main_camera.DOKill(false);
        // DOKill clears any earlier zoom first. The camera then zooms in by 2 units over 0.25 s
        // and returns over 0.5 s.
        Controlador.instance.main_camera.DOOrthoSize(Controlador.instance.ortho_size_global - 2f, 0.25f);
        yield return new WaitForSeconds(0.25f);
        Controlador.instance.main_camera.DOOrthoSize(Controlador.instance.ortho_size_global, 0.5f);

        float tiempo = 1f;
        Color color_ref = _renderer.color;
        // The three-argument constructor sets alpha to 1, so each subtraction also lowers alpha.
        // For white, the shades are (1,1,1,1), (0.925,0.8525,0.9725,0.75) and
        // (0.85,0.705,0.945,0.5).
        Color lum_color = new Color(0.30f, 0.59f, 0.11f);

        Color[] colores = { color_ref, color_ref - (lum_color *(.25f)), color_ref - (lum_color * (.5f)) };

        // Every collider within 10 world units is returned. Only those whose SolidoGeneral has
        // color_random set are recolored.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 10f);
       
        foreach(Collider2D col in cols)
        {
            if (col.gameObject.GetComponent<SolidoGeneral>() && col.gameObject.GetComponent<SolidoGeneral>().color_random)
            {
                // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
                col.gameObject.GetComponent<SolidoGeneral>().CambiarColorPorAgarrarTarget(colores[Random.Range(0, 3)], tiempo);
            }
        }
    }

    void ActivarEfecto()
    {
        if (efecto)
        {
            efecto.transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 1f);
            // When the fade completes, Terminar resets the effect so it can play again.
            efecto.GetComponent<Renderer>().material.DOFade(0f, 1f).OnComplete(Terminar);
        }
    }

    void Terminar()
    {
        if (efecto)
        {
            efecto.transform.localScale = Vector3.zero;
            // Copying the root renderer's material color undoes the fade to zero alpha.
            efecto.GetComponent<Renderer>().material.color = GetComponent<Renderer>().material.color;
        }
    }
}
