/*
 * Runs a rotator pad. When the player stands on it and presses Action, it asks Personaje to rotate
 * the camera and turns every ObjetosQueRotan group that shares its id_rotador by 90 degrees.
 * Meanwhile its inner shape grows in step with the rotator sound. Update moves the state from
 * desactivado to activado_intermedio (crosses shown) to activado. SpecificAction's grow tween ends
 * in BackToNormal, which checks the turned objects for overlaps: on success their rotation is
 * baked into scale and the hierarchy is rebuilt; on failure RevertirRotacion runs the action again
 * with revirtiendo set. Restarts and leaving the pad reset the scales and hide the crosses.
 */
using UnityEngine;
using DG.Tweening;

//En determinado momento vamos a necesitar que todos los objetos vuelvan a su posición en escala original
//Cuando están sobre el jugador
public class Rotador : MecanicaGeneral
{
    //Cada rotador cuenta con un identificador para saber que puntos le corresponden rotar
    public int id_rotador;

    public delegate void FixRotatedAction();
    /// <summary>
    /// Raised after a successful correction pass has baked the turned objects. It is static, so
    /// listeners hear every rotator.
    /// </summary>
    public static event FixRotatedAction OnEndFix;

    /// <summary>
    /// Value returned by RotarCamara. Vertical turns the groups +90 degrees on z; anything else
    /// turns them -90.
    /// </summary>
    Personaje.tipo_movimiento next_rotation_state;

    private Transform punto_referencia;

    //Estas variables dependen del audio para poder hacer más cortos o largos los tiempos en los que
    //el rotador colorea, gira e invierte su estado
    float duracion_total;
    /// <summary>
    /// Phase lengths carved from the rotator clip in Start. The three fractions add up to exactly
    /// one.
    /// </summary>
    float duracion_inicio;
    float duracion_giro;
    float duracion_final;

    /// <summary>
    /// Groups whose id_rotador matches this one. check_puntos_rotacion is set only when at least
    /// one exists, and it guards every use of the array.
    /// </summary>
    ObjetosQueRotan[] puntos_de_rotacion;
    bool check_puntos_rotacion;

    AudioClip rotador_clip;

    /// <summary>
    /// Set when Action was pressed without free space, so a held button does not retry every frame.
    /// It is cleared when the button is released.
    /// </summary>
    bool wait_for_release;
    bool revirtiendo; //Se mete flag para que no intente revertir la reversión

    protected override void Awake()
    {
        base.Awake();
        // Subscriptions made here are removed in OnDestroy, so a destroyed rotator is not called
        // by later restarts or save checks.
        Controlador.OnRestart += SetInitialConfiguration;
        ValoresGlobales.OnAfterCheckSave += CheckInitialState;
    }

    protected override void Start()
    {
        rotador_clip = AudioController.instance.rotador;
        // Example: a 2 second clip gives a 0.31 s start, a 0.805 s turn and a 0.885 s end.
        duracion_total = rotador_clip.length;

        //Ajustando los tiempos de sonido a las animaciones en escena
        duracion_inicio = duracion_total * 0.155f;
        duracion_giro = duracion_total * 0.4025f;
        duracion_final = duracion_total * 0.4425f;

        // Scale the inner shape grows to during the turn in SpecificAction.
        final_scale_inside = 20f;

        Vector3 pos = transform.position;
        pos.z = -8;
        transform.position = pos;

        // Two passes over the same scene query: the first counts matches to size the array, and
        // the second fills it.
        int cantidad_puntos = 0;

        //Acumulador para crear el array y hacer la asignación
        foreach (ObjetosQueRotan puntos in FindObjectsOfType<ObjetosQueRotan>())
        {
            if(puntos.id_rotador==id_rotador)
            {
                cantidad_puntos++;
            }
        }

        if(cantidad_puntos>0)
        {
            check_puntos_rotacion = true;
            puntos_de_rotacion = new ObjetosQueRotan[cantidad_puntos];

            int count = 0;

            //Acumulador para crear el array y hacer la asignación
            foreach (ObjetosQueRotan puntos in FindObjectsOfType<ObjetosQueRotan>())
            {
                if(puntos.id_rotador==id_rotador)
                {
                    puntos_de_rotacion[count] = puntos;
                    count++;
                }
            }
        }

        base.Start();
    }

    void CheckInitialState()
    {
        Show();
    }

