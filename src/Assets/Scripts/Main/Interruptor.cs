/*
 * Implements a switch mechanic with a circle on each side that toggles between off and on and
 * moves the linked MoveWithTrigger objects. Entering the trigger marks it half-active, and Update
 * then calls InitObject to grow the circle on the player's side and highlight the linked objects.
 * Pressing Action with free space starts the ExecuteAction coroutine, and SpecificAction carries
 * the player to the opposite side, flips the state (saving it in the overworld) and updates the
 * linked objects. When the inside tween finishes, BackToNormal checks that every object's target
 * spot is clear and otherwise restarts the action through RevertirCambio. Saved states are
 * reapplied without animation through the OnAfterCheckSave event.
 */
using UnityEngine;
using DG.Tweening;

public class Interruptor : MecanicaGeneral
{
    public bool use_other_traslation;
    public enum start_position {
        none, right, left
    }
    public start_position set_pos;
    private bool in_overworld;

    public int id_interruptor;
    public MoveWithTrigger[] objetos_referencia;

    private Vector3 enter_position;
    private ParticleSystem _particles;

    private float initial_scale = 0.01f;
    private float final_scale = 0.1f;

    private Vector3 initial_size;
    private Vector3 size_contorno;
    private Transform _right;
    private Transform _left;

    /// <summary>
    /// Interaction phase: desactivado outside the trigger, activado_intermedio after entry until
    /// InitObject runs, and activado while Action can fire.
    /// </summary>
    private Estados estado_general;

    public enum estado_interruptor {
        off, on
    }
    private estado_interruptor estado_inicial;
    public estado_interruptor estado_actual;
    /// <summary>
    /// Sets whether the switch counts as active when it is off.
    /// </summary>
    public bool off_is_activation;
    /// <summary>
    /// Set by CheckInitialState and never cleared, so later Show calls skip moving the player.
    /// </summary>
    private bool initial;

    private AudioClip[] clips;
    private AudioClip clip_interruptor_on;

    protected override void Awake() {
        base.Awake();
        // The circles are found under inside here, before Start or Show reparent inside's children
        // away from it.
        _right = transform.FindChild("inside").FindChild("right_circle");
        _left = transform.FindChild("inside").FindChild("left_circle");
        initial_size = _inside.localScale;
        // Static subscriptions; OnDestroy removes both so destroyed switches receive no callbacks.
        Personaje.OnRotate += RotateTrigger;
        ValoresGlobales.OnAfterCheckSave += CheckInitialState;
    }

    // Start is called before the first frame update
    protected override void Start()
    {
        estado_general = Estados.desactivado;
        // outline_right is the default outline, and its x scale is kept so InitObject can shrink
        // whichever outline is current back to it.
        _outline = transform.FindChild("outline_right");
        initial_scale_outline = _outline.localScale.x;
        base.Start();
        // Captures the inspector-set state so that ReestablecerPosicion can return to it.
        estado_inicial = estado_actual;
        _particles = transform.FindChild("Particulas").GetComponent<ParticleSystem>();
        if(ValoresGlobales.instance && ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
            in_overworld = true;
        }
        else {
            // Moving every child out of _inside means later SetActive and scale changes on _inside
            // no longer affect the circles.
            while (_inside.childCount > 0) {
                _inside.GetChild(0).parent = _inside.parent;
            }
        }
        clips = AudioController.instance.personaje_toca_mecanica;
        clip_interruptor_on = AudioController.instance.interruptor;
    }

    protected override bool FreeSpaceForAction() {
        // Each circle checks a 0.75 x 0.75 box on layer 8. If both sides are blocked, only the
        // left blocker glows, and any hit returns false.
        Collider2D left = Physics2D.OverlapBox(_left.position, new Vector2(0.75f, 0.75f), 0, 1 << 8);
        Collider2D right = Physics2D.OverlapBox(_right.position, new Vector2(0.75f, 0.75f), 0, 1 << 8);

        if (left || right) {
            if (left) {
                if (left.GetComponent<SolidoGeneral>()) {
                    left.GetComponent<SolidoGeneral>().BlockedGlow();
                }
            }
            else {
                if (right.GetComponent<SolidoGeneral>()) {
                    right.GetComponent<SolidoGeneral>().BlockedGlow();
                }
            }
            return false;
        }
        else {
            return true;
        }
    }

