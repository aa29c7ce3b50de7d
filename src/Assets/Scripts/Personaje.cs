/*
 * Drives a single player character in a Unity 2D grid world. Each frame, Update reads the input
 * axes, slides the character along its local right axis with acceleration and raycast stops, and
 * on up or down input either jumps two units across a solid or, inside an active dark zone, pushes
 * an adjacent block one unit. Camera rotation switches the whole control frame between horizontal
 * and vertical modes. A lock counter shared through NoPuedeMoverse and PuedeMoverse decides when
 * input is honoured, so every jump, push or scripted move must take one lock and later release it.
 * A separate super-jump mode launches the character straight along its up axis until
 * StopMovimientoFinal is called with the impact point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Acts as a singleton through the static instance: Awake keeps the first component and destroys
/// the GameObject of any later copy.
/// </summary>
public class Personaje : MonoBehaviour {
    public struct ActivationConfig {
        public Vector3 position;
        public float duration;
        public bool show_particles;
    }
    public delegate void JumpAction();
    /// <summary>
    /// Receives 0 when the camera turns to the vertical mode and 1 when it turns back to
    /// horizontal, as RotarInicial and RotarCamara pass it.
    /// </summary>
    public delegate void RotateAction(int i);

    private AudioSource _loopSource, _source;
    private float volumen_instance;

    /// <summary>
    /// Speed the super-jump tween ramps up to over two seconds; AcercarPersonaje also uses it as
    /// the per-second fraction of the gap to close.
    /// </summary>
    const float velocidad_target_vertical = 10;
    public float velocidad_actual_vertical;
    public bool change_colors = false;
    Vector2 startPos;
    public Vector3 size_inicial;
    public enum tipo_movimiento { horizontal, vertical };
    /// <summary>
    /// Static events, so their subscribers stay attached across scene loads and character instances
    /// until they unsubscribe themselves.
    /// </summary>
    public static event JumpAction OnJump;
    public static event RotateAction OnRotate;
    Transform direccion;
    /// <summary>
    /// Layers that every wall, block and landing check in this class casts against.
    /// </summary>
    public LayerMask solido_mask;

    /// <summary>
    /// Top horizontal speed in units per second. The acceleration below is added once per frame,
    /// not per second, so at 60 fps going from 0 to 12.5 takes 12.5 / 2.5 = 5 frames.
    /// </summary>
    float velocidad_max = 12.5f;
    float velocidad_puede_moverse = 12.5f;
    float aceleracion = 2.5f;
    /// <summary>
    /// Both factors multiply the horizontal step in Update; the density factor also scales the
    /// movement loop volume, and ControlMovimientoFinal resets it to 1 while a super jump is
    /// available but not running.
    /// </summary>
    public float factor_magnitud_velocidad_densidad = 1f;
    public float factor_magnitud_velocidad_zona_negativa = 1f;
    public float friccion = 15f;
    private float velocidad;
    /// <summary>
    /// Recomputed by CheckIfInsideDarkZone on every frame the character can move; while true, up
    /// and down push blocks instead of jumping.
    /// </summary>
    public bool nega_editor_on = false;
    /// <summary>
    /// While true, Action presses give no error feedback and LateUpdate leaves no_redondear as it
    /// is.
    /// </summary>
    public bool inside_trigger;
    public bool puede_accionar = true;
    public tipo_movimiento tipo_actual;

    Tween tween;
    /// <summary>
    /// Cycles 0 → 1 → -1 → 1 → -1 on each block push in GoUp or GoDown.
    /// </summary>
    int sentido = 0;

    /// <summary>
    /// Filled by CheckDown and CheckUp respectively. The names are crossed: CheckUp stores the
    /// block beneath the character in something_down, because that is the block GoUp lifts.
    /// </summary>
    GameObject something_up, something_down;

    [HideInInspector]
    public bool puede_moverse;

    [HideInInspector]
    public bool en_transporter;

    public bool check_grow = false;
    private float duracion_salto = 0.4f;


    bool aumentando, go_up, go_down, saltando;

    LineRenderer _line;
    public static Personaje instance;
    private int amount_ethereal_objects;
    /// <summary>
    /// Starts at 1, so the character stays locked until some caller runs PuedeMoverse once. Each
    /// NoPuedeMoverse must be matched by exactly one PuedeMoverse.
    /// </summary>
    public int amount_razones_bloqueo = 1;

    /// <summary>
    /// Shrinking the sensor radius to zero takes the sensor collider out of contact while the trail
    /// particles are hidden.
    /// </summary>
    public void HideParticulas() {
        sensor_move.radius = 0;
        _particulas.Stop();
    }

    /// <summary>
    /// Tints the jump marker with the current background colour forced to full opacity. The
    /// particle colour is written to sharedMaterial, so the change reaches every renderer that uses
    /// that material asset. In limbo it swaps in a white material; elsewhere it only replaces a
    /// pure black colour with a fixed blue.
    /// </summary>
    public void ShowParticulas() {
        Color current = Controlador.instance.current_background_color;
        current.a = 1;
        detalle_salto.GetComponent<SpriteRenderer>().color = current;
        sensor_move.radius = 0.5f;
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo) {
            _particulas.GetComponent<ParticleSystemRenderer>().sharedMaterial = Resources.Load("Materials/ParticleOther", typeof(Material)) as Material;
            _particulas.GetComponent<ParticleSystemRenderer>().sharedMaterial.color = Color.white;
        }
        else {
            if(_particulas.GetComponent<ParticleSystemRenderer>().sharedMaterial.color == Color.black) {
                _particulas.GetComponent<ParticleSystemRenderer>().sharedMaterial.color = new Color(.2f, .5f, .62f);
            }
        }
        _particulas.Play();
    }

    public void EjecutarAccion() {
        _particulas_accion.Play();
    }

    ParticleSystem _particulas, _particulas_back, _particulas_inicio, _particulas_accion;
    CircleCollider2D sensor_move;
    CollisionController collision_controller;
    public float current_distancia;
    public float new_pos_x, new_pos_y;
    EtherealObject something_refe;
    bool must_release_down, must_release_up;
    Vector3 world_sentido;

    /// <summary>
    /// Later code depends on this child order: 0 line renderer (read in Start), 1 trail particles,
    /// 2 action particles, 3 sensor collider.
    /// </summary>
    void Awake () {
        if(instance) {
            if(instance != this) {
                Destroy(gameObject);
            }
        }
        else {
            instance = this;
            change_colors = true;
            _source = gameObject.AddComponent<AudioSource>();
            _source.outputAudioMixerGroup = AudioController.instance.master_mixer;

            _particulas = transform.GetChild(1).GetComponent<ParticleSystem>();
            _particulas_accion = transform.GetChild(2).GetComponent<ParticleSystem>();

            sensor_move = transform.GetChild(3).GetComponent<CircleCollider2D>();
            // The jump marker is instantiated without a parent, so it neither follows nor rotates
            // with the character; GoUp and GoDown place it in world space.
            detalle_salto = (Instantiate(Resources.Load("Prefabs/Personaje/DetalleSalto", typeof(GameObject)), transform.position, Quaternion.identity) as GameObject).transform;
            detalle_salto.transform.localScale = Vector3.zero;
            collision_controller = (Instantiate(Resources.Load("Prefabs/CollisionController", typeof(GameObject))) as GameObject).GetComponent<CollisionController>();;
        }
    }

    /// <summary>
    /// Creates the looping movement sound once, starting at volume 0. Update then sets the volume
    /// from the current speed, and NoPuedeMoverse mutes it.
    /// </summary>
    void StartMovementLoop() {
        if(!_loopSource) {
            _loopSource = gameObject.AddComponent<AudioSource>();
            _loopSource.outputAudioMixerGroup = AudioController.instance.master_mixer;
            _loopSource.volume = 0;
            _loopSource.loop = true;
            _loopSource.clip = AudioController.instance.movimiento;
            _loopSource.Play();
        }
    }

    /// <summary>
    /// RotarInicial runs before the line renderer is fetched, and UpdateLines needs _line, so these
    /// steps must stay in this order.
    /// </summary>
    void Start() {
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo) {
            friccion = 0;
        }
        RotarInicial();
        _line = transform.GetChild(0).GetComponent<LineRenderer>();
        _line.material.color = ValoresGlobales.instance.current_scene_type == Initializer.type.limbo ? Color.gray : Color.white;
        UpdateLines();

        puede_moverse = false;

        size_inicial = transform.localScale;
        // Fixed z of -2 keeps the character in front; every scripted move below copies this z back
        // in so it is kept.
        transform.position = new Vector3(transform.position.x, transform.position.y, -2f);
        Controlador.instance.respawn_pos = transform.position;

        Material particle = Resources.Load("Materials/PersonajeParticle", typeof(Material)) as Material;
        error_clip = AudioController.instance.error;
        salto_clips = AudioController.instance.saltos;
        StartMovementLoop();
    }

    /// <summary>
    /// In the overworld, once the situation is comenzado, the last saved mode is restored. A
    /// vertical start snaps the camera to 90° at once, without a tween.
    /// </summary>
    public void RotarInicial() {
        if(ValoresGlobales.instance && ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && ValoresGlobales.instance.current_situacion == ValoresGlobales.situacion.comenzado) {
            tipo_actual = ValoresGlobales.instance.last_tipo_movimiento;
        }

        if(tipo_actual == tipo_movimiento.vertical) {
            if(OnRotate != null) {
                OnRotate(0);
            }
            Controlador.instance.main_camera.transform.rotation = Quaternion.Euler(0, 0, 90);
        }
    }

    private AudioClip error_clip;
    private AudioClip[] salto_clips;
    private Material material_personaje;

    /// <summary>
    /// Only starts the camera tween. tipo_actual changes in TransicionCamara when the tween
    /// completes, so during the rotation movement still uses the old frame. Returns the mode being
    /// switched to and saves it for the overworld.
    /// </summary>
    public tipo_movimiento RotarCamara(float duracion = 1) {
        if(tipo_actual == tipo_movimiento.horizontal) {
            if(OnRotate != null) {
                OnRotate(0);
            }

            Controlador.instance.main_camera.transform.DORotate(Vector3.forward * 90, duracion).SetEase(Ease.InOutExpo).OnComplete(TransicionCamara);
            if(ValoresGlobales.instance && ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
                ValoresGlobales.instance.last_tipo_movimiento = tipo_movimiento.vertical;
            }

            return tipo_movimiento.vertical;
        }
        else {
            if(OnRotate != null) {
                OnRotate(1);
            }
            Controlador.instance.main_camera.transform.DORotate(Vector3.forward * 0f, duracion).SetEase(Ease.InOutExpo).OnComplete(TransicionCamara);
            if(ValoresGlobales.instance && ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
                ValoresGlobales.instance.last_tipo_movimiento = tipo_movimiento.horizontal;
            }
            return tipo_movimiento.horizontal;
        }
    }

    /// <summary>
    /// Flips the mode once for each completed camera rotation.
    /// </summary>
    void TransicionCamara() {
        if(tipo_actual == tipo_movimiento.vertical) {
            tipo_actual = tipo_movimiento.horizontal;
        }
        else {
            tipo_actual = tipo_movimiento.vertical;
        }
    }

    /// <summary>
    /// A jump or push takes one lock here; FinalizacionSalto gives it back 0.05 s after the tween
    /// finishes, through Invoke by method name.
    /// </summary>
    void ComienzoSalto() {
        NoPuedeMoverse();
    }

    void FinalizacionSalto() {
        Invoke("PuedeMoverse", 0.05f);
    }

    public float input_horizontal;
    
    /// <summary>
    /// Frame order: advance the super jump, read input, refresh guide lines, align rotation, then
    /// run horizontal motion and the up/down actions, both only while unlocked.
    /// </summary>
    void Update () {
        // The super-jump motion runs before the lock check, so it keeps moving the character even
        // while it is locked.
        if(super_jump_available) {
            ControlMovimientoFinal();
        }
        input_horizontal = Input.GetAxis("Horizontal");
        bool input_vertical_up = Input.GetAxis("Vertical") > 0.5f;
        bool input_vertical_down = Input.GetAxis("Vertical") < -0.5f;

        UpdateLines();

        // The local axes define the control frame. In vertical mode the 90° turn makes
        // transform.right world +y and transform.up world −x, which is why GoUp moves along −x
        // there.
        if(tipo_actual == tipo_movimiento.horizontal) {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        else {
            transform.rotation = Quaternion.Euler(0, 0, 90);
        }

        if(puede_moverse) {
            Vector3 movimiento_vertical = Vector3.zero;
            float magnitud = 2.5f;
            // The guard flag stays set until the punch animation's OnComplete
            // (EscaleParticlesBack) clears it, so holding or mashing Action plays only one error
            // at a time.
            if(!inside_trigger && !Controlador.instance.on_pause && Input.GetButtonDown("Action") && !already_doing_failed_action && !on_super_jump) {
                already_doing_failed_action = true;
                PersonajeError();
            }

            // This vertical offset only leans the trail particles toward the pressed direction; it
            // never moves the character.
            if(input_vertical_up && !input_vertical_down) {
                movimiento_vertical = transform.up * (magnitud);
            }
            else if(input_vertical_down && !input_vertical_up) {
                movimiento_vertical = -transform.up * (magnitud);
            }

            CheckIfInsideDarkZone();
            _particulas.transform.position = Vector3.Lerp(transform.position, transform.position + movimiento_vertical, Time.deltaTime * 2.5f);

            if(input_horizontal != 0) {
                change_colors = true;
                // Approaches the target in steps of 2.5 and can overshoot for one frame. With
                // input 0.5 the target is 6.25: 0 → 2.5 → 5 → 7.5, and on the next frame 7.5 is
                // not below 6.25, so it snaps to 6.25.
                float velocidad_objetivo = velocidad_max * input_horizontal;
                if(input_horizontal > 0) {
                    velocidad = velocidad < velocidad_objetivo ? velocidad + aceleracion : velocidad_objetivo;
                }
                if(input_horizontal < 0) {
                    velocidad = velocidad > velocidad_objetivo ? velocidad - aceleracion : velocidad_objetivo;
                }
            }
            else {
                // Releasing the axis snaps to the half-unit grid and stops the character
                // instantly, with no deceleration.
                RedondearPosition();
                velocidad = 0;
            }

            // Frame step, for example 12.5 × 1 × 1 × 0.016 s = 0.2 units along right.
            Vector3 destiny = transform.position + (transform.right * velocidad * factor_magnitud_velocidad_densidad) * factor_magnitud_velocidad_zona_negativa * Time.deltaTime;
            // Mathf.Sign returns 1 for zero, so at rest the ray points along +right.
            Vector3 direction_ray_cast = transform.right * (Mathf.Sign(velocidad));
            // A hit on this fixed layer mask snaps the character onto the hit collider's transform
            // position, keeping z, and stops it.
            RaycastHit2D hit_side = Physics2D.Raycast(transform.position, direction_ray_cast, Vector3.Distance(transform.position, destiny), 65536);
            if(hit_side) {
                destiny = hit_side.collider.transform.position;
                destiny.z = transform.position.z;
                transform.position = destiny;
                velocidad = 0;
            }
            else {
                bool going_to_move = false;

                // Three parallel rays, at −0.1, 0 and +0.1 along up, each stretched 0.5 beyond the
                // step to cover the character's half-width. The first hit parks the character half
                // a unit short of the hit point and pins the coordinate across the movement axis.
                for(int i = 0; i < 3; i++) {
                    RaycastHit2D hit_some = Physics2D.Raycast(transform.position - transform.up * 0.1f + transform.up * 0.1f * i, direction_ray_cast, Vector3.Distance(transform.position, destiny) + 0.5f, solido_mask);
                    if(!hit_some) {
                        going_to_move = true;
                    }
                    else {
                        destiny = (Vector3)hit_some.point - direction_ray_cast * 0.5f;
                        if(tipo_actual == tipo_movimiento.horizontal) {
                            destiny.y = transform.position.y;
                        }
                        else {
                            destiny.x = transform.position.x;
                        }
                        destiny.z = transform.position.z;
                        going_to_move = true;
                        velocidad = 0;
                        break;
                    }
                }

                if(going_to_move) {
                    transform.position = destiny;
                }
                else {
                    velocidad = 0;
                }
            }
            // Lerp clamps the factor to 0..1. For example, speed 6.25 of 12.5 with density 1 gives
            // volume 0.5.
            volumen_instance = Mathf.Lerp(0f, 1f, Mathf.Abs(velocidad / velocidad_max) * factor_magnitud_velocidad_densidad);
            _loopSource.volume = volumen_instance;
        }

        // Releasing a direction clears its press latch and its must_release flag, so each
        // direction acts once per press.
        if(puede_moverse && puede_accionar) {
            if(!input_vertical_up) {
                must_release_up = false;
                up_button_pressed = false;
            }
            if(!input_vertical_down) {
                must_release_down = false;
                down_button_pressed = false;

            }

            // If the up move is possible, snap to the grid and jump or push. Otherwise, with a
            // super jump available, launch upward (1). Failing that, make the block that would not
            // move glow, and latch the press.
            if(CheckUp()) {
                if(!up_button_pressed) {
                    if(input_vertical_up) {
                        RedondearPosition();
                        change_colors = true;
                        up_button_pressed = true;
                        GoUp();
                    }
                }
            }
            else {
                if(!up_button_pressed) {
                    if(input_vertical_up) {
                        if(super_jump_available) {
                            if(!on_super_jump) {
                                StartMovimientoFinal(1);
                            }
                        }
                        else {
                            if(something_down) {
                                something_down.GetComponent<SolidoGeneral>().BlockedGlow();
                            }
                            change_colors = true;
                            up_button_pressed = true;
                        }
                    }
                }
            }
            // Mirror of the up branch; a super jump launched here goes downward (0).
            if(CheckDown()) {
                if(!down_button_pressed) {
                    if(input_vertical_down) {
                        RedondearPosition();
                        change_colors = true;
                        down_button_pressed = true;
                        GoDown();
                    }
                }
            }
            else {
                if(!down_button_pressed) {
                    if(input_vertical_down) {
                        if(super_jump_available) {
                            if(!on_super_jump) {
                                print("PRESS DOWN");
                                StartMovimientoFinal(0);
                            }
                        }
                        else {
                            if(something_up) {
                                something_up.GetComponent<SolidoGeneral>().BlockedGlow();
                            }
                            change_colors = true;
                            down_button_pressed = true;
                        }
                    }
                }
            }
        }
        else {
            ControlIndicadores.instance.OcultarIndicadorSuperior();
            ControlIndicadores.instance.OcultarIndicadorInferior();
        }
    }

    float distancia = 12; //la distancia que se desplazará hacia los lados el personaje, para los eventuales calculos x,y del movimiento
    Transform detalle_salto;
    Vector3 movimiento_vertical_final = Vector3.zero;

    /// <summary>
    /// Holds one lock for the 0.25 s glide onto the node, keeping the character's own z.
    /// </summary>
    IEnumerator TakeNode(Transform node) {
        float duracion = .25f;
        NoPuedeMoverse();
        _particulas_accion.Play();

        Vector3 nueva = node.position;
        nueva.z = this.transform.position.z;
        this.transform.DOMove(nueva, duracion);
        yield return new WaitForSeconds(duracion);
        PuedeMoverse();
    }

    int last_index_played = -1;
    /// <summary>
    /// Picks one of six jump clips at random, never the same one twice in a row. Random.Range with
    /// ints excludes the upper bound, so indices 0..5 are read and salto_clips needs at least six
    /// entries.
    /// </summary>
    public void SonidoJump() {
        if(last_index_played == -1) {
            last_index_played = UnityEngine.Random.Range(0, 6);
        }
        else {
            int potential_index = UnityEngine.Random.Range(0, 6);
            while(last_index_played == potential_index) {
                potential_index = UnityEngine.Random.Range(0, 6);
            }
            last_index_played = potential_index;
        }
        _source.PlayOneShot(salto_clips[last_index_played]);
    }

    /// <summary>
    /// DOKill(true) completes any running tween on the transform instead of dropping it, so that
    /// tween's OnComplete still runs and a pending FinalizacionSalto is not lost.
    /// </summary>
    public void GoUp() {
        transform.DOKill(true);
        if(something_down) {
            // Set after a failed fit and cleared by Update once up is released, so a blocked push
            // is not retried every frame.
            if(must_release_up) {
                return;
            }
            if(nega_editor_on) {
                ComienzoSalto();
                // The lock is taken before the fit test, so the failure path must release it
                // through FinalizacionSalto.
                if(!collision_controller.CanFit()) {
                    must_release_up = true;
                    FinalizacionSalto();
                    return;
                }

                if(sentido == 0) {
                    sentido = 1;
                }
                else if(sentido == 1) {
                    sentido = -1;
                }
                else if(sentido == -1) {
                    sentido = 1;
                }

                // Only one block is marked taken at a time; the previous one is released first.
                if(something_refe) {
                    something_refe.taken = false;
                }
                something_refe = something_down.GetComponent<EtherealObject>();
                something_refe.taken = true;

                // Block and character move one unit together along the local up axis. That is
                // world +y when horizontal and world −x when vertical, and MovableOutline's offset
                // is kept in step.
                if(tipo_actual == tipo_movimiento.horizontal) {

                    if(something_refe.GetComponent<MovableOutline>()) {
                        something_refe.GetComponent<MovableOutline>().current_offset += (Vector3.up * 1f);
                    }
                    something_refe.UpdateTraslation(Vector3.up * 1f, duracion_salto);
                    transform.DOMoveY(transform.position.y + 1f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
                }
                else {
                    if(something_refe.GetComponent<MovableOutline>()) {
                        something_refe.GetComponent<MovableOutline>().current_offset += (Vector3.right * -1f);
                    }
                    something_refe.UpdateTraslation(Vector3.right * -1f, duracion_salto);
                    transform.DOMoveX(transform.position.x - 1f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
                }
            }
        }
        else {
            // Free jump of two units along local up. The marker sits one unit ahead, midway
            // between start and landing, 0.1 behind in z; it opens over half the jump time, then
            // HideDetalleSalto closes it.
            ComienzoSalto();
            if(tipo_actual == tipo_movimiento.horizontal) {
                detalle_salto.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z + 0.1f);
                detalle_salto.localScale = new Vector3(0, 1.1f, 1);
                detalle_salto.DOScaleX(1, duracion_salto / 2f).OnComplete(HideDetalleSaltoX);

                transform.DOMoveY(transform.position.y + 2f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
            }
            else {
                detalle_salto.transform.position = new Vector3(transform.position.x - 1, transform.position.y, transform.position.z + 0.1f);
                detalle_salto.localScale = new Vector3(1.1f, 0, 1);
                detalle_salto.DOScaleY(1, duracion_salto / 2f).OnComplete(HideDetalleSaltoY);

                transform.DOMoveX(transform.position.x - 2f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
            }
        }

        SonidoJump();
        if(OnJump != null) {
            OnJump();
        }
    }

    /// <summary>
    /// Mirror of GoUp: it pushes the block above (something_up) one unit along local down, or jumps
    /// two units down.
    /// </summary>
    public void GoDown() {
        transform.DOKill(true);
        if(something_up) {
            if(must_release_down) {
                return;
            }
            if(nega_editor_on) {
                ComienzoSalto();

                if(!collision_controller.CanFit()) {
                    must_release_down = true;
                    FinalizacionSalto();
                    return;
                }

                if(sentido == 0) {
                    sentido = 1;
                }
                else if(sentido == 1) {
                    sentido = -1;
                }
                else if(sentido == -1) {
                    sentido = 1;
                }

                if(something_refe) {
                    something_refe.taken = false;
                }
                something_refe = something_up.GetComponent<EtherealObject>();
                something_refe.taken = true;

                if(tipo_actual == tipo_movimiento.horizontal) {
                    if(something_refe.GetComponent<MovableOutline>()) {
                        something_refe.GetComponent<MovableOutline>().current_offset += (Vector3.up * -1f);
                    }

                    something_refe.UpdateTraslation(Vector3.up * -1f, duracion_salto);
                    transform.DOMoveY(transform.position.y - 1f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
                }
                else {
                    if(something_refe.GetComponent<MovableOutline>()) {
                        something_refe.GetComponent<MovableOutline>().current_offset += (Vector3.right * 1f);
                    }

                    something_refe.UpdateTraslation(Vector3.right * 1f, duracion_salto);
                    transform.DOMoveX(transform.position.x + 1f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
                }
            }
        }
        else {
            ComienzoSalto();
            if(tipo_actual == tipo_movimiento.horizontal) {
                detalle_salto.transform.position = new Vector3(transform.position.x, transform.position.y - 1f, transform.position.z + 0.1f);
                detalle_salto.localScale = new Vector3(0, 1, 1);
                detalle_salto.DOScaleX(1, duracion_salto / 2f).OnComplete(HideDetalleSaltoX);
                transform.DOMoveY(transform.position.y - 2f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
            }
            else {
                detalle_salto.transform.position = new Vector3(transform.position.x + 1f, transform.position.y, transform.position.z + 0.1f);
                detalle_salto.localScale = new Vector3(1, 0, 1);
                detalle_salto.DOScaleY(1, duracion_salto / 2f).OnComplete(HideDetalleSaltoY);
                transform.DOMoveX(transform.position.x + 2f, duracion_salto).SetEase(Ease.OutExpo).OnComplete(FinalizacionSalto);
            }
        }
        SonidoJump();
        if(OnJump != null) {
            OnJump();
        }
    }

    void HideDetalleSaltoX() {
        detalle_salto.DOScaleX(0, duracion_salto/2f);
    }
    void HideDetalleSaltoY() {
        detalle_salto.DOScaleY(0, duracion_salto / 2f);
    }

    /// <summary>
    /// Turns this object's 2D collider back on.
    /// </summary>
    public void AnimacionBack() {
        GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// The fade-in starts only when alpha is exactly 0, so a fade-out already running finishes
    /// before the line can reappear. Each side's endpoint is the first solid within 50 units along
    /// ±right, or the 50-unit point if nothing is hit, at z 0.5.
    /// </summary>
    private void UpdateLines() {
        if(puede_moverse && !dont_show_line) {
            if(_line.material.color.a == 0) {
                _line.DOKill();
                _line.material.DOFade(1, 0.15f);
            }

            Vector3 end = Vector3.zero;

            RaycastHit2D ray_1 = Physics2D.Raycast(transform.position, transform.right * -1, 50f, solido_mask);
            if(ray_1) {
                end = ray_1.point;
                end.z = 0.5f;
                _line.SetPosition(0, end);
            }
            else {
                end = transform.position + (transform.right * -50f);
                end.z = 0.5f;
                _line.SetPosition(0, end);
            }

            RaycastHit2D ray_2 = Physics2D.Raycast(transform.position, transform.right, 50f, solido_mask);
            if(ray_2) {
                end = ray_2.point;
                end.z = 0.5f;
                _line.SetPosition(1, end);
            }
            else {
                end = transform.position + (transform.right * 50f);
                end.z = 0.5f;
                _line.SetPosition(1, end);
            }
        }
        else {
            if(_line.material.color.a > 0) {
                _line.DOKill();
                _line.material.DOFade(0, 0.15f);
            }
        }
    }

    public bool super_jump_available;
    bool dont_show_line = false;
    public bool on_super_jump = false;

    /// <summary>
    /// The parameter hides the sentido field: 1 means local up, any other value local down. The
    /// direction is captured in world space at launch, so a later camera turn does not bend the
    /// flight. Speed eases in from 0 to 10 over 2 s.
    /// </summary>
    public void StartMovimientoFinal(int sentido) {
        tween.Kill();
        velocidad_actual_vertical = 0;
        tween = DOTween.To(() => { return velocidad_actual_vertical; }, (float x) => { velocidad_actual_vertical = x; }, velocidad_target_vertical, 2f).SetEase(Ease.InQuad);
        CameraController.instance.fast_follow = true;
        dont_show_line = true;
        _line.material.DOKill();
        _line.material.DOFade(0, .15f);
        on_super_jump = true;
        world_sentido = sentido == 1 ? transform.up : -transform.up;
    }

    /// <summary>
    /// Restarts the super jump in a direction chosen by last_sentido, with speed back at zero.
    /// </summary>
    private void ChangeVerticalDir() {
        if(on_super_jump) {
            velocidad_actual_vertical = 0;

            if(last_sentido == 0) {
                StartMovimientoFinal(1);
            }
            else {
                StartMovimientoFinal(0);
            }
        }
    }

    public Vector3 posicion_objetivo;
    /// <summary>
    /// The resting spot is half a unit back from the impact point, against the flight direction.
    /// AcercarPersonaje glides the character there.
    /// </summary>
    public void StopMovimientoFinal(Vector3 point_choque) {
        velocidad_actual_vertical = 0;
        CameraController.instance.fast_follow = false;
        dont_show_line = false;
        on_super_jump = false;
       
        Vector3 nueva_pos = (point_choque ) - world_sentido * (0.5f);
        StartCoroutine("AcercarPersonaje", nueva_pos);
    }

    /// <summary>
    /// Closes a 10·dt fraction of the remaining gap each frame, about 0.16 at 60 fps, until within
    /// 0.01, then snaps onto the target. One lock is held for the whole approach.
    /// </summary>
    IEnumerator AcercarPersonaje(Vector3 nueva_pos) {
        nueva_pos.z = this.transform.position.z;
        NoPuedeMoverse();
        while(Vector3.Distance(transform.position, nueva_pos) > 0.01f) {
            this.transform.position += (nueva_pos - transform.position) * velocidad_target_vertical * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        this.transform.position = nueva_pos;
        PuedeMoverse();
    }

    bool acelerar_done = false;
    private void AcelerarVerticalDone() {
        acelerar_done = true;
    }


    /// <summary>
    /// Moves along the captured world direction at the tweened speed; Update calls this only while
    /// a super jump is available.
    /// </summary>
    private void ControlMovimientoFinal() {
        if(on_super_jump) {
            transform.position += world_sentido * velocidad_actual_vertical * Time.deltaTime;
        }
        else {
            factor_magnitud_velocidad_densidad = 1;
        }
    }

    /// <summary>
    /// Inside test against the zone's scaled half-extents, with a 0.25 margin along the movement
    /// axis. For example, a box of size 4 at scale 1 has half 2, so in horizontal mode the
    /// character is inside when |dx| &lt; 1.75 and |dy| &lt; 2.
    /// </summary>
    void CheckIfInsideDarkZone() {
        if(Controlador.instance.nega_activado && !Controlador.instance.nega_activado.permanente && Controlador.instance.nega_activado.on_trigger) {
            BoxCollider2D bc = Controlador.instance.nega_activado.GetObjectiveCollider();
            float size_x = (bc.size.x * bc.transform.localScale.x) / 2;
            float size_y = (bc.size.y * bc.transform.localScale.y) / 2;
            float dist_x = Mathf.Abs(transform.position.x - bc.transform.position.x);
            float dist_y = Mathf.Abs(transform.position.y - bc.transform.position.y);

            float alt_x = 0, alt_y = 0;
            if(tipo_actual == tipo_movimiento.horizontal) {
                alt_x = 0.25f;
            }
            else {
                alt_y = 0.25f;
            }

            if(dist_x < size_x - alt_x && dist_y < size_y - alt_y) {
                nega_editor_on = true;
            }
            else {
                nega_editor_on = false;
            }
        }
        else {
            nega_editor_on = false;
        }
    }

    /// <summary>
    /// The particle punch ends in EscaleParticlesBack, which restores the scale and clears
    /// already_doing_failed_action.
    /// </summary>
    public void PersonajeError() {
        if(!on_super_jump) {
            _particulas.transform.DOPunchScale(new Vector3(-1, -1, 0), 0.25f, 10, 1f).OnComplete(EscaleParticlesBack);
            _source.PlayOneShot(error_clip);
        }
    }

    bool already_doing_failed_action = false;

    /// <summary>
    /// Outside a trigger the no-rounding flag is cleared after every frame, so anything that sets
    /// it must keep doing so while the character is inside.
    /// </summary>
    void LateUpdate() {
        if(!inside_trigger) {
            no_redondear = false;
        }
    }

    /// <summary>
    /// Snaps the coordinate along the movement axis to a half-unit grid: 3.3 → Round(6.6) = 7 →
    /// 3.5. Mathf.Round sends .5 to even, so 3.25 → Round(6.5) = 6 → 3.0.
    /// </summary>
    void RedondearPosition() {
        if(!no_redondear) {
            if(tipo_actual == tipo_movimiento.horizontal) {
                float pos_x = transform.position.x;
                pos_x = Mathf.Round(pos_x * 2f) * 0.5f;
                transform.position = new Vector3(pos_x, transform.position.y, transform.position.z);
            }
            else {
                float pos_y = transform.position.y;
                pos_y = Mathf.Round(pos_y * 2f) * 0.5f;
                transform.position = new Vector3(transform.position.x, pos_y, transform.position.z);
            }
        }
    }

    void EscaleParticlesBack() {
        already_doing_failed_action = false;
        _particulas.transform.DOScale(1f, .5f);
    }

    /// <summary>
    /// Shifts the controller's global offset by one unit, in the same directions GoDown (0) and
    /// GoUp (other) use for pushed blocks.
    /// </summary>
    void UpdateGlobalOffset(int sentido) {
        Controlador instance = Controlador.instance;
        if(sentido == 0) {
            if(tipo_actual == tipo_movimiento.horizontal) {
                instance.global_offset += Vector3.up * -1f;
            }
            else {
                instance.global_offset += Vector3.right * 1f;

            }
        }
        else {
            if(tipo_actual == tipo_movimiento.horizontal) {
                instance.global_offset += Vector3.up * 1f;
            }
            else {
                instance.global_offset += Vector3.right * -1f;

            }
        }
    }

    /// <summary>
    /// Tweens the shared particle material, so every user of that material changes colour over one
    /// second.
    /// </summary>
    public void ChangeColors(Color new_color) {
        _particulas.GetComponent<ParticleSystemRenderer>().sharedMaterial.DOColor(new_color, 1f);
    }

    /// <summary>
    /// Releases one lock. Movement resumes only when the count reaches exactly zero, which also
    /// clears both press latches. Below zero it only logs a warning and leaves the flag as it is.
    /// </summary>
    public void PuedeMoverse() {
        amount_razones_bloqueo--;
        if(amount_razones_bloqueo == 0) {
            puede_moverse = true;
            down_button_pressed = false;
            up_button_pressed = false;
        }
        else if(amount_razones_bloqueo < 0) {
            Debug.LogWarning("ERROR COD 001: Cantidad de bloqueos menor que cero.");
        }
    }

    /// <summary>
    /// Tweens to the target keeping the current z. It takes no lock, so input can still move the
    /// character during the tween.
    /// </summary>
    public void ForceMoveToPosition(Vector3 new_position, float duration) {
        Vector3 refe = new_position;
        refe.z = transform.position.z;
        transform.DOMove(refe, duration);
    }

    /// <summary>
    /// Adding a lock also zeroes speed and mutes the movement loop at once, so nothing drifts or
    /// hums while locked.
    /// </summary>
    public void NoPuedeMoverse() {
        amount_razones_bloqueo++;
        velocidad = 0;
        _loopSource.volume = 0;
        puede_moverse = false;
    }

    /// <summary>
    /// Restores the initial height only if the character has been squashed below it.
    /// </summary>
    void MatarTween() {
        if(transform.localScale.y < size_inicial.y) {
            transform.DOScaleY(size_inicial.y, 0.25f);
        }
    }

    void CambiarSentido() {
        aumentando = !aumentando;
    }

    void Normalizar() {
        transform.DOScale(size_inicial, 0.3f).SetEase(Ease.InOutExpo);
    }

    public bool no_redondear;
    bool up_button_pressed, down_button_pressed;

    int last_sentido;

    /// <summary>
    /// In a dark zone, a push is valid when the cell one unit up is clear (a ray along up plus a
    /// 0.95-wide cross ray at that height) and a SolidoGeneral within 0.55 below can move. The
    /// collision controller is then shaped at that block's destination. If something blocks above,
    /// it falls back to a normal jump check. Outside a zone, a jump needs a solid within one unit
    /// above and free space two units up. Every other outcome hides the indicator and returns
    /// false.
    /// </summary>
    bool CheckUp() {
        something_down = null;
        float largo = 1;
        float small_dif = 0.55f;
        if(nega_editor_on) {
            if(!Physics2D.Raycast(transform.position, transform.up * largo, largo, solido_mask) && !Physics2D.Raycast(transform.position + transform.up * largo - transform.right * check_nega_traslado_half, transform.right, check_nega_traslado_size, solido_mask)) {
                if(Physics2D.Raycast(transform.position, transform.up * -1, small_dif, solido_mask)) {
                    //Ver si eso de abajo es holografico o no
                    GameObject alpha = Physics2D.Raycast(transform.position, transform.up * -1, small_dif, solido_mask).collider.gameObject;
                    if(alpha.GetComponent<SolidoGeneral>()) {
                        something_down = alpha;
                        if(alpha.GetComponent<SolidoGeneral>().can_move) {
                            ControlIndicadores.instance.MostrarIndicadorSuperior(false);
                            Controlador.instance.HighlightThis(something_down.gameObject);
                            collision_controller.UpdateShape(something_down, something_down.transform.position + transform.up);
                            return true;
                        }
                        ControlIndicadores.instance.OcultarIndicadorSuperior();
                        return false;
                    }
                }
            }
            else {
                if(IsUpFree()) {
                    return true;
                }
                return false;
            }
        }
        else {
            if(Physics2D.Raycast(transform.position, transform.up * largo, largo, solido_mask)) {
                if(IsUpFree()) {
                    return true;
                }
                return false;
            }
        }
        ControlIndicadores.instance.OcultarIndicadorSuperior();
        return false;
    }
    /// <summary>
    /// Mirror of CheckUp along local down: it looks for the block above, within 0.55, and tests the
    /// landing two units below.
    /// </summary>
    bool CheckDown() {
        something_up = null;
        float largo = 1;
        float small_dif = 0.55f;
        if(nega_editor_on) {     ///si hay una alpha marcada
            if(!Physics2D.Raycast(transform.position, transform.up * -1, largo, solido_mask) && !Physics2D.Raycast(transform.position - transform.up * largo - transform.right * check_nega_traslado_half, transform.right, check_nega_traslado_size, solido_mask)) {
                ///y hay un solido back down
                if(Physics2D.Raycast(transform.position, transform.up * 1, small_dif, solido_mask)) {
                    GameObject alpha = Physics2D.Raycast(transform.position, transform.up * 1, small_dif, solido_mask).collider.gameObject;
                    if(alpha.GetComponent<SolidoGeneral>()) {
                        something_up = alpha;
                        if(alpha.GetComponent<SolidoGeneral>().can_move) {
                            ControlIndicadores.instance.MostrarIndicadorInferior(false);
                            Controlador.instance.HighlightThis(something_up.gameObject);
                            collision_controller.UpdateShape(something_up, something_up.transform.position - transform.up);
                            return true;
                        }
                        ControlIndicadores.instance.OcultarIndicadorInferior();
                        return false;
                    }
                }
            }
            else {
                if(IsDownFree()) {
                    return true;
                }
                return false;
            }
        }
        else {
            if(Physics2D.Raycast(transform.position, transform.up * -1, largo, solido_mask)) {
                if(IsDownFree()) {
                    return true;
                }
                return false;
            }
        }
        ControlIndicadores.instance.OcultarIndicadorInferior();
        return false;
    }

    /// <summary>
    /// The cross ray starts half its 0.95 length behind the centre, so it spans the cell
    /// symmetrically along right.
    /// </summary>
    float check_nega_traslado_size = 0.95f;
    float check_nega_traslado_half = 0.475f;
    float check_size = 0.75f;


    /// <summary>
    /// Overlaps a thin box (check_size along the movement axis by 0.1) at the landing point; with a
    /// one-slot buffer, any single solid there makes the spot not free. The parameter hides the
    /// field of the same name.
    /// </summary>
    bool IsFreeThere(float check_size, Vector2 check_pos) {
        Collider2D[] check_colliders = new Collider2D[1];
        Vector2 check_dimensions;
        if(tipo_actual == Personaje.tipo_movimiento.horizontal) {
            check_dimensions = new Vector2(check_size, 0.1f);
        }
        else {
            check_dimensions = new Vector2(0.1f, check_size);
        }

        bool we_cant_come = false;
        Physics2D.OverlapBoxNonAlloc(check_pos, check_dimensions, 0, check_colliders, solido_mask);
        if(check_colliders[0]) {
            we_cant_come = true;
        }
        if(!we_cant_come) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Chequea si encima de un espacio superior hay espacio suficiente para que el personaje vaya ahi
    /// </summary>
    /// <returns></returns>
    bool IsUpFree() {
        // Two units along up is the landing cell of a free jump.
        Vector2 check_pos = transform.position + transform.up * 2;

        bool isfree = IsFreeThere(check_size, check_pos);
        if(isfree) {
            ControlIndicadores.instance.MostrarIndicadorSuperior(true);
        }
        else {
            ControlIndicadores.instance.OcultarIndicadorSuperior();
        }
        return isfree;
    }

    /// <summary>
    /// Chequea si debajo de un espacio inferior hay espacio suficiente para que el personaje vaya ahi
    /// </summary>
    /// <returns></returns>
    bool IsDownFree() {
        Vector2 check_pos = transform.position - transform.up * 2;
        bool isfree = IsFreeThere(check_size, check_pos);

        if(isfree) {
            ControlIndicadores.instance.MostrarIndicadorInferior(true);
        }
        else {
            ControlIndicadores.instance.OcultarIndicadorInferior();
        }
        return isfree;
    }

    /// <summary>
    /// Returns the first solid hit point along the direction; Vector3.zero stands for no hit.
    /// </summary>
    Vector3 GetSomethingOnWay(Vector3 direction, float length) {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, length, solido_mask);
        if(hit) {
            return hit.point;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Gates only the up/down actions in Update, independently of the lock counter that controls
    /// horizontal movement.
    /// </summary>
    public void PuedeAccionar() {
        puede_accionar = true;
    }

    public void NoPuedeAccionar() {
        puede_accionar = false;
    }
}