    private void OnDestroy()
    {
        Controlador.OnRestart -= SetInitialConfiguration;
        ValoresGlobales.OnAfterCheckSave -= CheckInitialState;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Personaje.instance.inside_trigger = true;
            on_trigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Personaje.instance.inside_trigger = false;
            on_trigger = false;
            SetInitialConfiguration();
        }
    }

    /// <summary>
    /// Same reset as leaving the trigger, callable from outside; RandomMechanic calls it when the
    /// player exits its area.
    /// </summary>
    public override void SetOriginalState()
    {
        Personaje.instance.inside_trigger = false;
        on_trigger = false;
        SetInitialConfiguration();
    }

    public override void Show()
    {
        base.Show();
    }

    //Tick de inicio, muestra los crosses que va a usar
    public override void InitObject()
    {
        base.InitObject();

        // Shows the crosses of every matching group as a preview of what will turn.
        if (check_puntos_rotacion)
        {
            foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
            {
                //Mostrar crosses
                puntos.ShowCross();
            }
        }
    }

    public override void SetInitialConfiguration()
    {
        base.SetInitialConfiguration();

        // Killing the tweens first keeps a running scale tween from fighting the reset. This is
        // skipped while executing, so a rotation in progress keeps its own tweens.
        if (!executing)
        {
            //La escala del objeto que colorea que el personaje es reseteada
            _inside.DOKill();
            _inside.DOScale(initial_scale_inside, .5f).SetEase(Ease.InOutElastic);

            _outline.DOKill();
            _outline.DOScale(initial_scale_outline, .5f);
        }

        if (check_puntos_rotacion)
        {
            foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
            {
                //Oculta crosses, último tween
                puntos.HideCross();
            }
        }
    }

    void Update()
    {
        if (wait_for_release && Input.GetButtonUp("Action"))
        {
            wait_for_release = false;
        }

        if (on_trigger && !wait_for_release)
        {
            if (estado != Estados.activado)
            {
                // On the first frame on the pad, the rotator is armed, shows its crosses and plays
                // the touch feedback, but only if the player may move.
                if (estado == Estados.desactivado)
                {
                    if (Personaje.instance.puede_moverse)
                    {
                        InitObject();
                        estado = Estados.activado_intermedio;
                        ControlParticles.instance.Execute(transform.position);

                        TouchElement();
                    }
                }
                else if (estado == Estados.activado_intermedio)
                {
                    if (!Controlador.instance.on_pause && Personaje.instance.puede_moverse && Personaje.instance.puede_accionar && Input.GetButton("Action"))
                    {
                        // Blocked space leaves the state at activado_intermedio, and
                        // wait_for_release forces a release and a fresh press of Action.
                        if (FreeSpaceForAction())
                        {
                            executing = true;
                            _source.PlayOneShot(rotador_clip);
                            // Camera tweens are killed before the player is frozen and pulled to
                            // the pad centre in 0.25 s. ExecuteAction then runs with the
                            // clip-derived timings.
                            Controlador.instance.main_camera.DOKill();
                            estado = Estados.activado;
                            Personaje.instance.NoPuedeMoverse();
                            Personaje.instance.ForceMoveToPosition(transform.position, .25f);
                            duration_data tiempos;
                            tiempos.duracion_accion = duracion_giro;
                            tiempos.duracion_inicio = duracion_inicio;
                            tiempos.duracion_final = duracion_final;
                            StartCoroutine("ExecuteAction", tiempos);
                        }
                        else
                        {
                            wait_for_release = true;
                        }
                    }
                }
            }
        }
        else
        {
            // Off the pad, the state falls back to desactivado unless a rotation is still
            // executing.
            if (!executing)
            {
                estado = Estados.desactivado;
            }
        }
    }

    //Intentar corregir puntos de giro interceptados
    bool CorregirObjetosQueRotan()
    {
        //Si llamo este método es porque sé que puedo corregir
        if (revirtiendo) return true;
        
        // While reverting, the early return above accepts the state as it is, with no overlap
        // test, scale swap or OnEndFix.
        if (check_puntos_rotacion)
        {
            //Por cada grupo de puntos
            foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
            {
                //Por cada punto del grupo
                foreach (Transform ts in puntos.objects_to_rotate)
                {
                    //i. Buscar solapamientos
                    Collider2D[] col = Physics2D.OverlapBoxAll(ts.transform.position, ts.transform.lossyScale * .9f, ts.transform.rotation.eulerAngles.z, (1 << 8) | (1 << 10));
                    // The box query above uses 90% of the object's world size and its z angle on
                    // layers 8 and 10, so neighbours that only touch edges are not hit.
                    bool choque_personaje = false;
                    //Si intercepta un objeto, o dos, diferente de él mismo, interceptaje activado.
                    foreach (Collider2D p_con_p in col)
                    {
                        if (p_con_p.transform != ts)
                        {
                            // Hits on layer 8 glow as blocked, and a hit on the player triggers
                            // its error; the object's own collider is skipped here.
                            if (p_con_p.gameObject.layer == 8)
                            {
                                p_con_p.GetComponent<SolidoGeneral>().BlockedGlow();
                            }
                            else if (p_con_p.GetComponent<Personaje>())
                            {
                                p_con_p.GetComponent<Personaje>().PersonajeError();
                                choque_personaje = true;
                            }
                        }
                    }

                    // Fails on a player hit or on two or more colliders in the box. The first
                    // failing object returns at once, so later objects are neither checked nor
                    // highlighted.
                    if(choque_personaje||col.Length>1)
                    {
                        return false;
                    }
                }
            }

            //Si pasó la instancia anterior, entonces puede iniciar la rotación.
            foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
            {
                foreach (Transform ts in puntos.objects_to_rotate)
                {
                    // Rotation is baked into scale: after a quarter turn, a (3, 1) object becomes
                    // scale (1, 3) with zero rotation. Dependent movers and outline boundaries are
                    // then recomputed.
                    float x = ts.localScale.x;
                    float y = ts.localScale.y;

                    ts.localScale = new Vector3(y, x, 1);
                    ts.rotation = Quaternion.Euler(Vector3.zero);
                    if(ts.GetComponent<MoveWithTrigger>())
                    {
                        ts.GetComponent<MoveWithTrigger>().CorregirCuandoRota();
                    }
                    if(ts.GetComponent<MoveOnNega>())
                    {
                        ts.GetComponent<MoveOnNega>().CorregirCuandoRota();
                    }
                    ts.GetComponent<MovableOutline>().UpdateBoundaries();
                }
            }

            OnEndFix();
        }
        
        return true;
    }

    public override void SpecificAction()
    {
        next_rotation_state = Personaje.instance.RotarCamara(duracion_giro);

        if (check_puntos_rotacion)
        {
            foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
            {
                puntos.HideCross();

                foreach (Transform ts in puntos.objects_to_rotate)
                {
                    // Each object is parented to its group, so rotating the group carries it
                    // around the group's pivot.
                    ts.parent = puntos.transform;
                }

                if (next_rotation_state == Personaje.tipo_movimiento.vertical)
                {
                    // Passing the angle through Quaternion.Euler normalizes it, so 300 + 90 gives
                    // 30 rather than 390.
                    Vector3 rotacion_final = Quaternion.Euler(puntos.transform.localRotation.eulerAngles + Vector3.forward * 90).eulerAngles;

                    puntos.transform.DORotate(rotacion_final, duracion_giro).SetEase(Ease.InOutExpo);
                    //Rotar puntos de rotación
                }
                else
                {
                    //Calcular ángulos de rotación
                    Vector3 rotacion_final = Quaternion.Euler(puntos.transform.localRotation.eulerAngles - Vector3.forward * 90).eulerAngles;

                    puntos.transform.DORotate(rotacion_final, duracion_giro).SetEase(Ease.InOutExpo);
                    //Rotar puntos de rotación
                }
            }
        }

        // The outline shrinks quickly while the inner shape grows to final_scale_inside over the
        // turn. Completion of that tween calls BackToNormal.
        _outline.DOScale(.1f, .25f).SetEase(Ease.InOutElastic);
        Vector3 _fscale = new Vector3(final_scale_inside, final_scale_inside, 1f);

        _inside.DOScale(_fscale, duracion_giro).SetEase(Ease.InOutElastic).OnComplete(BackToNormal);
    }

    //Luego del Callback de asegurarse de que no existan choques entre shapes y puntos de rotación
    void BackToNormal()
    {
        // On success the pad shrinks back, ResetExecuting runs when that tween ends, and the
        // player may move again.
        if (CorregirObjetosQueRotan())
        {
            revirtiendo = false;
            _inside.DOKill();
            _inside.DOScale(initial_scale_inside, .25f).SetEase(Ease.InOutElastic).OnComplete(ResetExecuting);

            _outline.DOKill();
            _outline.DOScale(initial_scale_outline, .15f);

            if (check_puntos_rotacion)
            {
                foreach (ObjetosQueRotan puntos in puntos_de_rotacion)
                {
                    // The first object of each group goes under SelectorColoresBase and the rest
                    // become its children, undoing the group parenting from SpecificAction.
                    puntos.objects_to_rotate[0].parent = SelectorColoresBase.instance.transform;
                    for (int i = 1; i < puntos.objects_to_rotate.Length; i++)
                    {
                        puntos.objects_to_rotate[i].parent = puntos.objects_to_rotate[0];
                    }
                }
            }
            Personaje.instance.PuedeMoverse();
        }
        else
        {
            // A failed check runs the whole action again instead of releasing the player.
            RevertirRotacion();
        }
    }

    void RevertirRotacion()
    {
        // revirtiendo makes the next CorregirObjetosQueRotan accept without checking, so a
        // reversal is never itself reverted.
        revirtiendo = true;
        executing = true;
        Controlador.instance.main_camera.DOKill();
        estado = Estados.activado;
        duration_data tiempos;
        tiempos.duracion_accion = duracion_giro;
        tiempos.duracion_inicio = duracion_inicio;
        tiempos.duracion_final = duracion_final;
        StartCoroutine("ExecuteAction", tiempos);
    }

    void ResetExecuting()
    {
        // Runs when the shrink tween ends. Until then, Update keeps the state and
        // SetInitialConfiguration leaves the scales alone.
        estado = Estados.desactivado;
        executing = false;
    }
}
