/*
 * Launches the player in a straight line until a solid is hit. Entering the trigger arms it,
 * InitObject activates it once the player can move, and the action button or a vertical push
 * matching current_mode then starts ExecuteAction if FreeSpaceForAction allows it. SpecificAction
 * raycasts along transform.right and moves the player next to the first solid hit, while executing
 * shields the visuals from trigger exits.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class Traslador : MecanicaGeneral
{

    AudioClip traslador_clip;
    public LayerMask solido_layer;
    public enum mode
    {
        no_set,
        go_up,
        go_down
    }
    public mode current_mode;
    /// <summary>
    /// Maximum raycast length in world units when looking for the landing solid.
    /// </summary>
    float distancia_check = 50f;

    protected override void Awake()
    {
        base.Awake();
        // The event is static, so OnDestroy has to unsubscribe to stop it calling into a destroyed
        // object.
        ValoresGlobales.OnAfterCheckSave += CheckInitialState;
    }

    protected override void Start()
    {
        if (current_mode == mode.no_set)
        {
            Debug.LogError("Traslation mode no set!!");
        }
        traslador_clip = AudioController.instance.traslador;
        base.Start();
    }

    void CheckInitialState()
    {
        Show();
    }

    void OnDestroy()
    {
        ValoresGlobales.OnAfterCheckSave -= CheckInitialState;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Personaje.instance.inside_trigger = true;
            on_trigger = true;
            // Intermediate state: Update waits until the player is free to move before calling
            // InitObject.
            estado = Estados.activado_intermedio;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            estado = Estados.desactivado;
            Personaje.instance.inside_trigger = false;
            on_trigger = false;
            // While the action runs, the coroutine restores the outline itself at the end, so this
            // shrink-back is skipped.
            if (!executing)
            {
                _inside.DOKill(false);
                _inside.DOScale(initial_scale_inside, 0.5f).SetEase(Ease.InOutElastic);
                _outline.DOKill(false);
                _outline.DOScale(initial_scale_outline, 0.5f);
            }
        }
    }

    public override void SetOriginalState()
    {
        Personaje.instance.inside_trigger = false;
        on_trigger = false;
        _inside.DOKill(false);
        _inside.localScale = new Vector3(1f, 1f, 1f) * initial_scale_inside;
        _outline.DOKill(false);
        _outline.localScale = new Vector3(1f, 1f, 1f) * initial_scale_outline;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void InitObject()
    {
        estado = Estados.activado;
        ControlParticles.instance.Execute(transform.position);
        base.InitObject();
        TouchElement();
        
    }

    void Update()
    {
        if (on_trigger)
        {
            if (estado == Estados.activado_intermedio)
            {
                if (Personaje.instance.puede_moverse)
                {
                    InitObject();
                }
            }
            else if (estado == Estados.activado)
            {
                if (!Controlador.instance.on_pause && Personaje.instance.puede_moverse && Personaje.instance.puede_accionar)
                {
                    // current_mode only decides which vertical push counts as input, above 0.5 for
                    // go_up and below -0.5 for go_down; the action button works in either mode.
                    if(Input.GetButtonDown("Action") || 
                        (current_mode == mode.go_up && Input.GetAxis("Vertical") > .5f) || 
                        (current_mode == mode.go_down && Input.GetAxis("Vertical") < -.5f))
                    {
                        if (FreeSpaceForAction())
                        {
                            Personaje.instance.NoPuedeMoverse();
                            // The player is pulled to this object's centre in 0.25 s before the
                            // action runs.
                            Personaje.instance.ForceMoveToPosition(transform.position, .25f);

                            duration_data duration;
                            duration.duracion_accion = .25f;
                            duration.duracion_inicio = .25f;
                            duration.duracion_final = .5f;
                            StartCoroutine("ExecuteAction", duration);
                        }
                    }
                }
            }
        }
    }

    public override void SpecificAction()
    {
        executing = true;
        StartCoroutine("SpecificActionCoroutine");
    }

    IEnumerator SpecificActionCoroutine()
    {
        CameraController.instance.fast_follow = true;
        _source.PlayOneShot(traslador_clip);
        float duracion = .25f;
        // The wait before launch totals 0.25 s: 0.0625 s before the scale animation and 0.1875 s
        // after it.
        yield return new WaitForSeconds(duracion * 0.25f);
        _outline.DOScale(.1f,duracion).SetEase(Ease.InOutElastic);
        _inside.DOScale(initial_scale_inside, duracion).SetEase(Ease.InOutElastic);
        yield return new WaitForSeconds(duracion * 0.75f);

        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.right, distancia_check, solido_layer);
        if (hit)
        {
            // Stops half a unit short of the hit point along the ray, so the player ends beside
            // the solid rather than inside it.
            Vector3 nueva_pos = hit.point - new Vector2(transform.right.x * 0.5f, transform.right.y * 0.5f);
            float distancia = Vector3.Distance(Personaje.instance.transform.position, nueva_pos);
            // Travel speed is 15 units per second, so a 30-unit trip takes 2 s. With no hit, the
            // player stays put and gets control back at once.
            float duracion_for_distancia = distancia / 15;
            Personaje.instance.ForceMoveToPosition(nueva_pos, duracion_for_distancia);
            yield return new WaitForSeconds(duracion_for_distancia);
        }
        _outline.DOScale(initial_scale_outline, .25f).SetEase(Ease.InOutElastic);
        executing = false;
        Personaje.instance.PuedeMoverse();
        CameraController.instance.fast_follow = false;
    }
}
