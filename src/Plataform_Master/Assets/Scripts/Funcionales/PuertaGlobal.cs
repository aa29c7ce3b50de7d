/*
 * Runs one door in the game. It animates the door panel and its detail sprites with DOTween,
 * reacts to the player entering its 2D trigger, and on the "Action" button plays an enter
 * sequence. That sequence either calls Salir on a linked door in the same scene or loads another
 * scene. When Initializer.OnInicio fires, CheckearStatus reads the shared ValoresGlobales state
 * and decides whether the door starts open, shows a finished line, or plays a limbo progress
 * cinematic. SalirCoroutine chains those cinematics, waiting on flags that the other coroutines
 * clear, and only then gives control back to the player. The fields abierto and accionando gate
 * Update, so the panel follows the player and accepts input only while the door is open and idle.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PuertaGlobal : MonoBehaviour {
    /// <summary>
    /// When set, the end of EntrarCoroutine calls Salir on this door instead of loading a scene.
    /// </summary>
    public PuertaGlobal puerta_objetivo;

    /// <summary>
    /// The moving panel. Its position is driven from posicion_inicial_puerta plus offsets along its
    /// own up axis.
    /// </summary>
    public Transform _puerta;
    /// <summary>
    /// Index 1 is the sprite scaled on touch and on opening, and Awake reparents index 2 onto the
    /// panel. Outside limbo, TogglePuertaBasica skips the last element when recoloring.
    /// </summary>
    public Transform[] detalles;

    /// <summary>
    /// Child "BackPuerta", shown only while the door is open. Choque places the particle systems
    /// just in front of its z.
    /// </summary>
    private GameObject back_puerta;

    /// <summary>
    /// Set in Awake only when the matching child exists, so a null value is how the code tells a
    /// global door or a final door from a plain one.
    /// </summary>
    [HideInInspector]
    public GameObject detalles_puerta_global, detalles_puerta_final, detalles_puerta_normal;

    public SpriteRenderer sprite_puerta;

    private AudioSource _source;

    /// <summary>
    /// Only the first five are loaded in Start, and the rotation pair only for final doors. The
    /// cinematic clips are loaded in CheckearStatus for the limbo door that starts the progress
    /// cinematic, and flash, hide and rotation only when global_estado[3] is 1. Clips that are not
    /// loaded stay null.
    /// </summary>
    private AudioClip personaje_enter_clip, open_clip, entrar_clip, salir_clip, cerrar_clip, blink, camera_movement, flashlight, flash_0, flash_1, flash_2, flash_3, flash_4, hide, rotation, rotation_end, rotacion_activa, rotacion_desactiva;

    public ParticleSystem[] particulas_cerrar;

    /// <summary>
    /// abierto means the door is open, on_trigger means the player is inside the trigger, and
    /// accionando means an animation is running. While accionando is true, Update neither moves the
    /// panel nor reads input.
    /// </summary>
    private bool abierto, on_trigger, accionando;

    /// <summary>
    /// Set by CheckearStatus when the player returns through an unfinished door. SalirCoroutine
    /// then leaves the door open, and in the overworld it also changes the palette.
    /// </summary>
    public bool mantener_abierta;

    /// <summary>
    /// The panel's closed rest position. Its z switches between 1 (behind) while closed and -4 (in
    /// front) while open. offset_abierto is the resting open offset: one unit along transform.up
    /// when kept open, and zero after Cerrar.
    /// </summary>
    private Vector3 posicion_inicial_puerta, offset_abierto;

    /// <summary>
    /// Parsed from the GameObject name in Awake. Set to -1 when the text after the first six
    /// characters is not an integer.
    /// </summary>
    public int id_puerta;

    /// <summary>
    /// Distances in world units. offset_abierto_value is the resting open offset,
    /// full_abierto_value is the opening when the player stands at the door's center, and ancho_ref
    /// is the radius within which Update drives the panel.
    /// </summary>
    private float offset_abierto_value = 1, full_abierto_value = 2.5f, ancho_ref = 2;

    /// <summary>
    /// Set by CheckearStatus and cleared at the end of MostrarIndicadorCompleto and
    /// ShowProgressLimbo. SalirCoroutine polls both flags each frame to wait for those coroutines.
    /// </summary>
    private bool mostrando_indicador_completado, showing_progress_limbo;

    /// <summary>
    /// Static, so it keeps its value across scene loads. The overworld branch of CheckearStatus
    /// stores the door the player came back through, and the limbo branch compares it with this
    /// instance to choose the door that plays ShowProgressLimbo.
    /// </summary>
    public static PuertaGlobal puerta_para_salir;

    /// <summary>
    /// The LineRenderer's first child holds the line points as its children.
    /// MostrarIndicadorCompleto draws them one by one, and MostrarLineaCompleta sets them all at
    /// once.
    /// </summary>
    public LineRenderer contenedor_indicadores;

    /// <summary>
    /// Alpha that SetInitialColor gives the detail sprites.
    /// </summary>
    public float custom_initial_alpha = 1;

    /// <summary>
    /// puerta_final_completa makes ToggleDetallesFinal light all four rhombi and makes the trigger
    /// rotate the indicators even while the door is closed. SalirDiscrete clears it.
    /// </summary>
    public bool activa, puerta_final_completa;

    /// <summary>
    /// Scales for detalles[1]: 1.1 while the player touches an open door, .8 for the squash during
    /// opening, and .9 at rest.
    /// </summary>
    private float on_touch_scale = 1.1f, on_open_scale = .8f, normal_scale = .9f;

    /// <summary>
    /// Worked examples: "Puerta2" gives Substring(6) = "2", so id 2. "PuertaInicial" gives
    /// "Inicial", which fails to parse, so id -1. A name shorter than six characters makes
    /// Substring throw.
    /// </summary>
    private void Awake() {
        int num;
        if(Int32.TryParse(gameObject.name.Substring("puerta".Length), out num)) {
            id_puerta = num;
        } else {
            id_puerta = -1;
        }

        // Subscribes to a static event. The unsubscribe in OnDestroy keeps a destroyed door from
        // being called after a scene change.
        Initializer.OnInicio += CheckearStatus;
        // Reparents detalles[2] onto the panel so it moves with it. A local z of -.1 draws it just
        // in front of the panel.
        detalles[2].parent = _puerta;
        detalles[2].localPosition = new Vector3(0, 0, -.1f);
        // Every door needs a "BackPuerta" child, because FindChild returning null would make
        // .gameObject throw here.
        back_puerta = transform.FindChild("BackPuerta").gameObject;
        back_puerta.SetActive(false);
        if(transform.FindChild("DetallesPuertaFinal")) {
            detalles_puerta_final = transform.FindChild("DetallesPuertaFinal").gameObject;
        }

        if(transform.FindChild("DetallesPuertaGlobal")) {
            detalles_puerta_global = transform.FindChild("DetallesPuertaGlobal").gameObject;
        }
    }

    private void OnDestroy() {
        Initializer.OnInicio -= CheckearStatus;
    }

    private void Start() {
        // Caso especial de limbo abierto, la hacemos ya padre una vez que todas las escenas hacen el clean up
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo && ValoresGlobales.instance.global_estado[0] == 1) {
            custom_initial_alpha = 1;
        }

        // The AudioSource is created at runtime and routed to the master mixer. Every door sound
        // except entrar_clip plays through it, and entrar_clip goes through AudioController.
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        // The panel sprite starts fully transparent. SetInitialColor also ends by setting alpha 0.
        sprite_puerta.color = new Color(sprite_puerta.color.r, sprite_puerta.color.g, sprite_puerta.color.b, 0);

        posicion_inicial_puerta = _puerta.position;
        // z = 1 puts the closed panel behind the player and the details.
        posicion_inicial_puerta.z = 1;
        _puerta.position = posicion_inicial_puerta;

        SetInitialColor();

        // Caso especial si no vengo de la puerta correcta, mantener en orden, exceptuando el caso que no venga de ninguna puerta
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && ValoresGlobales.instance.id_puerta != id_puerta) {
            // In the overworld, every door other than the one stored in ValoresGlobales.id_puerta
            // fades to its closed colors, because abierto is still false here.
            ToggleEstadoSprites();
        }

        personaje_enter_clip = AudioController.instance.personaje_toca_puerta;
        open_clip = AudioController.instance.open_exit_puerta;
        entrar_clip = AudioController.instance.enter_puerta;
        // Exit uses the same clip as open.
        salir_clip = AudioController.instance.open_exit_puerta;
        cerrar_clip = AudioController.instance.close_puerta;
        // Only final doors load the rotation clips, and the trigger handlers use them only when
        // detalles_puerta_final is set.
        if(detalles_puerta_final) {
            rotacion_activa = Resources.Load("Audio/Puerta/Final/rotacion_activa", typeof(AudioClip)) as AudioClip;
            rotacion_desactiva = Resources.Load("Audio/Puerta/Final/rotacion_desactiva", typeof(AudioClip)) as AudioClip;
        }
    }

    /// <summary>
    /// Reacts only to colliders tagged "Player". An open door pulses detalles[1] to 1.1. A final
    /// door also rotates its "Indicadores" to 90 degrees, and a closed final door does the same
    /// when puerta_final_completa is set. A plain open door plays the touch clip instead.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision) {
        if(collision.tag == "Player") {
            Personaje.instance.inside_trigger = true;
            on_trigger = true;

            if(abierto) {

                // DOKill first, so the new scale tween does not fight one that is still running.
                detalles[1].transform.DOKill();
                detalles[1].transform.DOScale(on_touch_scale, .5f).SetEase(Ease.InOutElastic);

                if(detalles_puerta_final) {
                    // The rotation sound plays only while the player can move, which keeps it
                    // quiet during cinematics that freeze the player.
                    if(Personaje.instance.puede_moverse) {
                        _source.PlayOneShot(rotacion_activa, .75f);
                    }
                    detalles_puerta_final.transform.FindChild("Indicadores").DOKill();
                    detalles_puerta_final.transform.FindChild("Indicadores").DORotate(new Vector3(0, 0, 90), .5f, RotateMode.Fast).SetEase(Ease.InOutQuart);
                } else {
                    _source.PlayOneShot(personaje_enter_clip);
                }
            } else if(puerta_final_completa && detalles_puerta_final) {
                if(Personaje.instance.puede_moverse) {
                    _source.PlayOneShot(rotacion_activa, .75f);
                }
                detalles_puerta_final.transform.FindChild("Indicadores").DOKill();
                detalles_puerta_final.transform.FindChild("Indicadores").DORotate(new Vector3(0, 0, 90), .5f, RotateMode.Fast).SetEase(Ease.InOutQuart);
            }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter2D: the scale returns to .9 and the indicators to 45 degrees. Here the
    /// rotation sound is not gated on puede_moverse.
    /// </summary>
    public void OnTriggerExit2D(Collider2D collision) {
        if(collision.tag == "Player") {
            Personaje.instance.inside_trigger = false;
            on_trigger = false;
            if(abierto) {

                detalles[1].DOKill();
                detalles[1].DOScale(normal_scale, .5f).SetEase(Ease.InOutElastic);

                if(detalles_puerta_final) {
                    _source.PlayOneShot(rotacion_desactiva, .75f);
                    detalles_puerta_final.transform.FindChild("Indicadores").DOKill();
                    detalles_puerta_final.transform.FindChild("Indicadores").DORotate(new Vector3(0, 0, 45), .5f, RotateMode.Fast).SetEase(Ease.InOutQuart);
                }
            } else if(puerta_final_completa && detalles_puerta_final) {
                _source.PlayOneShot(rotacion_desactiva, .75f);
                detalles_puerta_final.transform.FindChild("Indicadores").DOKill();
                detalles_puerta_final.transform.FindChild("Indicadores").DORotate(new Vector3(0, 0, 45), .5f, RotateMode.Fast).SetEase(Ease.InOutQuart);
            }
        }
    }

    public void Entrar() {
        accionando = true;
        // Started by name, so the coroutine body runs up to its first yield before the global
        // state below is written.
        StartCoroutine("EntrarCoroutine");
        // Actualizar valores globales la idea es no volver a entrar a la escena si ya se entró antes.
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && id_puerta == -1) {
            // Only in the overworld, and only for a door with id -1: the first character of the
            // scene name picks the global_estado slot. For example, a scene named "2..." sets
            // global_estado[1] = 1. Any other first character changes nothing. This happens
            // seconds before CambiarDeEscena runs.
            switch(SceneManager.GetActiveScene().name[0]) {
            case '1':
                ValoresGlobales.instance.global_estado[0] = 1;
                break;
            case '2':
                ValoresGlobales.instance.global_estado[1] = 1;
                break;
            case '3':
                ValoresGlobales.instance.global_estado[2] = 1;
                break;
            case '4':
                ValoresGlobales.instance.global_estado[3] = 1;
                break;
            default:
                break;
            }
        }
    }

    /// <summary>
    /// Timeline at 0 s: the camera stops following, the player is frozen and moved onto the door in
    /// .25 s, the camera zooms to 20, the panel opens 3.5 units (2.5 + 1), and scale_reference
    /// shrinks to .01 over 3 s. At .5 s the panel closes and the transition runs from 0 to 1. At 1
    /// s come the sound, the zoom to 18 and Choque. At 3 s the linked door's Salir runs or the
    /// scene changes.
    /// </summary>
    private IEnumerator EntrarCoroutine() {
        CameraController.instance.PauseFollow();
        GetComponent<FocusController>().habilitado = false;
        Personaje.instance.NoPuedeMoverse();

        Vector3 pos_final_personaje = transform.position;
        // z = 0 keeps the player on the gameplay plane while it slides onto the door.
        pos_final_personaje.z = 0;
        Personaje.instance.transform.DOMove(pos_final_personaje, .25f);

        Vector3 pos_final_camera = pos_final_personaje;
        // Keeps the camera's own z so only x and y change.
        pos_final_camera.z = Controlador.instance.main_camera.transform.position.z;
        Controlador.instance.main_camera.DOKill();
        Controlador.instance.main_camera.transform.DOMove(pos_final_camera, .25f);
        Controlador.instance.main_camera.DOOrthoSize(20, .5f);

        _puerta.DOMove(posicion_inicial_puerta + _puerta.up * (full_abierto_value + 1), .5f);
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, .01f, 3);

        yield return new WaitForSeconds(.5f);
        _puerta.DOMove(posicion_inicial_puerta, .5f).SetEase(Ease.InCirc);
        TransitionController.instance.ChangeValueContinuous(0, 1, Ease.InCubic);
        yield return new WaitForSeconds(.5f);
        // Sonido  de entrar
        AudioController.instance.PlayOneShot(entrar_clip);
        Controlador.instance.main_camera.DOOrthoSize(18, 2);
        Choque();
        accionando = false;
        // Clearing abierto stops Update from moving the panel while the fade and the scene load
        // are pending.
        abierto = false;

        yield return new WaitForSeconds(2);

        if(puerta_objetivo) {
            puerta_objetivo.Salir();
        } else {
            // Limbo fades to light gray with black details. An overworld door with id -1 fades to
            // black with white details. Both wait 1 s before loading. Other cases load
            // immediately.
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo) {
                // Hace mas fade
                Controlador.instance.main_camera.DOColor(new Color(.9f, .9f, .9f), 1);
                sprite_puerta.DOColor(new Color(.9f, .9f, .9f), 1);
                for(int i = 0; i < detalles.Length; i++) {
                    detalles[i].GetComponent<SpriteRenderer>().DOColor(Color.black, 1);
                }
                yield return new WaitForSeconds(1);
            } else if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && id_puerta == -1) {
                // Hacer Fade out de la escena
                Controlador.instance.main_camera.DOColor(new Color(0, 0, 0), 1);
                sprite_puerta.DOColor(new Color(0, 0, 0), 1);
                for(int i = 0; i < detalles.Length; i++) {
                    detalles[i].GetComponent<SpriteRenderer>().DOColor(Color.white, 1);
                }
                yield return new WaitForSeconds(1);
            }

            CambiarDeEscena();
        }
    }

    /// <summary>
    /// Resets the door to the closed state with no animation: transparent panel at z 1, back
    /// hidden, flags cleared, then the closed colors.
    /// </summary>
    public void SalirDiscrete() {
        sprite_puerta.color = new Color(sprite_puerta.color.r, sprite_puerta.color.g, sprite_puerta.color.b, 0);

        posicion_inicial_puerta.z = 1;
        _puerta.position = posicion_inicial_puerta;
        back_puerta.SetActive(false);
        abierto = false;
        accionando = false;
        puerta_final_completa = false;

        ToggleEstadoSprites();
    }

    /// <summary>
    /// Before the coroutine starts, the panel becomes opaque and moves in front (z -4) so the exit
    /// is visible. accionando keeps Update from acting.
    /// </summary>
    public void Salir() {
        accionando = true;
        Color tmp = sprite_puerta.color;
        tmp.a = 1;
        sprite_puerta.color = tmp;
        posicion_inicial_puerta.z = -4;
        _puerta.position = posicion_inicial_puerta;
        StartCoroutine("SalirCoroutine");
    }

    /// <summary>
    /// Opens the exit and waits 1.1 s, then either keeps the door open or closes it. It then waits,
    /// in order, for the completion line, the limbo cinematic, the zone opening and the overworld
    /// ending. Only after all of them does it return the camera and let the player move, so a flag
    /// that never clears leaves the player frozen.
    /// </summary>
    private IEnumerator SalirCoroutine() {
        Camera _camera = Controlador.instance.main_camera;
        Personaje.instance.ShowParticulas();
        CameraController.instance.ResumeFollow();
        abierto = true;
        ToggleEstadoSprites();
        back_puerta.SetActive(true);
        // Continues the transition from 1 to 2 after the 0 to 1 run in EntrarCoroutine.
        TransitionController.instance.ChangeValueContinuous(1, 2, Ease.OutCubic);
        // Changes the palette only if a SelectorColoresBase exists: always in a level, and in the
        // overworld only for a door kept open.
        if(SelectorColoresBase.instance) {
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
                if(mantener_abierta) {
                    SelectorColoresBase.instance.CambiarPaleta(id_puerta);
                }
            } else if(ValoresGlobales.instance.current_scene_type == Initializer.type.level) {
                SelectorColoresBase.instance.CambiarPaleta(id_puerta);
            }
        }

        _source.PlayOneShot(salir_clip);
        Choque();
        // The panel opens 2 units along its up axis over 1 s.
        _puerta.DOMove(posicion_inicial_puerta + _puerta.up * 2, 1);
        _camera.DOKill();
        _camera.DOOrthoSize(20, .5f);

        // Brings scale_reference back up to .2 in 1 s, reversing the shrink to .01 done while
        // entering.
        DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, .2f, 1);
        // Esperar a obtener respuesta de camma
        yield return new WaitForSeconds(1.1f);
        // No cerrar puerta puerta

        if(mantener_abierta) {
            // Kept open: abierto stays true, so after accionando clears, Update drives the panel
            // from the resting offset set in ConfiguracionParaMantenerAbierta.
            detalles[1].DOScale(on_touch_scale, .5f);
            ConfiguracionParaMantenerAbierta();
        } else {
            // Closing: the player is put at the door's center with z -8, in front of the panel,
            // while the panel closes. After .5 s the panel goes back behind (z 1) and the player
            // moves to z -2.
            _puerta.DOMove(posicion_inicial_puerta, .5f).SetEase(Ease.InCirc);
            Vector3 pos_final_personaje = transform.position;
            pos_final_personaje.z = -8;
            Personaje.instance.transform.position = pos_final_personaje;
            // Esperar a obtener respuesta de puerta
            yield return new WaitForSeconds(.5f);
            sprite_puerta.DOFade(0, .5f);
            posicion_inicial_puerta.z = 1;
            _puerta.position = posicion_inicial_puerta;
            pos_final_personaje.z = -2;
            Personaje.instance.transform.position = pos_final_personaje;
            _source.PlayOneShot(cerrar_clip);

            Choque();

            if(showing_progress_limbo) {
                if(ValoresGlobales.instance.global_estado[3] == 1) {
                    // The highest set slot among 3, 2 and 1 picks the background, otherwise 0. For
                    // example, global_estado {1,1,0,0} gives PlayBackground(1).
                    FindObjectOfType<LimboController>().PlayBackground(3);
                } else if(ValoresGlobales.instance.global_estado[2] == 1) {
                    FindObjectOfType<LimboController>().PlayBackground(2);
                } else if(ValoresGlobales.instance.global_estado[1] == 1) {
                    FindObjectOfType<LimboController>().PlayBackground(1);
                } else {
                    FindObjectOfType<LimboController>().PlayBackground(0);
                }
            }

            back_puerta.SetActive(false);
            abierto = false;
        }

        // Cleared before the waits below so Update can move a door that was kept open.
        accionando = false;
        // Puerta ya cerrada ---------------

        if(mostrando_indicador_completado) {
            // Zooms out to 27 over 3 s and starts the line drawing. The loop then waits frame by
            // frame until MostrarIndicadorCompleto clears the flag.
            _camera.DOOrthoSize(27, 3);
            StartCoroutine("MostrarIndicadorCompleto");
            while(mostrando_indicador_completado) {
                yield return new WaitForEndOfFrame();
            }
        }

        if(abierto == false) {
            // Applies the closed colors again after the line, but only if the door actually
            // closed.
            ToggleEstadoSprites();
        }

        // Esperar el cierre para mostrar la cinematica
        if(showing_progress_limbo) {
            // Waits frame by frame until ShowProgressLimbo clears showing_progress_limbo.
            StartCoroutine("ShowProgressLimbo");
            while(showing_progress_limbo) {
                yield return new WaitForEndOfFrame();
            }
        }

        // Si la puerta es parte de una zona que ya debe abrirse espera a que termine
        if(transform.parent && transform.parent.GetComponent<ControlZona>() && transform.parent.GetComponent<ControlZona>().VerificarSiAbrir()) {
            // VerificarSiAbrir is called as part of the condition above. The loop checks again
            // each frame that ControlZona exists before reading showing_opened_zone.
            while(transform.parent.GetComponent<ControlZona>() && transform.parent.GetComponent<ControlZona>().showing_opened_zone) {
                yield return new WaitForEndOfFrame();
            }
        }

        // Comprobar si hay que mostrar la animacion de fin
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld && ValoresGlobales.instance.puertas_estado.Length > 0) {
            // abrir_last stays true only if every puertas_estado entry is nonzero. For example,
            // {1,1,0} stops at index 2 with false.
            bool abrir_last = true;
            for(int i = 0; i < ValoresGlobales.instance.puertas_estado.Length; i++) {
                // Si alguna esta en 0 no mostrar la animacion
                if(ValoresGlobales.instance.puertas_estado[i] == 0) {
                    abrir_last = false;
                    break;
                }
            }

            // animacion final
            if(abrir_last) {
                // Overworld ending: the line indicators run their inverted hide, MoveOnApproach
                // shapes stop, the completed loop starts, and clip 0 plays.
                DrawLineController[] controladores_lineas = FindObjectsOfType<DrawLineController>();
                foreach(DrawLineController _dl in controladores_lineas) {
                    _dl.StartCoroutine("OcultarIndicadorCompletoInvertido");
                }
                MoveOnApproach[] shapes = FindObjectsOfType<MoveOnApproach>();
                foreach(MoveOnApproach _shape in shapes) {
                    _shape.enabled = false;
                }

                AudioController.instance.PlayCompletedLoop();
                AudioClip[] completed_overworld_clips = AudioController.instance.completed_overworld_clips;
                _source.PlayOneShot(completed_overworld_clips[0]);

                UnityStandardAssets.ImageEffects.BloomOptimized bloom = Controlador.instance.main_camera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
                // Needs an object named "PuertaInicial" with this component and a global details
                // child. The camera travels to it over 5 s and matches its z rotation.
                PuertaGlobal puerta = GameObject.Find("PuertaInicial").GetComponent<PuertaGlobal>();
                Vector3 nueva_pos = puerta.transform.position;
                nueva_pos.z = Controlador.instance.main_camera.transform.position.z;
                Vector3 nueva_rotacion = Controlador.instance.main_camera.transform.eulerAngles;
                nueva_rotacion.z = puerta.transform.eulerAngles.z;

                float duracion_camara = 5;
                _camera.transform.DOMove(nueva_pos, duracion_camara).SetEase(Ease.InOutQuad);
                _camera.transform.DORotate(nueva_rotacion, duracion_camara).SetEase(Ease.InOutQuad);
                _camera.DOOrthoSize(18, duracion_camara).SetEase(Ease.InOutQuad);

                yield return new WaitForSeconds(duracion_camara);

                // Animacion final
                float duracion_por_rayo = .5f;
                // One ray per child of the global details' second child. The scale of the third
                // child grows by .8333333 per ray: .83 after the first and 5.0 after the sixth.
                // Ray i plays clip 1 + i, and clip 7 plays afterwards. The zoom lasts .5 × 6 + 1 =
                // 4 s.
                float scale_step = .8333333f;
                float current_scale = scale_step;
                _camera.DOOrthoSize(24, (duracion_por_rayo * 6) + 1).SetEase(Ease.InOutQuad);
                for(int i = 0; i < puerta.detalles_puerta_global.transform.GetChild(1).childCount; i++) {
                    LineRenderer _line = puerta.detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<LineRenderer>();

                    // _line is declared inside the loop, so each lambda captures its own
                    // LineRenderer.
                    DOTween.To(() => _line.widthMultiplier, x => _line.widthMultiplier = x, .35f, 1);
                    puerta.detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().DOColor(Color.white, duracion_por_rayo).SetEase(Ease.InExpo);
                    puerta.detalles_puerta_global.transform.GetChild(2).DOScale(current_scale, duracion_por_rayo).SetEase(Ease.InExpo);
                    current_scale += scale_step;
                    CameraController.instance.Shake(duracion_por_rayo);
                    _source.PlayOneShot(completed_overworld_clips[1 + i]);
                    yield return new WaitForSeconds(duracion_por_rayo);
                }

                CameraController.instance.Shake(3);
                // Kill(bloom) stops earlier bloom tweens that were tagged with SetTarget(bloom),
                // which is why every bloom tween here sets that target.
                DOTween.Kill(bloom);
                DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, .25f, 1.5f).SetTarget(bloom);

                // Sets grayscale to 1, then has every SolidoGeneral pick its color again.
                SelectorColoresBase.instance.grayscale_value = 1;

                SolidoGeneral[] shapes_con_color = FindObjectsOfType<SolidoGeneral>();
                foreach(SolidoGeneral _color in shapes_con_color) {
                    _color.SeleccionarColor();
                }

                _source.PlayOneShot(completed_overworld_clips[7]);

                yield return new WaitForSeconds(1.5f);

                DOTween.Kill(bloom);
                DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, 0, .5f).SetTarget(bloom);
                GameObject onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;


                for(int i = 0; i < 3; i++) {
                    // Three waves from the central sprite grow to 2×, 4× and 6× its scale over 2,
                    // 2.5 and 3 s.
                    GameObject nueva_onda = Instantiate(onda, puerta.detalles_puerta_global.transform.GetChild(2).transform.position, puerta.detalles_puerta_global.transform.GetChild(2).transform.rotation);

                    nueva_onda.GetComponent<OndaController>().EjecutarOnda(puerta.detalles_puerta_global.transform.GetChild(2).transform.position, puerta.detalles_puerta_global.transform.GetChild(2).localScale, puerta.detalles_puerta_global.transform.GetChild(2).localScale * (2 + (2 * i)), 2 + (.5f * i), Color.white);
                }

                puerta.detalles_puerta_global.transform.GetChild(2).GetComponent<SpriteRenderer>().DOFade(0, 1);
                puerta.detalles_puerta_global.transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1);
                for(int i = 0; i < puerta.detalles_puerta_global.transform.GetChild(1).childCount; i++) {
                    LineRenderer _line = puerta.detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<LineRenderer>();
                    DOTween.To(() => _line.widthMultiplier, x => _line.widthMultiplier = x, 0, 1);
                }
                // The ending finishes by opening PuertaInicial through its own Abrir.
                puerta.Abrir();

                yield return new WaitForSeconds(2.5f);
            }
        }



        // Restores the normal zoom of 18 if any branch left it different.
        if(_camera.orthographicSize != 18) {
            _camera.DOOrthoSize(18, 2);
        }

        // The end of the whole chain: the camera follows the player again and movement is enabled.
        CameraController.instance.ChangeTarget(Personaje.instance.transform);
        CameraController.instance.ResumeFollow();
        Personaje.instance.PuedeMoverse();
    }

    /// <summary>
    /// Draws the completion line point by point while the camera pans to its last point. The total
    /// duration is the distance from the door to the last point times .1, with a minimum of 12 s:
    /// 80 units gives 8, which is raised to 12, and 200 units gives 20. That total is split evenly
    /// across the points, so 20 s over 10 points gives 2 s per segment.
    /// </summary>
    IEnumerator MostrarIndicadorCompleto() {
        AudioController.instance.PlayRandomLineaClip();
        // The last point starts fully transparent and fades in at the end.
        contenedor_indicadores.transform.GetChild(0).GetChild(contenedor_indicadores.transform.GetChild(0).childCount - 1).GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        contenedor_indicadores.gameObject.SetActive(true);
        int cantidad_puntos = contenedor_indicadores.transform.GetChild(0).childCount;
        Vector3 last_pos = contenedor_indicadores.transform.GetChild(0).GetChild(contenedor_indicadores.transform.GetChild(0).childCount - 1).position;
        float duracion_minima = 12;

        float duracion_total = (transform.position - last_pos).magnitude * .1f;

        if(duracion_total < duracion_minima) {
            duracion_total = duracion_minima;
        }


        last_pos.z = Controlador.instance.main_camera.transform.position.z;
        Controlador.instance.main_camera.transform.DOMove(last_pos, duracion_total).SetEase(Ease.InOutQuad);

        float duracion_unitaria = duracion_total / cantidad_puntos;
        for(int i = 0; i < cantidad_puntos; i++) {
            // The vertex count grows by one each step. The new vertex starts at the previous point
            // and travels to the next one. The +1 on z pushes the line behind the point sprites.
            contenedor_indicadores.numPositions = i + 1;
            Vector3 next_pos = contenedor_indicadores.transform.GetChild(0).GetChild(i).position;
            next_pos.z += 1;
            Vector3 previous_pos = (i == 0 ? next_pos : contenedor_indicadores.transform.GetChild(0).GetChild(i - 1).position);
            previous_pos.z += 1;

            // The tween animates the local previous_pos through the lambdas. The loop copies it
            // into the vertex each frame until it is within .1 units in 2D, then snaps it. For the
            // first point previous equals next, so the loop is skipped.
            DOTween.To(() => previous_pos, x => previous_pos = x, next_pos, duracion_unitaria);
            while(Vector2.Distance(next_pos, previous_pos) > .1f) {
                contenedor_indicadores.SetPosition(i, previous_pos);
                yield return new WaitForEndOfFrame();
            }
            contenedor_indicadores.SetPosition(i, next_pos);
        }

        // Finish: the line turns light gray, the last point's child grows to 1 and the line sound
        // stops.
        contenedor_indicadores.material.DOColor(new Color(.9f, .9f, .9f), .5f);
        Transform first_line_point = contenedor_indicadores.transform.GetChild(0).GetChild(0);
        Transform last_line_point = contenedor_indicadores.transform.GetChild(0).GetChild(contenedor_indicadores.transform.GetChild(0).childCount - 1);
        last_line_point.GetChild(0).DOScale(1, 1).SetEase(Ease.InQuint);
        AudioController.instance.StopLineaClip();

        yield return new WaitForSeconds(1);

        GameObject onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
        for(int i = 0; i < 3; i++) {
            // Three waves from the last point grow to 3×, 4.5× and 6× its scale over 1, 1.5 and 2
            // s.
            GameObject nueva_onda = Instantiate(onda, last_line_point.transform.position, last_line_point.transform.rotation);

            nueva_onda.GetComponent<OndaController>().EjecutarOnda(last_line_point.transform.position, last_line_point.localScale, last_line_point.localScale * (3 + (1.5f * i)), 1 + (.5f * i), Color.white);
        }

        AudioController.instance.PlayRomboLineaClip();
        yield return new WaitForSeconds(.5f);
        last_line_point.GetChild(0).DOScale(.5f, 1).SetEase(Ease.OutBack);
        first_line_point.GetComponent<SpriteRenderer>().DOColor(Color.white, 1);
        // The last point is set to transparent white first, so the following DOColor fades in only
        // its alpha.
        last_line_point.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        last_line_point.GetComponent<SpriteRenderer>().DOColor(Color.white, 1);
        contenedor_indicadores.material.DOColor(Color.white, 1);

        yield return new WaitForSeconds(1);


        // Clearing the flag releases the wait in SalirCoroutine.
        mostrando_indicador_completado = false;
    }

    /// <summary>
    /// The z and accionando are set even when the door is already open. Only a closed door flips to
    /// open, recolors, and in levels starts the completed loop and grayscale. AbrirCoroutine clears
    /// accionando when it finishes.
    /// </summary>
    public void Abrir() {
        posicion_inicial_puerta.z = -4;
        accionando = true;
        if(!abierto) {
            abierto = true;
            ToggleEstadoSprites();
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.level) {
                AudioController.instance.PlayCompletedLoop();
                SelectorColoresBase.instance.grayscale_value = 1;
            }
            StartCoroutine("AbrirCoroutine");
        }
    }

    /// <summary>
    /// Instant open used when restoring saved state: no sound, panel move or squash, and
    /// detalles[1] goes straight to its rest scale.
    /// </summary>
    public void AbrirDiscrete() {
        abierto = true;
        ToggleEstadoSprites();
        detalles[1].localScale = Vector3.one * normal_scale;
        ConfiguracionParaMantenerAbierta();
    }

    /// <summary>
    /// Does not change abierto. It applies the colors for the current value, so callers set abierto
    /// first.
    /// </summary>
    public void ToggleEstadoSprites() {
        TogglePuertaBasica();
        if(detalles_puerta_global) {
            ToggleDetallesGlobal();
        }
        if(detalles_puerta_final) {
            ToggleDetallesFinal();
        }
    }

    /// <summary>
    /// The panel fades to the opaque background color and moves in front, and detalles[1] squashes
    /// to .8. At .5 s the sound plays, the back appears, the panel pops one unit along its up axis
    /// in .25 s, and Choque runs. Then come the rest scale and the kept-open setup, and clearing
    /// accionando lets Update take over.
    /// </summary>
    private IEnumerator AbrirCoroutine() {

        Color obj_color = Controlador.instance.current_background_color;
        obj_color.a = 1;
        sprite_puerta.DOColor(obj_color, .5f);
        _puerta.position = new Vector3(_puerta.position.x, _puerta.position.y, -4);
        detalles[1].transform.DOScale(on_open_scale, .5f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(.5f);
        _source.PlayOneShot(open_clip);
        back_puerta.SetActive(true);
        _puerta.DOMove(_puerta.position + _puerta.up * 1, .25f).SetEase(Ease.OutCirc);

        Choque();
        yield return new WaitForSeconds(.25f);
        detalles[1].transform.DOScale(normal_scale, .5f).SetEase(Ease.InOutElastic);
        ConfiguracionParaMantenerAbierta();  
        accionando = false;
    }

    /// <summary>
    /// Enables the FocusController, keeps the panel in front at z -4, and sets the resting opening
    /// to one unit along transform.up.
    /// </summary>
    private void ConfiguracionParaMantenerAbierta() {
        GetComponent<FocusController>().habilitado = true;
        posicion_inicial_puerta.z = -4;
        offset_abierto = transform.up * offset_abierto_value;
    }

    /// <summary>
    /// Only acts when the door is open. The panel returns to its parent's position, detalles[1]
    /// goes to scale 1, and the resting offset is cleared. accionando is cleared in the same call,
    /// so it never blocks Update.
    /// </summary>
    public void Cerrar() {
        accionando = true;
        if(abierto) {
            _puerta.DOMove(_puerta.parent.position, .5f);
            detalles[1].DOScale(1, .5f).SetEase(Ease.InOutElastic);
            abierto = false;
            ToggleEstadoSprites();
            GetComponent<FocusController>().habilitado = false;
            offset_abierto = Vector3.zero;
        }
        accionando = false;
    }

    /// <summary>
    /// Takes the door's current x and y but keeps the panel's current z layer.
    /// </summary>
    public void ResetPosicionInicial() {
        Vector3 tmp = transform.position;
        tmp.z = posicion_inicial_puerta.z;
        posicion_inicial_puerta = tmp;
    }

    public void AcomodarPorRotacion() {
    }

    void Update() {
        if(on_trigger) {
            if(!accionando && abierto) {
                float _distancia = Vector2.Distance(Personaje.instance.transform.position, transform.position);
                if(_distancia < ancho_ref) {

                    // Within 2 units, the target moves from fully open (2.5 along up) at distance
                    // 0 to the resting offset at distance 2. For example, distance 1 gives t = .5,
                    // which is halfway. Each frame the panel moves 5 × deltaTime of the remaining
                    // gap, so it eases toward the target.
                    Vector3 _pos_abierto_maximo = posicion_inicial_puerta + (_puerta.up * full_abierto_value);
                    Vector3 _pos_ideal = Vector3.Lerp(_pos_abierto_maximo, posicion_inicial_puerta + offset_abierto, _distancia / ancho_ref);
                    _puerta.position += (_pos_ideal - _puerta.position) * Time.deltaTime * 5;
                    if(!Controlador.instance.on_pause) {
                        if(Personaje.instance.puede_moverse && Personaje.instance.puede_accionar) {
                            // Entry needs all of these: the game is not paused, the player can
                            // move and act, the player is within ancho_ref, and the "Action"
                            // button is pressed.
                            if(Input.GetButtonDown("Action")) {
                                accionando = true;
                                Entrar();
                            }
                        }
                    }
                }
            }
        } else if(abierto) {
            // Once the player leaves the trigger, an open panel drifts back toward its resting
            // offset at 1 × deltaTime of the gap per frame.
            _puerta.position += (((posicion_inicial_puerta + offset_abierto) - _puerta.position) * Time.deltaTime);
        }
    }

    /// <summary>
    /// Open: the details take the inverse of the background, so a background of (.2,.4,1) gives
    /// (.8,.6,0). The panel gets the opaque background, and the back appears after .5 s through
    /// Invoke. Closed: the panel becomes transparent, the details turn gray (.25 on a black
    /// background, .75 otherwise), and the back hides immediately.
    /// </summary>
    private void TogglePuertaBasica() {
        Color color_fondo, color_objeto;
        if(abierto) {
            color_fondo = Controlador.instance.current_background_color;
            color_objeto = new Color(1 - color_fondo.r, 1 - color_fondo.g, 1 - color_fondo.b, 1);
            color_fondo.a = 1;

            detalles[2].GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
            Invoke("ShowBack", .5f);
        } else {
            color_fondo = Controlador.instance.current_background_color;
            color_fondo.a = 0;
            color_objeto = Controlador.instance.current_background_color == Color.black ? new Color(.25f, .25f, .25f) : new Color(.75f, .75f, .75f);
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.level) {
                detalles[2].GetComponent<SpriteRenderer>().DOColor(new Color(.75f, .75f, .75f), 1);
            } else {
                detalles[2].GetComponent<SpriteRenderer>().DOColor(new Color(0, 0, 0, 0), 1);
            }
            back_puerta.SetActive(false);
        }
        
        // In limbo the loop recolors every detail. Elsewhere the last one is skipped and keeps the
        // color set above.
        int objetivo = ValoresGlobales.instance.current_scene_type == Initializer.type.limbo ? detalles.Length : detalles.Length - 1;

        for(int i = 0; i < objetivo; i++) {
            detalles[i].GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
        }

        sprite_puerta.DOColor(color_fondo, .5f);
    }

    private void ShowBack() {
        back_puerta.SetActive(true);
    }

    /// <summary>
    /// In limbo a door counts as lit when its global_estado slot is 1, even while closed. Only
    /// color_objeto is applied, to the first child and to every child of the second.
    /// </summary>
    private void ToggleDetallesGlobal() {
        bool completada_en_limbo = false;
        if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo && ValoresGlobales.instance.global_estado[id_puerta] == 1) {
            completada_en_limbo = true;
        }
        Color color_fondo, color_objeto;
        if(abierto || completada_en_limbo) {
            color_fondo = Controlador.instance.current_background_color;
            color_objeto = new Color(1 - color_fondo.r, 1 - color_fondo.g, 1 - color_fondo.b, 1);
            color_fondo.a = 1;
        } else {
            color_fondo = Controlador.instance.current_background_color;
            color_objeto = Controlador.instance.current_background_color == Color.black ? new Color(.25f, .25f, .25f) : new Color(.75f, .75f, .75f);
            color_fondo.a = sprite_puerta.color.a;
        }

        detalles_puerta_global.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);

        for(int i = 0; i < detalles_puerta_global.transform.GetChild(1).childCount; i++) {
            detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
        }
    }

    /// <summary>
    /// Children with a SpriteRenderer are titles. Children without one are indicator groups, and
    /// each of their entries plus its grandchild gets recolored. With the default of 0 no index
    /// equals -1, so nothing gets the lit color. Passing 2 lights index 1.
    /// </summary>
    private void ToggleDetallesFinal(int cantidad_de_iconos_prendidos = 0) {
        Color color_fondo, color_objeto;
        if(abierto) {
            color_fondo = Controlador.instance.current_background_color;
            color_objeto = new Color(1 - color_fondo.r, 1 - color_fondo.g, 1 - color_fondo.b, 1);
            color_fondo.a = 1;
        } else {
            color_fondo = Controlador.instance.current_background_color;
            color_objeto = Controlador.instance.current_background_color == Color.black ? new Color(.25f, .25f, .25f) : new Color(.75f, .75f, .75f);
            color_fondo.a = sprite_puerta.color.a;
        }

        for(int i = 0; i < detalles_puerta_final.transform.childCount; i++) {
            // Titulo
            if(detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>()) {
                detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
            }
            // Indicadores
            else {

                for(int j = 0; j < detalles_puerta_final.transform.GetChild(i).childCount; j++) {
                    if(j == cantidad_de_iconos_prendidos - 1) {
                        // Prender la bombilla y el rombo
                        Color color_prendido = new Color(1 - color_fondo.r, 1 - color_fondo.g, 1 - color_fondo.b, 1);
                        detalles_puerta_final.transform.GetChild(i).GetChild(j).GetComponent<SpriteRenderer>().DOColor(color_prendido, 1);
                        detalles_puerta_final.transform.GetChild(i).GetChild(j).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(color_prendido, 1);
                    } else {
                        detalles_puerta_final.transform.GetChild(i).GetChild(j).GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
                        detalles_puerta_final.transform.GetChild(i).GetChild(j).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(color_objeto, 1);
                    }
                }
            }
        }

        if(puerta_final_completa) {
            // When complete, the four rhombi are scaled up.
            for(int i = 0; i < 4; i++) {
                ActivarDetalleFinalDiscrete(i);
            }
        } else {
            // Otherwise the indicators are shown white for index 0 always and for each index whose
            // slot is 1. For example, {0,1,0,1} shows 0, 1 and 3.
            for(int i = 0; i < ValoresGlobales.instance.global_estado.Length; i++) {
                if(i == 0 || ValoresGlobales.instance.global_estado[i] == 1) {
                    MostrarDetalleFinalApagado(i);
                }
            }
        }
    }

    /// <summary>
    /// Sets colors instantly, with no tween: the details take the inverse of the background with
    /// custom_initial_alpha, and the panel ends with the background color at alpha 0.
    /// </summary>
    private void SetInitialColor() {
        Color color_fondo = Controlador.instance.current_background_color;
        Color color_objeto = new Color(1 - color_fondo.r, 1 - color_fondo.g, 1 - color_fondo.b, custom_initial_alpha);
        color_fondo.a = custom_initial_alpha;
        for(int i = 0; i < detalles.Length; i++) {
            detalles[i].GetComponent<SpriteRenderer>().color = color_objeto;
        }
        if(detalles_puerta_global) {
            detalles_puerta_global.transform.GetChild(0).GetComponent<SpriteRenderer>().color = color_objeto;

            for(int i = 0; i < detalles_puerta_global.transform.GetChild(1).childCount; i++) {
                detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().color = color_objeto;
            }
        }

        if(detalles_puerta_final) {
            for(int i = 0; i < detalles_puerta_final.transform.childCount; i++) {
                // Titulo
                if(detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>()) {
                    detalles_puerta_final.transform.GetChild(i).GetComponent<SpriteRenderer>().color = color_objeto;
                }
                // Indicadores
                else {
                    for(int j = 0; j < detalles_puerta_final.transform.GetChild(i).childCount; j++) {
                        detalles_puerta_final.transform.GetChild(i).GetChild(j).GetComponent<SpriteRenderer>().color = color_objeto;
                    }
                }
            }
        }
        color_fondo.a = 0;
        sprite_puerta.color = color_fondo;
    }

    /// <summary>
    /// Fades the basic and global details over 1 s. The final-door details are left as they are.
    /// </summary>
    private void OcultarTodo() {
        for(int i = 0; i < detalles.Length; i++) {
            detalles[i].GetComponent<SpriteRenderer>().DOFade(0, 1);
        }

        if(detalles_puerta_global) {
            detalles_puerta_global.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1);

            for(int i = 0; i < detalles_puerta_global.transform.GetChild(1).childCount; i++) {
                detalles_puerta_global.transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 1);
            }
        }
    }

    /// <summary>
    /// Runs on Initializer.OnInicio. In the overworld, once the run has started, the door just
    /// returned through shows the line if finished or stays open if not, and becomes
    /// puerta_para_salir. Any other numbered door needs a parent: with a ControlZona and its
    /// trigger slot set, it opens instantly, or hides itself and shows the full line once finished.
    /// </summary>
    private void CheckearStatus() {
        if(ValoresGlobales.instance) {
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
                if(ValoresGlobales.instance.current_situacion == ValoresGlobales.situacion.comenzado) {
                    if(id_puerta != -1) {
                        // Caso de la puerta, si la puerta i fue completada mostrar el indicador completo, sino mantener abierta hasta el cierre
                        if(ValoresGlobales.instance.id_puerta == id_puerta) {
                            if(ValoresGlobales.instance.puertas_estado[id_puerta] == 1) {
                                mostrando_indicador_completado = true;
                            } else {
                                mantener_abierta = true;
                            }
                            puerta_para_salir = this;
                        }
                        // Caso de la puerta asi es visitada que se quede abierta
                        // Se checkea si el padre tiene una zona de control
                        else if(transform.parent.GetComponent<ControlZona>() && ValoresGlobales.instance.triggers_estado[id_puerta] == 1) {
                            // Caso en que aun la puerta no termino
                            if(ValoresGlobales.instance.puertas_estado[id_puerta] != 1) {
                                // Unfinished: opens instantly and stays open, with no animation.
                                AbrirDiscrete();
                            } else {
                                // oculto la puerta
                                Color _puerta_color = sprite_puerta.color;
                                // Finished: the panel is hidden by zero alpha at z 0, and the full
                                // line is drawn at once.
                                _puerta_color.a = 0;
                                sprite_puerta.color = _puerta_color;

                                Vector3 tmp = _puerta.position;
                                tmp.z = 0;
                                _puerta.position = tmp;
                                MostrarLineaCompleta();
                            }
                        }
                    }
                }
            } else if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo && ValoresGlobales.instance.global_estado[0] == 1) {
                // Limbo after global_estado[0] is set: every door becomes active with full initial
                // alpha.
                activa = true;
                custom_initial_alpha = 1;
                // Puerta que inicio la animacion final
                if(puerta_para_salir == this) {
                    // The door stored as puerta_para_salir opens its zone instantly, flags the
                    // cinematic for SalirCoroutine, and loads its clips.
                    GetComponent<LimboDoorZone>().AbrirZonaDiscrete();
                    showing_progress_limbo = true;

                    blink = Resources.Load("Audio/Cinematicas/Limbo Completo/blink", typeof(AudioClip)) as AudioClip;
                    camera_movement = Resources.Load("Audio/Cinematicas/Limbo Completo/camera", typeof(AudioClip)) as AudioClip;
                    flashlight = Resources.Load("Audio/Cinematicas/Limbo Completo/flashlight", typeof(AudioClip)) as AudioClip;

                    if(ValoresGlobales.instance.global_estado[3] == 1) {
                        flash_0 = Resources.Load("Audio/Cinematicas/Limbo Final Completo/flash_0", typeof(AudioClip)) as AudioClip;
                        flash_1 = Resources.Load("Audio/Cinematicas/Limbo Final Completo/flash_1", typeof(AudioClip)) as AudioClip;
                        flash_2 = Resources.Load("Audio/Cinematicas/Limbo Final Completo/flash_2", typeof(AudioClip)) as AudioClip;
                        flash_3 = Resources.Load("Audio/Cinematicas/Limbo Final Completo/flash_3", typeof(AudioClip)) as AudioClip;
                        flash_4 = Resources.Load("Audio/Cinematicas/Limbo Final Completo/flash_4", typeof(AudioClip)) as AudioClip;
                        hide = Resources.Load("Audio/Cinematicas/Limbo Final Completo/hide", typeof(AudioClip)) as AudioClip;
                        rotation = Resources.Load("Audio/Cinematicas/Limbo Final Completo/rotation", typeof(AudioClip)) as AudioClip;
                        rotation_end = Resources.Load("Audio/Cinematicas/Limbo Final Completo/rotation_end", typeof(AudioClip)) as AudioClip;
                    }
                }
                // Firular para mantener en orden sprites
                else {
                    // The other doors apply their state colors. Completed numbered doors open
                    // their zone and instantly light their rhombus on the "PuertaFinal" door.
                    ToggleEstadoSprites();
                    if(id_puerta != -1) {
                        if(ValoresGlobales.instance.global_estado[id_puerta] == 1) {
                            GetComponent<LimboDoorZone>().AbrirZonaDiscrete();
                            GameObject.Find("PuertaFinal").GetComponent<PuertaGlobal>().ActivarDetalleFinalDiscrete(id_puerta);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The camera pans to this door's rhombus on PuertaFinal over the length of camera_movement and
    /// zooms to 27. The zone lines stay visible until LimboDoorZone reports none showing. Then come
    /// the flash, the bloom going up to 2, the sparkles and the rhombus activation, which runs on
    /// PuertaFinal as its own coroutine.
    /// </summary>
    private IEnumerator ShowProgressLimbo() {
        Camera _camera = Controlador.instance.main_camera;
        UnityStandardAssets.ImageEffects.BloomOptimized bloom = _camera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
        PuertaGlobal puerta_final = GameObject.Find("PuertaFinal").GetComponent<PuertaGlobal>();
        Vector3 posicion_detalle = puerta_final.GetDetalleFinalPos(id_puerta);
        Vector3 nueva_pos = posicion_detalle;
        nueva_pos.z = _camera.transform.position.z;

        CameraController.instance.PauseFollow();

        float duracion = camera_movement.length;
        _source.PlayOneShot(camera_movement);
        _camera.transform.DOMove(nueva_pos, duracion).SetEase(Ease.InOutQuart);
        LimboDoorZone ldz = GetComponent<LimboDoorZone>();
        ldz.MostrarLineasZona(true);
        _camera.DOOrthoSize(27, duracion);


        yield return new WaitWhile(() => ldz.cantidad_de_lineas_mostrando > 0);
        ldz.MostrarLineasZona(false);
        yield return new WaitForSeconds(1);

        _camera.DOOrthoSize(18, 5);
        _source.PlayOneShot(flashlight);
        DOTween.Kill(bloom);
        DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, 2, 3).SetTarget(bloom);
        DestelloConLineas destellos = GameObject.Find("Destellos").GetComponent<DestelloConLineas>();
        destellos.EjecutarEfecto(posicion_detalle);
        puerta_final.StartCoroutine("ActivarDetalleFinalCoroutine", id_puerta);

        yield return new WaitForSeconds(2);
        destellos.OcultarEfecto();
        yield return new WaitForSeconds(1);
        DOTween.Kill(bloom);
        DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, 0, 3).SetTarget(bloom);

        // The first zero slot is the next door. For example, {1,1,0,0} gives 2, which finds
        // "Puerta2", so doors must be named "Puerta" plus their index. -1 means all are done.
        int next_door_to_open = -1;
        for(int i = 0; i < ValoresGlobales.instance.global_estado.Length; i++) {
            if(ValoresGlobales.instance.global_estado[i] == 0) {
                next_door_to_open = i;
                break;
            }
        }

        if(next_door_to_open != -1) {
            PuertaGlobal proxima_puerta = GameObject.Find("Puerta" + next_door_to_open).GetComponent<PuertaGlobal>();
            // Next door: its indicator turns white, the camera pans to it, it opens, and after 2 s
            // its limbo zone opens. The loop waits until abriendo is false.
            puerta_final.MostrarDetalleFinalApagado(proxima_puerta.id_puerta);

            yield return new WaitForSeconds(.5f);

            nueva_pos = proxima_puerta.transform.position;
            nueva_pos.z = _camera.transform.position.z;
            duracion = camera_movement.length;
            _source.PlayOneShot(camera_movement);
            _camera.transform.DOKill();
            _camera.transform.DOMove(nueva_pos, duracion).SetEase(Ease.InOutQuart);

            yield return new WaitForSeconds(duracion);
            proxima_puerta.Abrir();

            yield return new WaitForSeconds(2);
            LimboDoorZone lz = proxima_puerta.GetComponent<LimboDoorZone>();
            lz.AbrirZonaLimbo(true);
            while(lz.abriendo) {
                yield return new WaitForEndOfFrame();
            }

        } else {

            // All done: the final cinematic on PuertaFinal. The four rhombi are collected four
            // levels down each indicator.
            yield return new WaitForSeconds(2);

            Transform glow_final = GameObject.Find("GlowFinal").transform;
            GameObject onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
            PuertaGlobal proxima_puerta = puerta_final;
            nueva_pos = proxima_puerta.transform.position;
            nueva_pos.z = _camera.transform.position.z;
            duracion = 5;
            _camera.transform.DOKill();
            _camera.DOOrthoSize(14, duracion);
            _camera.transform.DOMove(nueva_pos, duracion).SetEase(Ease.InOutQuart);
            Transform indicadores = proxima_puerta.detalles_puerta_final.transform.FindChild("Indicadores");
            Transform[] rombos = new Transform[4];
            for(int i = 0; i < 4; i++) {
                rombos[i] = indicadores.GetChild(i).GetChild(0).GetChild(0).GetChild(0);
            }

            yield return new WaitForSeconds(duracion);

            _source.PlayOneShot(hide);
            // scale_reference and the limbo cutoff both go to 0 over the length of the hide clip.
            DOTween.To(() => SelectorColoresBase.instance.scale_reference, x => SelectorColoresBase.instance.scale_reference = x, 0, hide.length);
            FindObjectOfType<LimboController>().ChangeCutoffValue(0, hide.length);

            yield return new WaitForSeconds(2);

            _source.PlayOneShot(rotation);
            // The indicators rotate to 0 degrees over the length of the rotation clip, then the
            // end sound, a shake and the bloom going up to 2.
            indicadores.DORotate(new Vector3(0, 0, 0), rotation.length).SetEase(Ease.InQuart);

            yield return new WaitForSeconds(rotation.length);
            _source.PlayOneShot(rotation_end);
            CameraController.instance.Shake(1);
            DOTween.Kill(bloom);
            DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, 2, 3).SetTarget(bloom);
            yield return new WaitForSeconds(1);

            Vector3 pos = puerta_final.transform.position;
            pos.z = rombos[0].position.z;

            glow_final.GetChild(0).DOScale(5, 3).SetEase(Ease.InQuart);

            // One rhombus every .75 s, each with a wave to 6× its scale, a shake and a flash clip.
            // Index 3 and above play flash_3, and flash_4 plays after the loop.
            float duracion_destellos = .75f;
            for(int i = 0; i < rombos.Length; i++) {
                GameObject nueva_onda = Instantiate(onda, rombos[i].position, rombos[i].rotation);

                nueva_onda.GetComponent<OndaController>().EjecutarOnda(rombos[i].position, rombos[i].localScale, rombos[i].localScale * 6, 2, Color.white);
                CameraController.instance.Shake(duracion_destellos);

                _source.PlayOneShot(i == 0 ? flash_0 : i == 1 ? flash_1 : i == 2 ? flash_2 : flash_3);
                yield return new WaitForSeconds(duracion_destellos);
            }
            _source.PlayOneShot(flash_4);

            for(int i = 0; i < 3; i++) {
                // Three waves from the glow grow to 5×, 6.5× and 8× its scale over 2, 3.5 and 5 s.
                GameObject nueva_onda = Instantiate(onda, glow_final.GetChild(0).transform.position, glow_final.GetChild(0).transform.rotation);

                nueva_onda.GetComponent<OndaController>().EjecutarOnda(glow_final.GetChild(0).transform.position, glow_final.GetChild(0).localScale, glow_final.GetChild(0).localScale * (5 + 1.5f * i), 2 + 1.5f * i, Color.white);
            }

            glow_final.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1);
            glow_final.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1);
            proxima_puerta.Abrir();
            _camera.DOOrthoSize(27, 2).SetEase(Ease.OutQuart);

            // Disables the first child of "Solidos" and the second child of "RandomShapes".
            GameObject.Find("Solidos").transform.GetChild(0).gameObject.SetActive(false);
            GameObject.Find("RandomShapes").transform.GetChild(1).gameObject.SetActive(false);
            DOTween.Kill(bloom);
            DOTween.To(() =>  bloom.intensity, x =>  bloom.intensity = x, 0, 3).SetTarget(bloom);

            yield return new WaitForSeconds(2);

            for(int i = 0; i < 4; i++) {
                // Fades out the details of Puerta0 to Puerta3.
                GameObject.Find("Puerta" + i).GetComponent<PuertaGlobal>().OcultarTodo();
            }

            CameraController.instance.Shake(2);

            yield return new WaitForSeconds(2);
            // The indicators return to 45 degrees, the cutoff climbs to 5000 over 10 s, and
            // scale_reference resets to .2 at once.
            indicadores.DORotate(new Vector3(0, 0, 45), 3).SetEase(Ease.OutQuart);
            FindObjectOfType<LimboController>().ChangeCutoffValue(5000, 10f);
            SelectorColoresBase.instance.scale_reference = .2f;
        }

        yield return new WaitForSeconds(1.5f);
        CameraController.instance.ResumeFollow();
        // Clearing the flag releases the wait in SalirCoroutine.
        showing_progress_limbo = false;
    }

    /// <summary>
    /// Kills any running color tween on indicator id and its grandchild, then fades both to white
    /// in .5 s. id must be a valid child index of "Indicadores".
    /// </summary>
    public void MostrarDetalleFinalApagado(int id) {
        Transform indicadores = detalles_puerta_final.transform.FindChild("Indicadores");
        indicadores.GetChild(id).GetComponent<SpriteRenderer>().DOKill();
        indicadores.GetChild(id).GetComponent<SpriteRenderer>().DOColor(Color.white, .5f);

        indicadores.GetChild(id).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOKill();
        indicadores.GetChild(id).GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, .5f);
    }

    /// <summary>
    /// Started by name with id from ShowProgressLimbo, so it plays through PuertaFinal's own
    /// AudioSource. The rhombus grows to 1 over 1 s, then comes the blink and a wave to 6× the
    /// indicator's scale over 2 s.
    /// </summary>
    private IEnumerator ActivarDetalleFinalCoroutine(int id) {
        Transform indicadores = detalles_puerta_final.transform.FindChild("Indicadores");
        indicadores.GetChild(id).GetChild(0).GetChild(0).GetChild(0).DOScale(1, 1).SetEase(Ease.InQuart);

        GameObject onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;

        yield return new WaitForSeconds(1);
        _source.PlayOneShot(blink);
        GameObject nueva_onda = Instantiate(onda, indicadores.GetChild(id).GetChild(0).position, indicadores.GetChild(id).GetChild(0).rotation);

        nueva_onda.GetComponent<OndaController>().EjecutarOnda(indicadores.GetChild(id).GetChild(0).position, indicadores.GetChild(id).localScale, indicadores.GetChild(id).localScale * 6, 2, Color.white);
    }

    /// <summary>
    /// The same rhombus scale-up with no sound or wave. It still tweens over 1 s.
    /// </summary>
    private void ActivarDetalleFinalDiscrete(int id) {
        Transform indicadores = detalles_puerta_final.transform.FindChild("Indicadores");
        indicadores.GetChild(id).GetChild(0).GetChild(0).GetChild(0).DOScale(1, 1).SetEase(Ease.InQuart);
    }

    /// <summary>
    /// World position two levels under the indicator, which ShowProgressLimbo uses as the camera
    /// target.
    /// </summary>
    public Vector3 GetDetalleFinalPos(int id) {
        Transform indicadores = detalles_puerta_final.transform.FindChild("Indicadores");
        return indicadores.GetChild(id).GetChild(0).GetChild(0).position;
    }

    private void MostrarLineaCompleta() {
        contenedor_indicadores.gameObject.SetActive(true);
        // Sets every vertex at once from the point children, then shows both ends and the settled
        // rhombus scale of .5.
        contenedor_indicadores.numPositions = contenedor_indicadores.transform.GetChild(0).childCount;
        for(int i = 0; i < contenedor_indicadores.numPositions; i++) {
            contenedor_indicadores.SetPosition(i, contenedor_indicadores.transform.GetChild(0).GetChild(i).position);
        }
        contenedor_indicadores.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
        contenedor_indicadores.transform.GetChild(0).GetChild(contenedor_indicadores.transform.GetChild(0).childCount - 1).GetComponent<SpriteRenderer>().color = Color.white;
        contenedor_indicadores.transform.GetChild(0).GetChild(contenedor_indicadores.transform.GetChild(0).childCount - 1).GetChild(0).localScale = new Vector3(.5f, .5f, 1);
        contenedor_indicadores.material.color = Color.white;
    }

    /// <summary>
    /// Shakes the camera for .5 s and restarts each particle system .1 in front of the back's z.
    /// Clear removes particles left from an earlier burst.
    /// </summary>
    private void Choque() {
        CameraController.instance.Shake(.5f);

        foreach(ParticleSystem ps in particulas_cerrar) {
            ps.transform.position = new Vector3(ps.transform.position.x, ps.transform.position.y, back_puerta.transform.position.z - .1f);
            ps.Clear();
            ps.Play();
        }
    }

    private void CambiarDeEscena() {
        // Stays 0 when ValoresGlobales is missing or no branch assigns it. An unmatched limbo id
        // also leaves 0.
        int escena_objetivo = 0;
        if(ValoresGlobales.instance) {
            if(ValoresGlobales.instance.current_scene_type == Initializer.type.overworld) {
                if(id_puerta == -1) {
                    if(ValoresGlobales.instance.is_demo) {
                        escena_objetivo = 8;
                    } else {
                        escena_objetivo = 1;
                    }
                } else {
                    // Numbered overworld door: movement type, door id and overworld state are
                    // saved before leaving. The target is buildIndex + 1 + id, so buildIndex 3
                    // with id 2 gives 6.
                    ValoresGlobales.instance.UpdateTipoMovimiento();
                    ValoresGlobales.instance.id_puerta = id_puerta;
                    ValoresGlobales.instance.SaveOverworldCurrentState();
                    escena_objetivo = SceneManager.GetActiveScene().buildIndex + 1 + id_puerta;
                }
            } else if(ValoresGlobales.instance.current_scene_type == Initializer.type.level) {
                // save checa si el objeto ya habia sido actualizado asi solo registra una vez
                Coleccionable _coleccionable = FindObjectOfType<Coleccionable>();
                if(_coleccionable && _coleccionable.already_taken) {
                    // The count is stored in PlayerPrefs and capped at 6, so a stored 6 stays 6
                    // and 5 becomes 6.
                    int _col_count = PlayerPrefs.GetInt("col_count");
                    _col_count += 1;
                    if(_col_count > 6) {
                        _col_count = 6;
                    }
                    PlayerPrefs.SetInt("col_count", _col_count);
                    PlayerPrefs.Save();
                }
                // After the door state changes, the level returns to last_saved_level.
                ValoresGlobales.instance.ChangeStateDoor();
                escena_objetivo = ValoresGlobales.instance.last_saved_level;
            } else if(ValoresGlobales.instance.current_scene_type == Initializer.type.limbo) {
                // Limbo: each door id maps to a fixed build index.
                switch(id_puerta) {
                case -1:
                    escena_objetivo = 30;
                    break;
                case 0:
                    escena_objetivo = 2;
                    break;
                case 1:
                    escena_objetivo = 9;
                    break;
                case 2:
                    escena_objetivo = 16;
                    break;
                case 3:
                    escena_objetivo = 23;
                    break;
                default:
                    break;

                }
            }
        }
        // Loads by build index. A door with puerta_objetivo set never reaches this.
        SceneManager.LoadScene(escena_objetivo);
    }
}
