/*
 * Links two Target nodes into one puzzle that opens doors and moves objects when both are
 * activated. Update runs a two-stage state machine. The first activation of either target plays a
 * sound and unfocuses other focused, unopened MasterTargets. It also activates the partner and
 * sets en_foco. With both targets active, it deactivates them, sets puerta_abierta and starts the
 * AbrirPuerta coroutine. When parented to a MasterTargetCompuesto, that coroutine starts only once
 * the parent is Ready, and it uses the parent's move and door lists. AbrirPuerta locks the player
 * and tours the camera over the moved objects and doors. At the end it restores control and camera
 * following. RestartAll returns the puzzle to its unfocused, closed state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MasterTarget : EtherealObject {
    private AudioSource _source;
    
    public bool onComplete_action;
    public MoveOnCompletedZone[] move_objects;
    public PuertaGlobal[] abrir_estas_puertas;

    public bool en_foco;
    public Target target1;
    public Target target2;
    /// <summary>
    /// Once true, Update does nothing more and the RandomMovements loop ends after its current
    /// cycle; RestartAll clears it.
    /// </summary>
    [HideInInspector] public bool puerta_abierta;

    /// <summary>
    /// Set to the instance whose door sequence is running.
    /// </summary>
    public static MasterTarget current_master_target;

    protected override void Start() {
        base.Start();
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
    }

    /// <summary>
    /// After a 3s delay, every 2–8s nudges both target renderers +0.15 then −0.15 along one axis,
    /// each step 0.25s, and returns them to their recorded start. The axis is Y while the character
    /// moves horizontally and X otherwise.
    /// </summary>
    private IEnumerator RandomMovements() {
        yield return new WaitForSeconds(3);

        Transform nodo_1 = target1._renderer.transform;
        Transform nodo_2 = target2._renderer.transform;
        float x_inicial1 = nodo_1.position.x;
        float x_inicial2 = nodo_2.position.x;
        float y_inicial1 = nodo_1.position.y;
        float y_inicial2 = nodo_2.position.y;

        float distancia = 0.15f;
        float duracion = 0.25f;

        while (!puerta_abierta) {
            yield return new WaitForSeconds(Random.Range(2f, 8f));
            if (Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal) {
                nodo_1.DOMoveY(y_inicial1 + distancia, duracion);
                nodo_2.DOMoveY(y_inicial2 + distancia, duracion);
                yield return new WaitForSeconds(duracion);
                nodo_1.DOMoveY(y_inicial1 - distancia, duracion);
                nodo_2.DOMoveY(y_inicial2 - distancia, duracion);
                yield return new WaitForSeconds(duracion);
                nodo_1.DOMoveY(y_inicial1, duracion);
                nodo_2.DOMoveY(y_inicial2, duracion);
            } else {
                nodo_1.DOMoveX(x_inicial1 + distancia, duracion);
                nodo_2.DOMoveX(x_inicial2 + distancia, duracion);
                yield return new WaitForSeconds(duracion);
                nodo_1.DOMoveX(x_inicial1 - distancia, duracion);
                nodo_2.DOMoveX(x_inicial2 - distancia, duracion);
                yield return new WaitForSeconds(duracion);
                nodo_1.DOMoveX(x_inicial1, duracion);
                nodo_2.DOMoveX(x_inicial2, duracion);
            }
        }
    }

    private void Update() {
        if (!puerta_abierta) {
            if (!en_foco) {
                if (target1.activado || target2.activado) {
                    _source.PlayOneShot(AudioController.instance.EjecutarSonidoNodo(1));
                    // Keeps one pair focused at a time: any other focused pair that is not yet
                    // open loses focus and its targets are deactivated.
                    foreach (MasterTarget mt in FindObjectsOfType<MasterTarget>()) {
                        if (mt.en_foco && !mt.puerta_abierta) {
                            mt.Desenforcar();
                        }
                    }
                    // Activating either target lights its partner too, unless both are already
                    // active.
                    if (target1.activado && !target2.activado) {
                        target2.Activar();
                    } else if (target2.activado && !target1.activado) {
                        target1.Activar();
                    }
                    en_foco = true;
                }
            } else {
                if (target1.activado && target2.activado) {
                    // Passing true here, unlike Desenforcar's false, marks deactivation on
                    // completion.
                    target1.Desactivar(true);
                    target2.Desactivar(true);
                    puerta_abierta = true;
                    _source.PlayOneShot(AudioController.instance.EjecutarSonidoNodo(2));
                    // If the composite parent is not Ready, puerta_abierta is still set but no
                    // sequence starts for this pair.
                    if (transform.parent && transform.parent.GetComponent<MasterTargetCompuesto>()) {
                        if (transform.parent.GetComponent<MasterTargetCompuesto>().Ready()) {
                            MasterTargetCompuesto padre = transform.parent.GetComponent<MasterTargetCompuesto>();
                            move_objects = padre.move_objects;
                            abrir_estas_puertas = padre.abrir_estas_puertas;
                            StartCoroutine("AbrirPuerta");
                        }
                    } else {
                        StartCoroutine("AbrirPuerta");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Averages the points, e.g. (0,0,0) and (2,4,0) give (1,2,0); an empty array divides zero by
    /// zero and yields NaN components, which is why the caller checks Length first.
    /// </summary>
    public Vector3 GetMiddlePoint(Vector3[] points) {
        Vector3 result = new Vector3();
        for (int i=0; i<points.Length; i++) {
            result += points[i];
        }
        result /= points.Length;
        return result;
    }

    private IEnumerator AbrirPuerta() {
        if (onComplete_action) {
            // The grayscale fade to 1 over 3s and the recolouring of every SolidoGeneral happen
            // only when there are doors to open.
            if(abrir_estas_puertas.Length > 0) {
                DG.Tweening.DOTween.To(() => SelectorColoresBase.instance.grayscale_value, x => SelectorColoresBase.instance.grayscale_value = x, 1f, 3f);                
                foreach (SolidoGeneral item in FindObjectsOfType<SolidoGeneral>()) {
                    item.SeleccionarColor();
                }
            }
            yield return new WaitForSeconds(1f);
            // Player input stays blocked until PuedeAccionar near the end, so every yield below
            // adds to the lockout.
            Personaje.instance.NoPuedeAccionar();

            current_master_target = this;

            if (move_objects.Length > 0) {
                Vector3[] todas_las_posiciones = new Vector3[move_objects.Length];
                for (int i = 0; i < move_objects.Length; i++) {
                    todas_las_posiciones[i] = move_objects[i].transform.position;
                }
                // The camera centres on the average position of all moved objects for 1.5s before
                // they start moving in turn, 0.25s apart.
                Vector3 new_position = GetMiddlePoint(todas_las_posiciones);
                float time = 1.5f;
                CameraController.instance.ChangePosition(new_position, time, false);
                yield return new WaitForSeconds(time);
                foreach (MoveOnCompletedZone item in move_objects) {
                    float tiempo_espera = 0.25f;
                    item.Move(tiempo_espera);
                    yield return new WaitForSeconds(tiempo_espera);
                }
            }
            foreach (PuertaGlobal puerta in abrir_estas_puertas) {
                // Travel time grows with distance: 8 units take 1s.
                float duracion = Vector3.Distance(CameraController.instance.transform.position, puerta.transform.position) * 0.125f;
                CameraController.instance.ChangePosition(puerta.transform.position, duracion, false);
                yield return new WaitForSeconds(duracion);

                float tiempo_espera = 1f;
                puerta.Abrir();
                yield return new WaitForSeconds(tiempo_espera);

            }
            yield return new WaitForSeconds(0.5f);
            AudioController.instance.PlayRandomCompletedZoneClip();
            yield return new WaitForSeconds(0.5f);
            Personaje.instance.PuedeAccionar();
            CameraController.instance.ResumeFollow();
        } else {
            // Without onComplete_action the sequence only waits, so the player keeps control and
            // the camera is left alone.
            yield return new WaitForSeconds(1f);
        }
    }

    private void ReturnCameraTarget() {
        CameraController.instance.ResumeFollow();
    }

    public void RestartAll() {
        puerta_abierta = false;
        // Desenforcar deactivates both targets, so the pair must be activated again from scratch.
        Desenforcar();
        CameraController.instance.ResumeFollow();
    }

    public void Desenforcar() {
        en_foco = false;
        target1.Desactivar(false);
        target2.Desactivar(false);
    }

}
