/*
 * Provides the shared base for interactive mechanics. In the overworld it reads a numeric id from
 * the object's name. It sets up an audio source, records the starting scale of the inner and
 * outline sprites, and drives the show, hide, touch and activation visuals. ExecuteAction zooms
 * the camera in and tweens the sprites over duracion_inicio, then starts restoring the zoom and
 * hands control to the subclass's SpecificAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class MecanicaGeneral : EtherealObject {

    public abstract void SpecificAction();

    protected AudioSource _source;
    protected bool bloqueado;
    public bool showing;
    public bool on_trigger;
    protected bool executing;
    public Transform _inside;
    public Transform _outline;

    protected float final_scale_inside;
    protected float final_scale_outline;
    protected float initial_scale_inside;
    protected float initial_scale_outline;
    protected int mecanica_id;

    public struct duration_data { public float duracion_inicio; public float duracion_accion; public float duracion_final; }

    public enum Estados { desactivado, activado_intermedio, activado }
    public Estados estado;

    private AudioClip[] enter_clips;

    protected virtual void Awake() {
        // The id is parsed only when an Initializer exists and is in overworld mode; otherwise
        // mecanica_id keeps its default of 0 rather than -1.
        if (FindObjectOfType<Initializer>() && FindObjectOfType<Initializer>().current_type == Initializer.type.overworld) {
            int id;
            // Parses the text after the first underscore, so "Mecanica_12" gives 12. With no
            // underscore IndexOf returns -1 and the whole name is parsed; a non-numeric tail sets
            // the id to -1.
            if ( int.TryParse(gameObject.name.Substring(gameObject.name.IndexOf('_') + 1), out id) ) {
                mecanica_id = id;
            } else {
                mecanica_id = -1;
            }
        }
    }

    public int getMecanicaID() {
        return mecanica_id;
    }

    public virtual void SetOriginalState() { }

    public void DesactivarCollider() {
        GetComponent<BoxCollider2D>().enabled = false;
    }

    public void ActivarCollider() {
        GetComponent<BoxCollider2D>().enabled = true;
    }

    protected override void Start() {
        // Only the x scale is kept and later reused as a uniform scale on all axes; it must be
        // read here, before any tween changes these transforms.
        initial_scale_inside = _inside.localScale.x;
        initial_scale_outline = _outline.localScale.x;
        _source = gameObject.AddComponent<AudioSource>();
        _source.outputAudioMixerGroup = AudioController.instance.master_mixer;
        enter_clips = AudioController.instance.personaje_toca_mecanica;
        base.Start();
    }

    protected virtual bool FreeSpaceForAction() {
        // Any collider matching layer mask 256 that overlaps an unrotated 0.75 by 0.75 box at this
        // position blocks the action, and a blocking SolidoGeneral also shows a glow as feedback.
        Collider2D col = Physics2D.OverlapBox(transform.position, new Vector2(0.75f,0.75f), 0f, 256);
        if (col) {
            if (col.GetComponent<SolidoGeneral>()) {
                col.GetComponent<SolidoGeneral>().BlockedGlow();
            }
            return false;
        } else {
            return true;
        }
    }

    public virtual void Show() {
        showing = true;
        _inside.gameObject.SetActive(true);
        _outline.GetComponent<SpriteRenderer>().color = Color.black;
    }

    public virtual void Hide() {
        showing = false;
        _inside.gameObject.SetActive(false);
        _outline.GetComponent<SpriteRenderer>().color = Color.gray;
    }

    public virtual void InitObject() {
        // The integer Random.Range excludes its upper bound, so the chosen index runs from 0 to
        // Length - 1.
        _source.PlayOneShot(enter_clips[Random.Range(0, enter_clips.Length)]);
    }

    public virtual void SetInitialConfiguration() {
        on_trigger = false;
    }

    /// <summary>
    /// Zooms the camera in by 2 units while the outline grows to double its starting scale, both
    /// over duracion_inicio, then waits that long. It then begins zooming back over duracion_accion
    /// and calls SpecificAction without waiting for the zoom-out to finish.
    /// </summary>
    public IEnumerator ExecuteAction(duration_data data) {
        float current_ortho = Controlador.instance.ortho_size_global;
        // Killing the running camera tweens first keeps an older zoom from fighting this one.
        Controlador.instance.main_camera.DOKill();
        Controlador.instance.main_camera.DOOrthoSize(current_ortho - 2f, data.duracion_inicio);
        _inside.DOKill();
        _inside.DOScale(initial_scale_inside, data.duracion_inicio);
        _outline.DOScale(initial_scale_outline * 2, data.duracion_inicio);
        yield return new WaitForSeconds(data.duracion_inicio);
        Controlador.instance.main_camera.DOOrthoSize(current_ortho, data.duracion_accion);
        SpecificAction();
    }

    protected void TouchElement() {
        _inside.DOKill();
        // Snaps the inner sprite to four times its starting scale, then shrinks it to twice that
        // in 0.25 s; a starting scale of 0.5 jumps to 2 and settles at 1.
        _inside.localScale = new Vector3(1, 1, 1) * initial_scale_inside * 4;
        _inside.DOScale(initial_scale_inside*2, 0.25f);
    }

}