    /// <summary>
    /// Applies saved progress: a stored 1 switches it on without sound, tween or save write.
    /// </summary>
    private void CheckInitialState() {
        initial = true;
        Show();
        if(ValoresGlobales.instance.interruptores_estado[id_interruptor] == 1) {
            ChangeStateDiscrete();
        }
    }

    private void OnTriggerEnter2D(Collider2D col) {
        // The on_trigger guard ignores repeated entries while the player is already inside.
        if (col.tag == "Player" && !on_trigger) {
            enter_position = col.transform.position;
            Personaje.instance.inside_trigger = true;
            on_trigger = true;
            estado_general = Estados.activado_intermedio;
        }
    }

    private void OnTriggerExit2D(Collider2D col) {
        if (col.tag == "Player" && on_trigger) {
            estado_general = Estados.desactivado;
            Personaje.instance.inside_trigger = false;
            on_trigger = false;
            SetInitialConfiguration();
            _left.DOKill();
            _left.DOScale(initial_scale, 0.25f);
            _right.DOKill();
            _right.DOScale(initial_scale, 0.25f);
            foreach (MoveWithTrigger trigger in objetos_referencia) {
                trigger.Highlight(false);
            }
        }
    }

    /// <summary>
    /// Same reset as leaving the trigger, but the circles snap to their small scale instead of
    /// tweening.
    /// </summary>
    public override void SetOriginalState() {
        Personaje.instance.inside_trigger = false;
        on_trigger = false;
        SetInitialConfiguration();
        _left.DOKill();
        _left.localScale = new Vector3(1, 1, 1) * initial_scale;
        _right.DOKill();
        _right.localScale = new Vector3(1, 1, 1) * initial_scale;
        foreach (MoveWithTrigger trigger in objetos_referencia) {
            trigger.Highlight(false);
        }
    }

    public override void Show() {
        showing = true;
        _inside.gameObject.SetActive(true);
        while (_inside.childCount > 0) {
            _inside.GetChild(0).parent = _inside.parent;
        }
        transform.FindChild("outline_left").GetComponent<SpriteRenderer>().color = Color.black;
        transform.FindChild("outline_center").GetComponent<SpriteRenderer>().color = Color.black;
        transform.FindChild("outline_right").GetComponent<SpriteRenderer>().color = Color.black;
        // Places the player one unit along the switch's right axis, or one unit against it for
        // left, keeping the player's own z. For example, with set_pos right, a switch at (3,2)
        // facing along x sends the player to (4,2).
        if (!initial && set_pos != start_position.none) {
            Vector3 position = transform.position + transform.right * (set_pos == start_position.right ? 1 : -1);
            position.z = Personaje.instance.transform.position.z;
            Personaje.instance.transform.DOMove(position, 0.5f);
            enter_position = position;
        }
    }

    public override void Hide() {
        showing = false;
        _inside.gameObject.SetActive(false);
        transform.FindChild("outline_left").GetComponent<SpriteRenderer>().color = Color.gray;
        transform.FindChild("outline_center").GetComponent<SpriteRenderer>().color = Color.gray;
        transform.FindChild("outline_right").GetComponent<SpriteRenderer>().color = Color.gray;
    }

    private void OnDestroy() {
        Personaje.OnRotate -= RotateTrigger;
        ValoresGlobales.OnAfterCheckSave -= CheckInitialState;
    }

    private void RotateTrigger(int tipo) {
        if (tipo == 0) {
            // tipo 0 rotates the switch to 90 degrees and any other value back to 0, each over 1
            // s.
            transform.DORotate(Vector3.forward * 90, 1).SetEase(Ease.InOutExpo);
        }
        else {
            transform.DORotate(Vector3.forward * 0, 1).SetEase(Ease.InOutExpo);
        }
    }

