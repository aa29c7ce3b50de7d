/*
 * Drives a zone block that the player touches, arms and then activates with the Action button,
 * turning it into a larger objective area. While the player stands in an active area, Update
 * clamps the player's position to the area along the current movement axis, and MoveNegas shifts
 * each attached MoveOnNega by the offset from the entry point. Activation follows a fixed order:
 * Activate shrinks the block stored in Controlador.instance.nega_activado, records the save flag,
 * freezes the player and starts the timed ExecuteAction coroutine. on_change stays true until the
 * objective tween finishes, and while it is set Update makes no state changes. Static events tell
 * listeners when an active zone is entered or left.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads and changes base members such as estado, showing, on_trigger, bloqueado, _inside, _outline
/// and _source in place.
/// </summary>
public class BloqueNegativo : MecanicaGeneral {

    #region events
    public delegate void EnterZoneAction(BloqueNegativo this_zone);
    public static event EnterZoneAction OnEnterZone;
    
    public delegate void ExitZoneAction(int id);
    public static event ExitZoneAction OnExitZone;


    public delegate void ChangeElementPositionsEvent(int id);
    public static event ChangeElementPositionsEvent OnChangeElementPositions;
    #endregion

    /// <summary>
    /// When set, Start activates the block at once and does not register it as
    /// Controlador.instance.nega_activado, so activating another block does not shrink it.
    /// </summary>
    public bool permanente;
    /// <summary>
    /// Counts player entries while the block is active; the player and the block are reset only
    /// once the count drops back to zero.
    /// </summary>
    public int inside_count;
    public int id_zona_negativa;
    /// <summary>
    /// Area that appears on activation; Awake reparents it, reads its collider size and hides it at
    /// zero scale.
    /// </summary>
    public Transform objective_area;
    public MoveOnNega[] move_on_negas;
    private int id_save_data;
    private Vector3 escala_objetivo;
    [HideInInspector] public Vector3 sentido;
    private Vector3 prev_position;
    private Vector3 last_direction;
    private bool on_change = false;
    /// <summary>
    /// Phase lengths for the activation animation, all taken as fractions of the sound clip in
    /// Start.
    /// </summary>
    private float duracion_efecto,duracion_inicio,duracion_achicada,duracion_agrandada;
    /// <summary>
    /// Width and height come from the objective collider's local size and are used unscaled around
    /// objective_area.position.
    /// </summary>
    private float ancho,alto;
    private AudioClip clip;

    [HideInInspector]
    public Vector3 posicion_entrada;
    [HideInInspector]
    public Vector3 actual_position;
    [HideInInspector]
    public Vector3[] posiciones_iniciales_nega;
    //Funciones de unity
    //~~~~~~~~~~~~~~~~~~~~~~~
    protected override void Awake()
    {
        base.Awake();
        // Moved under the objective_shape child and flattened to z 0 so it sits in that child's
        // plane.
        objective_area.parent = transform.FindChild("objective_shape");   
        objective_area.localPosition = new Vector3(objective_area.localPosition.x, objective_area.localPosition.y, 0);
        // Saved before the area is zeroed; ActivateDiscrete and SpecificActionCoroutine grow it
        // back to this scale.
        escala_objetivo = objective_area.localScale;
        BoxCollider2D col = objective_area.GetComponent<BoxCollider2D>();
        ancho = col.size.x;
        alto = col.size.y;
        // The collider stays off while the area is hidden, and activation turns it back on.
        col.enabled = false;
        objective_area.localScale = Vector3.zero;
        // Both subscriptions are removed in OnDestroy, because static events would otherwise keep
        // calling a destroyed block.
        Controlador.OnRestart += SetInitialConfiguration;
        ValoresGlobales.OnAfterCheckSave += CheckInitialState;
    }

    protected override void Start()
    {
        base.Start();
        prev_position = Personaje.instance.transform.position;
        clip = AudioController.instance.negativo;
        duracion_efecto = clip.length;
        // The three phases split the clip as 37.5%, 43.75% and 18.75%, which sum to the full
        // length; for a 2 s clip they are 0.75 s, 0.875 s and 0.375 s.
        duracion_inicio = duracion_efecto * .3750F;
        duracion_achicada = duracion_efecto * .4375f;
        duracion_agrandada = duracion_efecto * .1875f;
        if(permanente == true)
        {
            ActivateDiscrete(true);
        }
        else
        {
            int value;
            // The save slot is the last character of the object's name, so a name ending in 3 uses
            // slot 3 and one ending in 12 uses slot 2; names without a trailing digit are not
            // restored here.
            if (ValoresGlobales.instance.current_scene_type == Initializer.type.overworld &&  int.TryParse(name.Substring(name.Length - 1),out value))
            {
                id_save_data = value;
                // A saved 1 means the block was left active, so it is shown active again without
                // animation.
                if (ValoresGlobales.instance.zonas_negativas_estado[id_save_data] == 1)
                {
                    ActivateDiscrete(false);
                }
            }
        }
        // Allocated after any activation so its length matches move_on_negas; SetInitialPosNega
        // fills it from the elements' current positions.
        posiciones_iniciales_nega = new Vector3[move_on_negas.Length];
        SetInitialPosNega();
    }
    void SetInitialPosNega()
    {
        for (int i = 0; i < move_on_negas.Length; i++)
        {
            posiciones_iniciales_nega[i] = move_on_negas[i].transform.position;
        }
    }
    void CheckInitialState()
    {
        Show();
    }
    /// <summary>
    /// Handles player entry; any other collider only sets bloqueado, and while that flag is set,
    /// player entries are ignored here. For an active block with movable elements, it halves the
    /// player's speed factor and picks the entry point that MoveNegas measures from.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "Player")
        {
            if (!bloqueado)
            {
                if (estado == Estados.activado)
                {
                    inside_count++;
                    if (move_on_negas.Length > 0)
                    {
                        Personaje.instance.factor_magnitud_velocidad_zona_negativa = .5f;
                        if (!on_change)
                        {
                            if (Personaje.instance.puede_moverse)
                            {
                                if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                                {
                                    // While the player walks in, the entry point is the area edge
                                    // on the side the player comes from; for example, area centre
                                    // 3 and ancho 4 with the player at 6 gives entry x 5.
                                    if (Personaje.instance.transform.position.x > objective_area.position.x)
                                    {
                                        posicion_entrada.x = objective_area.position.x + ancho / 2;
                                    }
                                    else
                                    {
                                        posicion_entrada.x = objective_area.position.x - ancho / 2;
                                    }
                                }
                                else
                                {
                                    if (Personaje.instance.transform.position.y > objective_area.position.y)
                                    {
                                        posicion_entrada.y = objective_area.position.y + alto / 2;
                                    }
                                    else
                                    {
                                        posicion_entrada.y = objective_area.position.y - alto / 2;
                                    }
                                }
                            }
                            else
                            {
                                // When the player cannot move, the entry point is the player's
                                // position clamped to the area, and actual_position starts at the
                                // same value, so MoveNegas sees no offset yet.
                                actual_position = Personaje.instance.transform.position;
                                if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                                {
                                    if (Personaje.instance.transform.position.x >= objective_area.position.x + ancho / 2)
                                    {
                                        posicion_entrada.x = objective_area.position.x + ancho / 2;
                                    }
                                    else if (Personaje.instance.transform.position.x <= objective_area.position.x - ancho / 2)
                                    {
                                        posicion_entrada.x = objective_area.position.x - ancho / 2;
                                    }
                                    else
                                    {
                                        posicion_entrada.x = Personaje.instance.transform.position.x;
                                    }
                                    actual_position.x = posicion_entrada.x;
                                }
                                else
                                {
                                    if (Personaje.instance.transform.position.y >= objective_area.position.y + alto / 2)
                                    {
                                        posicion_entrada.y = objective_area.position.y + alto / 2;
                                    }
                                    else if (Personaje.instance.transform.position.y <= objective_area.position.y - alto / 2)
                                    {
                                        posicion_entrada.y = objective_area.position.y - alto / 2;
                                    }
                                    else
                                    {
                                        posicion_entrada.y = Personaje.instance.transform.position.y;
                                    }
                                    actual_position.y = posicion_entrada.y;
                                }
                            }
                        }
                        else
                        {
                            // During the activation change, the player's current position serves
                            // as both entry and current point, giving zero offset.
                            actual_position = Personaje.instance.transform.position;
                            posicion_entrada = Personaje.instance.transform.position;
                        }
                    }
                }
                else
                {
                    // Inactive or armed blocks only record the player's position.
                    actual_position = Personaje.instance.transform.position;
                    posicion_entrada = Personaje.instance.transform.position;
                }
                // Base positions are retaken on every entry, so each visit moves the elements from
                // where the last visit left them.
                SetInitialPosNega();
                Personaje.instance.inside_trigger = true;
                on_trigger = true;
                InitObject();
            }
        }
        else
        {
            bloqueado = true;
        }
    }
    /// <summary>
    /// With overlapping entries only the last exit resets. Clearing both positions to Vector3.zero
    /// stops MoveNegas from moving elements, and SetInitialConfiguration then raises OnExitZone or
    /// reverts the armed state.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            if (estado == Estados.activado)
            {
                inside_count--;
            }
            if (inside_count > 0)
            {
                return;
            }
            Personaje.instance.factor_magnitud_velocidad_zona_negativa = 1;

            actual_position = Vector3.zero;
            posicion_entrada = Vector3.zero;
            Personaje.instance.inside_trigger = false;
            on_trigger = false;

            SetInitialConfiguration();
        }
    }

    /// <summary>
    /// Same count and reset as OnTriggerExit2D, except that it leaves the player's speed factor and
    /// the stored positions untouched.
    /// </summary>
    public override void SetOriginalState()
    {
        if (estado == Estados.activado)
        {
            inside_count--;
        }
        if (inside_count > 0)
        {
            return;
        }
        
        Personaje.instance.inside_trigger = false;
        on_trigger = false;

        SetInitialConfiguration();
    }

    public override void Show()
    {
        
        base.Show();
    }
    void OnDestroy()
    {
        Controlador.OnRestart -= SetInitialConfiguration;
        ValoresGlobales.OnAfterCheckSave -= CheckInitialState;
    }
    /// <summary>
    /// Tween completion callback that ends the on_change lock set by Activate.
    /// </summary>
    void CanChangeAgain()
    {
        on_change = false;
    }
    /// <summary>
    /// Runs the base reset first. Then, only while showing, an active block raises OnExitZone and
    /// turns off the negative colours, and an inactive or armed block that is not mid-change
    /// returns to desactivado, springs its visuals back to their initial scales and stops
    /// ScaleInOut on children named a.
    /// </summary>
    void SetInitialConfiguration(){
        base.SetInitialConfiguration();
        if (showing)
        {
            if (estado == Estados.activado)
            {
                OnExitZone(id_zona_negativa);
                SelectorColoresBase.instance.ToggleNegativoColors(false);
            }
            else
            {
                if (!on_change)
                {
                    estado = Estados.desactivado;
                    // Killing the running tweens first keeps an older scale tween from fighting
                    // the new one.
                    _inside.DOKill();
                    _inside.DOScale(initial_scale_inside, 0.50F).SetEase(Ease.InOutElastic);
                    _outline.DOKill();
                    _outline.DOScale(initial_scale_outline, 0.50F);

                    for (int i = 0; i < transform.childCount; i++)
                    {
                        if (transform.GetChild(i).name == "a")
                        {
                            transform.GetChild(i).GetComponent<ScaleInOut>().StopEffect(true);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Moves each element by the offset from the entry point to actual_position. An element on the
    /// player's axis takes the offset in full, and one on the other axis takes the player's axis
    /// offset, swapped onto its own axis and scaled by 0.4. Example: entry x 5 and player at x 4
    /// give offset x -1, so a horizontal element moves -1 in x and a vertical one -0.4 in y; both
    /// are flipped when inverse_movement is set.
    /// </summary>
    void MoveNegas()
    {
        Vector3 direccion = actual_position - posicion_entrada;
        // actual_position equal to Vector3.zero is the no-entry marker set on exit, so nothing
        // moves then.
        if(actual_position != Vector3.zero)
        {
            for (int i = 0; i < move_on_negas.Length; i++)
            {
                MoveOnNega aux = move_on_negas[i];
                Vector3 dir;
                Vector3 direccion_I = direccion;
                float auxiliar = 1;
                if(aux.current_movement == MoveOnNega.MovementDirection.horizontal)
                {
                    dir = Vector3.right;
                    if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.vertical){
                        auxiliar = .4f;
                        direccion_I.y = 0;
                        direccion_I.x = direccion.y;
                    }
                }
                else
                {
                    dir = Vector3.up;
                    if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                    {
                        auxiliar = .4f;
                        direccion_I.x = 0;
                        direccion_I.y = direccion.x;
                    }
                }
                Vector3 nueva_pos = Vector3.zero;
                Vector3 coordenadas = Vector3.zero;
                if (aux.inverse_movement)
                {
                    coordenadas = -Vector3.Scale(dir, direccion_I);
                }
                else
                {
                    coordenadas = Vector3.Scale(dir, direccion_I);
                }
                // Positions are computed from the stored base rather than the element's current
                // spot, so results do not build up from frame to frame.
                nueva_pos = posiciones_iniciales_nega[i] + coordenadas * auxiliar;
                // Only the element's own axis changes; the other coordinates are copied from where
                // it is now.
                if (aux.current_movement == MoveOnNega.MovementDirection.horizontal)
                {
                    nueva_pos.y = aux.transform.position.y;
                    nueva_pos.z = aux.transform.position.z;
                }
                else
                {
                    nueva_pos.x = aux.transform.position.x;
                    nueva_pos.z = aux.transform.position.z;
                }

                if (aux.CanMove(nueva_pos))
                {
                    aux.transform.position = nueva_pos;
                }
                else
                {
                    // A blocked element is pinned to its boundary and its base moves back by the
                    // overshoot. For example, target x 10 with the boundary at 8 lowers the base
                    // by 2, so reversing direction moves the element off the boundary at once.
                    aux.transform.position = aux.SetOnBoundary(dir);
                    posiciones_iniciales_nega[i] -= nueva_pos - aux.transform.position;
                }
            }
        }
        // Update compares the next actual_position with this value to decide whether to move
        // again.
        prev_position = actual_position;
    }

    /// <summary>
    /// Does not call the base: only an active block raises OnEnterZone and turns on the negative
    /// colours, and Update calls base.InitObject directly for the armed transition.
    /// </summary>
    public override void InitObject()
    {
        if(estado == Estados.activado)
        {
            OnEnterZone(this);
            SelectorColoresBase.instance.ToggleNegativoColors(true);
        }
    }
    /// <summary>
    /// Resumes camera follow unless a zone is currently showing opened. Achicar calls this before
    /// setting desactivado, because it does nothing once the block is no longer active.
    /// </summary>
    void GoBackToTarget()
    {
        if(estado == Estados.activado)
        {
            if(!ControlZona.current_zone || (ControlZona.current_zone && !ControlZona.current_zone.showing_opened_zone))
            {
                CameraController.instance.ResumeFollow();
            }
        }
    }
    bool wait_for_release;
    // Update is called once per frame
    void Update () {
        if (wait_for_release && Input.GetButtonUp("Action"))
        {
            wait_for_release = false;
        }
        if (on_trigger && !wait_for_release)
        {
            if(estado == Estados.activado)
            {
                if (move_on_negas.Length > 0)
                {
                    Personaje.instance.no_redondear = true;
                    if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                    {
                        if (Mathf.Abs(actual_position.x - prev_position.x) > 0)
                        {
                            MoveNegas();
                        }
                    }
                    else
                    {
                        if (Mathf.Abs(actual_position.y - prev_position.y) > 0)
                        {
                            MoveNegas();
                        }
                    }
                }
            }
            if (!on_change)
            {
                if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
                {
                    sentido = Vector3.right;
                }
                else
                {
                    sentido = Vector3.up;
                }
                if(estado == Estados.activado)
                {
                    CheckInsideBoundaries();
                }
                else if(estado == Estados.desactivado)
                {
                    // A desactivado block is armed on contact once the player can move: it becomes
                    // activado_intermedio, plays particles and runs the base InitObject and
                    // TouchElement.
                    if (Personaje.instance.puede_moverse)
                    {
                        estado = Estados.activado_intermedio;
                        base.InitObject();
                        ControlParticles.instance.Execute(transform.position);
                        TouchElement();
                    }
                }else if (Input.GetButton("Action") && Personaje.instance.puede_accionar && FreeSpaceForAction())
                {
                    Activate();
                }
            }
        }
	}
    /// <summary>
    /// Sets actual_position to the player's position clamped to the area along the movement axis;
    /// at or past an edge it takes the edge coordinate and the area's z. For example, centre 3,
    /// ancho 4 and the player at 7 give x 5.
    /// </summary>
    void CheckInsideBoundaries()
    {
        if(move_on_negas.Length > 0)
        {
            Transform personaje = Personaje.instance.transform;
            if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
            {
                if (personaje.position.x < objective_area.position.x + ancho / 2
                        && personaje.position.x > objective_area.position.x - ancho / 2)
                {
                    actual_position = personaje.position;
                }
                else if (personaje.position.x >= objective_area.position.x + ancho / 2)
                {
                    actual_position = new Vector3(objective_area.position.x + ancho / 2, personaje.position.y, objective_area.position.z);
                }
                else if (personaje.position.x <= objective_area.position.x - ancho / 2)
                {
                    actual_position = new Vector3(objective_area.position.x - ancho / 2, personaje.position.y, objective_area.position.z);
                }
            }
            else
            {
                if (personaje.position.y < objective_area.position.y + alto / 2
                        && personaje.position.y > objective_area.position.y - alto / 2)
                {
                    actual_position = personaje.position;
                }
                else if (personaje.position.y >= objective_area.position.y + alto / 2)
                {
                    actual_position = new Vector3(personaje.position.x, objective_area.position.y + alto / 2, objective_area.position.z);
                }
                else if (personaje.position.y <= objective_area.position.y - alto / 2)
                {
                    actual_position = new Vector3(personaje.position.x, objective_area.position.y - alto / 2, objective_area.position.z);
                }
            }
        }
    }

    /// <summary>
    /// Instant activation used on load, with no sound, tween or player freeze; only non-permanent
    /// blocks become Controlador.instance.nega_activado.
    /// </summary>
    void ActivateDiscrete(bool es_permanente)
    {
        if (!es_permanente)
        {
            Controlador.instance.nega_activado = this;
        }
        estado = Estados.activado;
        GetComponent<BoxCollider2D>().enabled = false;
        _inside.localScale = Vector3.zero;
        _outline.localScale = Vector3.zero;
        objective_area.localScale = escala_objetivo;
        objective_area.GetComponent<BoxCollider2D>().enabled = true;
    }
    /// <summary>
    /// Only an armed block activates. The previous nega_activado is shrunk before this block is
    /// registered, so Achicar never runs on this block here.
    /// </summary>
    public void Activate()
    {
        if (estado == Estados.activado_intermedio)
        {
            if (Controlador.instance.nega_activado)
            {
                Controlador.instance.nega_activado.Achicar();
            }
            
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
            {
                ValoresGlobales.instance.zonas_negativas_estado[id_save_data] = 1;
            }
            Controlador.instance.nega_activado = this;
            // on_change blocks Update's transitions until the objective tween calls
            // CanChangeAgain.
            on_change = true;
            estado = Estados.activado;
            _source.PlayOneShot(clip);
            Personaje.instance.NoPuedeMoverse();
            Personaje.instance.ForceMoveToPosition(transform.position, .25f);
            // Timing passed to ExecuteAction, filled from the clip-based durations computed in
            // Start.
            duration_data d;
            d.duracion_accion = duracion_agrandada;
            d.duracion_inicio = duracion_inicio;
            d.duracion_final = duracion_achicada;
            StartCoroutine("ExecuteAction", d );
        }
    }

    /// <summary>
    /// Deactivates this block when another one activates. It clears the save flag, runs the player
    /// exit path, zeroes the count, restores the block's collider and visuals, and shrinks the
    /// objective area, whose tween clears on_change when it ends.
    /// </summary>
    public void Achicar()
    {
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld)
        {
            ValoresGlobales.instance.zonas_negativas_estado[id_save_data] = 0;
        }
        // Passing the player's collider to the exit handler performs the same reset as leaving the
        // zone, including OnExitZone while the block is still active.
        OnTriggerExit2D(Personaje.instance.GetComponent<Collider2D>());
        inside_count = 0;
        GetComponent<BoxCollider2D>().enabled = true;
        _inside.DOScale(initial_scale_inside, 1F);
        _outline.DOScale(initial_scale_outline, 1F);
        objective_area.DOScale(0, .5f).SetEase(Ease.InOutElastic).OnComplete(CanChangeAgain);
        // Any delayed GoBackToTarget is cancelled and run now, while estado is still activado, so
        // its check passes.
        CancelInvoke("GoBackToTarget");
        GoBackToTarget();
        estado = Estados.desactivado;
    }
   
    public override void SpecificAction(){
        StartCoroutine("SpecificActionCoroutine");
    }
    /// <summary>
    /// Second half of activation: the outline shrinks over the shrink phase, then the inside
    /// collapses and the block's own collider is switched off. The objective area then grows with
    /// its collider enabled before the player is released.
    /// </summary>
    IEnumerator SpecificActionCoroutine()
    {
        _outline.DOScale(0f, duracion_achicada).SetEase(Ease.InOutElastic);
        yield return new WaitForSeconds(duracion_achicada);
        _inside.DOScale(0, .25f).SetEase(Ease.InOutElastic);
        GetComponent<BoxCollider2D>().enabled = false;
        objective_area.DOScale(escala_objetivo, duracion_agrandada).SetEase(Ease.InOutElastic).OnComplete(CanChangeAgain);
        objective_area.GetComponent<BoxCollider2D>().enabled = true;
        SetInitialConfiguration();
        Personaje.instance.PuedeMoverse();
    }
    public BoxCollider2D GetObjectiveCollider()
    {
        return objective_area.GetComponent<BoxCollider2D>();
    }
}
