/*
 * Runs the final-level cinematic once the player enters this trigger. On entry the camera zooms
 * out. After that, each separate upward push sends one step: four rhombus children fly to the
 * player, and then the player is tweened from one rhombus child to the next. rombo_actual counts
 * the steps down from 4. can_send_rhombus_again blocks input until ShakeOnComplete runs at the end
 * of each tween. When no rhombus is left, ExecuteEnding plays the credits, stores an end counter
 * and loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class EndLevelController : MonoBehaviour {
    /// <summary>
    /// Starts at 4 so the first decrement gives 3. Values 3 to 0 pick a rhombus child to send, and
    /// -1 and below pick the child the player jumps to.
    /// </summary>
    int rombo_actual = 4;
    AudioSource _source;
    AudioClip[] jumps, paths;
    AudioClip pre_jump, zoomout, creditos_clip;
    CanvasGroup creditos;

    public GameObject onda;
    BloomOptimized _bloom;
    public Transform circle;
    float step_escala_circle;

    public Transform rombos_final;
    Transform proximo_rombo;

    /// <summary>
    /// has_to_release makes input edge-triggered: a held stick only counts again after it drops to
    /// 0.5 or below.
    /// </summary>
    bool has_to_release, ending_stage, on_trigger, changed_camera_state, can_send_rhombus_again;

    ControlLuz controlLuz;

    float volume_layers, volumen_inicial_layers = 0.75f;

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "Player") {
            // The circle loses a quarter of its entry scale per send. For example, a scale of 8
            // gives a step of 2.
            step_escala_circle = circle.localScale.x / 4;
            on_trigger = true;
            can_send_rhombus_again = true;
            // Set true on entry so a stick already held up does not send a rhombus right away.
            has_to_release = true;
        }
    }

    void Start() {
        controlLuz = FindObjectOfType<ControlLuz>();
        volume_layers = volumen_inicial_layers;

        // The trigger's own sprite is hidden. Only its collider is used.
        GetComponent<SpriteRenderer>().enabled = false;

        _bloom = Controlador.instance.main_camera.GetComponent<BloomOptimized>();

        zoomout = Resources.Load("Audio/Cinematicas/NivelFinal/Path/zoomout", typeof(AudioClip)) as AudioClip;
        pre_jump = Resources.Load("Audio/Cinematicas/NivelFinal/SaltoFinal/pre_jump", typeof(AudioClip)) as AudioClip;

        jumps = new AudioClip[4];

        for (int a = 0; a < jumps.Length; a++) {
            jumps[a] = Resources.Load("Audio/Cinematicas/NivelFinal/SaltoFinal/" + a, typeof(AudioClip)) as AudioClip;
        }

        paths = new AudioClip[4];

        for (int a = 0; a < paths.Length; a++) {
            paths[a] = Resources.Load("Audio/Cinematicas/NivelFinal/Path/" + a, typeof(AudioClip)) as AudioClip;
        }

        creditos_clip = Resources.Load("Audio/Cinematicas/NivelFinal/Creditos/credits", typeof(AudioClip)) as AudioClip;

        // The AudioSource is created at runtime and routed to the master mixer group, and every
        // clip in this class plays through it.
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
    }

    void Update() {

        if (!ending_stage && on_trigger) {
            // changed_camera_state is never reset, so the zoom-out, camera move and darkness
            // switch happen once.
            if (!changed_camera_state) {
                changed_camera_state = true;
                _source.PlayOneShot(zoomout);

                CameraController.instance.PauseFollow();
                CameraController.instance.ChangePosition(new Vector3(-60, 121.5f, 0), 3f, false);

                // Zooms to size 24 over 5 s, then rotates the camera back to zero over 2 s.
                Controlador.instance.main_camera.DOOrthoSize(24, 5f).OnComplete(AcomodarRotacionCamara);
                FindObjectOfType<DarknessController>().DesactivarDarkness();
            }

            if (can_send_rhombus_again) {
                bool input_move = (Input.GetAxis("Vertical") > 0.5f);
                if (input_move) {
                    if (!has_to_release) {
                        has_to_release = true;
                        MoveRhombus();
                    }
                }
                else {
                    has_to_release = false;
                }
            }
        }

        // The mixer parameter is set every frame to 20 times the natural log of volume_layers.
        // With 0.75 this is about -5.75.
        AudioController.instance.mixer_layers.audioMixer.SetFloat("param_volume_layers", Mathf.Log(volume_layers) * 20);

     }


    void AcomodarRotacionCamara() {
        Controlador.instance.main_camera.transform.DORotate(Vector3.zero, 2f);
    }
    void MoveRhombus() {
        rombo_actual += -1;
        // Copied after the decrement, so paths[actual] and GetChild(actual) cover 3 down to 0,
        // matching the four loaded clips.
        int actual = rombo_actual;

        can_send_rhombus_again = false;

        if (rombo_actual <= -1) {
            // Maps -1, -2, -3 to child 0, 1, 2.
            int child_index = Mathf.Abs(rombo_actual) - 1;

            // Once the index reaches childCount, there is no target left and the ending starts.
            if (child_index < rombos_final.childCount) {
                proximo_rombo = rombos_final.GetChild(child_index);
            }
            else {
                proximo_rombo = null;
            }

            // The rhombus the player just left shrinks to zero with an InExpo ease.
            int last_child_indicator = (child_index - 1);
            if (last_child_indicator >= 0) {
                rombos_final.GetChild(last_child_indicator).GetChild(0).DOScale(0.5f, 1.5f);
                rombos_final.GetChild(last_child_indicator).DOScale(Vector3.zero, 1.5f).SetEase(Ease.InExpo);
            }

            controlLuz.HideLayers();

            if (proximo_rombo) {
                Vector3 mAux = proximo_rombo.position;

                // The player's own z is kept, so only x and y change.
                mAux.z = Personaje.instance.transform.position.z;

                // The first jump locks player movement and grows the player's fifth child to 0.25.
                if (rombo_actual == -1) {
                    Personaje.instance.transform.GetChild(4).DOScale(0.25f,2f).SetEase(Ease.InCubic);
                    Personaje.instance.NoPuedeMoverse();
                }

                Personaje.instance.transform.DOMove(mAux, 2f).SetEase(Ease.InQuart).OnComplete(ShakeOnComplete);

                // Each jump adds 0.5 to bloom intensity and narrows the view by 1.5.
                DOTween.To(() => _bloom.intensity, x => _bloom.intensity = x, _bloom.intensity + 0.5f, 2f);
                Controlador.instance.main_camera.DOOrthoSize(Controlador.instance.main_camera.orthographicSize - 1.5f, 2f);
            }
            else {
                // ShakeOnComplete is not reached here, so can_send_rhombus_again stays false.
                // ending_stage also stops Update reading input.
                ending_stage = true;
                StartCoroutine("ExecuteEnding");
            }
        }
        else {
            _source.PlayOneShot(paths[actual]);
            rombos_final.GetChild(actual).GetComponent<FollowTargetContinuous>().enabled = false;
            if (rombo_actual == 3) {
                Vector3 mAux = new Vector3(-60, Personaje.instance.transform.position.y + 15, Personaje.instance.transform.position.z + 1);
                rombos_final.GetChild(actual).DOMove(mAux, 1f).SetEase(Ease.InQuart).OnComplete(ShakeOnComplete);
            }
            else {
                // Rhombus actual goes 3 + 4*actual units above the player, with up to 2 units of
                // random sideways jitter. For example, actual 2 lands 11 units up.
                rombos_final.GetChild(actual).DOMove(Personaje.instance.transform.position + (Vector3.right * UnityEngine.Random.Range(-2f, 2f)) + (Vector3.up * 3) + (actual * (Vector3.up * 4)), 1f).SetEase(Ease.InQuart).OnComplete(ShakeOnComplete);
            }

            circle.DOKill();
            circle.DOScale(circle.localScale.x - step_escala_circle, 1f).SetEase(Ease.InQuart);

            // The fourth send resumes camera follow. It moves the circle's "destello" child onto
            // the player at zero scale and forces the circle to scale 0.
            if (rombo_actual == 0) {
                CameraController.instance.ResumeFollow();
                Transform destello = circle.FindChild("destello").transform;

                destello.name = "4-Destello";

                destello.parent = Personaje.instance.transform;
                destello.localScale = Vector3.zero;
                destello.transform.localPosition = new Vector3(0, 0, 0.25f);


                circle.DOKill();
                circle.DOScale(0, 1f).SetEase(Ease.InQuart);
            }
        }

    }

    void ShakeOnComplete() {
        // rombo_actual cannot change until this runs, because sending stays blocked until the
        // tween completes.
        if (rombo_actual <= -1) {
            int child_index = Mathf.Abs(rombo_actual) - 1;
            Transform signal_rhombus = rombos_final.GetChild(child_index);

            _source.PlayOneShot(jumps[child_index]);

            GameObject _onda = Instantiate(onda, signal_rhombus.position, Quaternion.Euler(0, 0, 45));
            // The wave grows with each jump. Child 2 gives 19 times the rhombus scale over 3 s.
            _onda.GetComponent<OndaController>().EjecutarOnda(signal_rhombus.position, signal_rhombus.localScale, signal_rhombus.localScale * (15 + (2 * child_index)), 2 + (0.5f * child_index), Color.white);

            CameraController.instance.Shake(1f);
            can_send_rhombus_again = true;
        }
        else {
            Transform signal_rhombus = rombos_final.GetChild(rombo_actual);

            GameObject _onda = Instantiate(onda, signal_rhombus.position, Quaternion.Euler(0, 0, 45));
            _onda.GetComponent<OndaController>().EjecutarOnda(signal_rhombus.position, signal_rhombus.localScale, signal_rhombus.localScale * 2f, 2, Color.white);

            if (rombo_actual == 0) {
                // The pre-jump cue plays after the last rhombus arrives, just before the jumps
                // begin.
                _source.PlayOneShot(pre_jump);
            }

            CameraController.instance.Shake(1f);
            can_send_rhombus_again = true;
        }
    }

    /// <summary>
    /// Timed sequence with waits of 2.5, 20, 30, 120 and 55 seconds, about 227.5 s from the last
    /// jump to the scene change.
    /// </summary>
    IEnumerator ExecuteEnding() {
        Transform destello = Personaje.instance.transform.GetChild(4).transform;

        Personaje.instance.super_jump_available = true;
        Personaje.instance.StartMovimientoFinal(1);

        yield return new WaitForSeconds(2.5f);
        destello.DOScale(Vector3.zero, 1f);
        Controlador.instance.main_camera.DOOrthoSize(50, 12);
        DOTween.To(() => CameraController.instance.offset, x => CameraController.instance.offset = x, new Vector3(0, 20, 0), 12);


        yield return new WaitForSeconds(20f);
        _source.PlayOneShot(creditos_clip);

        // The ambient volume fades to -80 over 5 s while the credits track plays.
        AudioController.instance.ModificarVolumenAmbiente(-80, 5f);

        yield return new WaitForSeconds(30f);

        creditos = GameObject.Find("Interface Creditos").GetComponent<CanvasGroup>();
        creditos.DOFade(1f, 0.5f);
        // The credits panel scrolls linearly to local Y 3100 over 100 s.
        creditos.transform.GetChild(0).GetChild(0).GetChild(0).DOLocalMoveY(3100, 100).SetEase(Ease.Linear);

        yield return new WaitForSeconds(120f);

        DOTween.To(() => CameraController.instance.offset, x => CameraController.instance.offset = x, new Vector3(0, 0, 0), 12);

        creditos.DOFade(0f, 10f);
        FondoOpaco.instance.SetColor(Color.white);
        // The screen and the camera background both fade to white over 50 s.
        FondoOpaco.instance.ChangeAlpha(1, 50f);
        Camera.main.DOColor(Color.white, 50);

        ValoresGlobales.instance.FinishGame();
        // A missing end_count reads as 0, so the first finished game stores 1.
        int total = PlayerPrefs.GetInt("end_count") + 1;
        PlayerPrefs.SetInt("end_count", total);
        PlayerPrefs.Save();


        yield return new WaitForSeconds(55f);
        CameraController.instance.fast_follow = false;
        CameraController.instance.offset = Vector3.zero;

        // Loads the scene that follows the current one in the build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

}