    public override void ReestablecerPosicion() {
        base.ReestablecerPosicion();
        if(estado_actual != estado_inicial) {
            // Restores the starting state instantly, without sound, save or updating the linked
            // objects.
            ToggleStateDiscrete();
        }
    }

    /// <summary>
    /// Picks the player's side by comparing x in horizontal movement or y otherwise, with the
    /// greater coordinate selecting the right circle and outline. after_action skips sound and
    /// particles when InitObject is called again after a completed action. Random.Range(0, 3) on
    /// ints yields 0 to 2, so the clip array needs at least three entries.
    /// </summary>
    public void InitObject(bool after_action = false) {
        _left.DOKill();
        _right.DOKill();
        _inside.DOScale(initial_scale_inside, 0.25f).SetEase(Ease.InOutElastic);
        _outline.DOScale(initial_scale_outline, 0.25f).SetEase(Ease.InOutElastic);
        Vector3 position = Personaje.instance.transform.position;
        Vector3 enter = position;
        if(Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
            if (position.x > transform.position.x) {
                _outline = transform.FindChild("outline_right");
                if (!after_action) {
                    _source.PlayOneShot(clips[Random.Range(0, 3)]);
                    _particles.transform.position = _right.transform.position;
                    _particles.Play();
                }
                _right.DOScale(final_scale, 0.25f);
            }
            else {
                _outline = transform.FindChild("outline_left");
                if (!after_action) {
                    _source.PlayOneShot(clips[Random.Range(0, 3)]);
                    _particles.transform.position = _left.transform.position;
                    _particles.Play();
                }
                _left.DOScale(final_scale, 0.25f);
            }
        }
        else {
            if (position.y > transform.position.y) {
                _outline = transform.FindChild("outline_right");
                if (!after_action) {
                    _source.PlayOneShot(clips[Random.Range(0, 3)]);
                    _particles.transform.position = _right.transform.position;
                    _particles.Play();
                }
                _right.DOScale(final_scale, 0.25f);
            }
            else {
                _outline = transform.FindChild("outline_left");
                if (!after_action) {
                    _source.PlayOneShot(clips[Random.Range(0, 3)]);
                    _particles.transform.position = _left.transform.position;
                    _particles.Play();
                }
                _left.DOScale(final_scale, 0.25f);
            }
        }
        for (int i = 0; i < objetos_referencia.Length; i++) {
            objetos_referencia[i].Highlight(true);
        }
        estado_general = Estados.activado;
    }

    private void ChangeState() {
        _source.PlayOneShot(clip_interruptor_on);
        if(estado_actual == estado_interruptor.off) {
            estado_actual = estado_interruptor.on;
            if (in_overworld) {
                // Progress is written only in the overworld, with 1 for on and 0 for off.
                ValoresGlobales.instance.interruptores_estado[id_interruptor] = 1;
            }
        }
        else {
            estado_actual = estado_interruptor.off;
            if (in_overworld) {
                ValoresGlobales.instance.interruptores_estado[id_interruptor] = 0;
            }
        }
        _left.DOKill();
        _left.DOScale(initial_scale, 0.25f);
        _right.DOKill();
        _right.DOScale(initial_scale, 0.25f);
        foreach (MoveWithTrigger trigger in objetos_referencia) {
            trigger.UpdateTraslation();
        }
    }

    private void ToggleStateDiscrete() {
        if (estado_actual == estado_interruptor.off) {
            estado_actual = estado_interruptor.on;
            // A negative x scale mirrors the inside sprite to show the on state.
            _inside.localScale = new Vector3(-initial_size.x, initial_size.y, initial_size.z);
        }
        else {
            estado_actual = estado_interruptor.off;
            _inside.localScale = new Vector3(initial_size.x, initial_size.y, initial_size.z);
        }
    }

    private void ChangeStateDiscrete() {
        estado_actual = estado_interruptor.on;
        _inside.localScale = new Vector3(-initial_size.x, initial_size.y, initial_size.z);
        foreach (MoveWithTrigger trigger in objetos_referencia) {
            trigger.UpdateTraslationDiscrete();
        }
    }

    private void Update() {
        if (on_trigger) {
            if (estado_general == Estados.activado_intermedio) {
                if (Personaje.instance.puede_moverse) {
                    InitObject();
                }
            }
            else if (estado_general == Estados.activado) {
                // All conditions must hold in the same frame; FreeSpaceForAction comes last, so a
                // blocked glow appears only when Action was actually pressed.
                if (!Controlador.instance.on_pause && Personaje.instance.puede_moverse && Personaje.instance.puede_accionar 
                    && !executing && Input.GetButtonDown("Action") && FreeSpaceForAction()) {
                    // The player stays frozen and executing stays true until BackToNormal accepts
                    // the result.
                    Personaje.instance.NoPuedeMoverse();
                    executing = true;
                    duration_data durations;
                    durations.duracion_accion = 0.25f;
                    durations.duracion_inicio = 0.25f;
                    durations.duracion_final = 0.25f;
                    StartCoroutine("ExecuteAction", durations);
                }
            }
        }
    }

    /// <summary>
    /// Sends the player 0.75 past the centre on the opposite side. For example, with the switch at
    /// x = 5 and the player at x = 6, the player moves to x = 4.25. BackToNormal runs when the
    /// inside tween finishes.
    /// </summary>
    public override void SpecificAction() {
        Vector3 position = Personaje.instance.transform.position;
        Vector3 next_pos = position;
        if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
            if (position.x > transform.position.x) {
                next_pos.x = transform.position.x - 0.75f;
            }
            else {
                next_pos.x = transform.position.x + 0.75f;
            }
        }
        else {
            if (position.y > transform.position.y) {
                next_pos.y = transform.position.y - 0.75f;
            }
            else {
                next_pos.y = transform.position.y + 0.75f;
            }
        }
        Personaje.instance.ForceMoveToPosition(next_pos, 0.25f);
        _outline.DOScale(0.1f, 0.25f).SetEase(Ease.InOutElastic);
        _inside.DOScale(initial_scale_inside, 0.25f).SetEase(Ease.InOutElastic).OnComplete(BackToNormal);
        ChangeState();
    }

    private bool revirtiendo = false;
    private void BackToNormal() {
        if (EncajanLosObjetosTrasladados()) {
            revirtiendo = false;
            executing = false;
            InitObject(true);
            Personaje.instance.PuedeMoverse();
        }
        else {
            RevertirCambio();
        }
    }

    private bool EncajanLosObjetosTrasladados() {
        // While reverting, the check passes immediately so the revert cannot loop.
        if (revirtiendo) {
            return true;
        }
        foreach (MoveWithTrigger objeto in objetos_referencia) {
            // The box uses 90% of the object's scale at its target position, on layers 8 and 10.
            // The object's own collider is usually one hit, so more than one hit means something
            // else occupies the spot.
            Collider2D[] collider = Physics2D.OverlapBoxAll(objeto.next_objective_position, objeto.transform.localScale * 0.9f, objeto.transform.eulerAngles.z, 1 << 8 | 1 << 10);
            bool personaje = false;
            foreach (Collider2D col in collider) {
                if (col.transform != objeto.transform) {
                    if(col.gameObject.layer == 8) {
                        col.GetComponent<SolidoGeneral>().BlockedGlow();
                    }
                    else if (col.GetComponent<Personaje>()) {
                        col.GetComponent<Personaje>().PersonajeError();
                        personaje = true;
                    }
                }
            }
            // A single blocked object fails the whole move, even if the others fit.
            if (personaje || collider.Length > 1) {
                return false;
            }
        }
        return true;
    }

    private void RevertirCambio() {
        // executing stays set and the player stays frozen while the ExecuteAction coroutine runs
        // again.
        revirtiendo = true;
        executing = true;
        duration_data durations;
        durations.duracion_accion = 0.25f;
        durations.duracion_inicio = 0.25f;
        durations.duracion_final = 0.25f;
        StartCoroutine("ExecuteAction", durations);
    }
}
