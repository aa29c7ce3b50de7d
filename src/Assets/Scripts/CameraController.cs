/*
 * Keeps one persistent camera rig that eases toward a target each frame and can be moved, shaken
 * or zoomed with DOTween. Following runs only while wait is false: it starts true, timed moves set
 * it, and ResumeFollow clears it after killing any running move tween. Position is smoothed with a
 * fixed per-frame lerp factor, and rotation turns toward 0 or 90 degrees according to the player's
 * movement type. Instant moves also snap every FollowCamera in the scene to the same point.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Enumerations;

public class CameraController : MonoBehaviour {

    public static CameraController instance;
    private FollowCamera[] followers;
    private Transform target;
    /// <summary>
    /// Starts true, so nothing is followed until ResumeFollow runs.
    /// </summary>
    private bool wait = true;
    /// <summary>
    /// Positions set through this class are forced to this z.
    /// </summary>
    private float posicion_z = -15f;
    private Vector3 posicion;
    private float maxima_velocidad = 30;
    private Tween shake_tween;
    private Tween ortho_tween;
    public bool fast_follow;
    bool follow_point_sequence;
    Transform point_sequence_parent;
    int current_index;
    public Vector3 offset;
    public void PauseFollow()
    {
        wait = true;
    }
    public void ResumeFollow()
    {
        transform.DOKill();
        posicion = transform.position;
        wait = false;
    }
    public void Shake(float duracion = 1)
    {
        if(shake_tween != null)
        {
            // Killing the previous shake first keeps punches from stacking.
            shake_tween.Kill();
        }
        shake_tween = Controlador.instance.main_camera.transform.DOPunchRotation(Vector3.forward, duracion,10,1);
    }
    public void ChangeTarget(Transform new_target, bool discrete = false)
    {
        target = new_target;
        if (discrete)
        {
            ChangePosition(new_target.position, 0);
        }
    }
    
    public void SetPositionDiscrete(float pos_x, float pos_y)
    {
        transform.position = new Vector3(pos_x, pos_y, posicion_z);
    }
    public void ChangePositionX(float new_pos_x, float duration, bool resume_following = false)
    {
        Vector3 nuevaPosicion = new Vector3(new_pos_x, transform.position.y, posicion_z);
        ChangePosition(nuevaPosicion, duration, resume_following);
    }
    public void ChangePositionY(float new_pos_y, float duration, bool resume_following = false)
    {
        Vector3 nuevaPosicion = new Vector3(transform.position.x, new_pos_y, posicion_z);
        ChangePosition(nuevaPosicion, duration, resume_following);
    }
    public void ChangePosition(Vector3 new_position, float duration, bool resume_following = false)
    {
        new_position.z = posicion_z;
        // A zero or negative duration snaps at once without touching wait. Positive durations
        // pause following and resume it at the end only when resume_following is set.
        if(duration <= 0)
        {
            transform.position = new_position;
            followers = FindObjectsOfType<FollowCamera>();
            for (int i = 0; i < followers.Length; i++)
            {
                followers[i].transform.position = new_position;
            }
        }
        else
        {
            wait = true;
            if (resume_following)
            {
                transform.DOMove(new_position, duration).OnComplete(ResumeFollow).SetEase(Ease.InOutCubic);
            }
            else
            {
                transform.DOMove(new_position, duration).SetEase(Ease.InOutCubic);
            }
        }
    }

    public void ChangeOrthoSizeEase(float modificacion, float time, float posicion_inicial = 0)
    {
        // A posicion_inicial of 0 keeps the current size. The tween target is the global size plus
        // modificacion, not the current size plus it.
        Controlador.instance.main_camera.orthographicSize = posicion_inicial == 0 ? Controlador.instance.main_camera.orthographicSize : posicion_inicial;
        ortho_tween.Kill();
        ortho_tween = DOTween.To(
            () => { return Controlador.instance.main_camera.orthographicSize; }
                , x => Controlador.instance.main_camera.orthographicSize = x, Controlador.instance.ortho_size_global + modificacion, time);
    }

    // Use this for initialization
    void Awake () {
        // The first instance is kept across scene loads, and later duplicates destroy their own
        // GameObject.
        if (instance)
        {
            if (instance != this) { Destroy(gameObject); }
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, posicion_z);
        followers = FindObjectsOfType<FollowCamera>();
    }

    public void ContinueFollowingFromOtherPosition(Vector3 nueva_posicion)
    {
        nueva_posicion.z = transform.position.z;
        transform.position = nueva_posicion;
        // posicion is updated too, so the stored position matches the jump.
        posicion = nueva_posicion;
    }

	// Update is called once per frame
	void Update () {
        if (!wait && target)
        {
            if (Personaje.instance.puede_moverse)
            {
                // Rotation eases toward the axis angle only while the player can move.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, ValorRotacion()), Time.deltaTime);
            }
            Vector3 desiredPosition = target.position;
            desiredPosition.z = posicion_z;
            float factor = 0;
            // The lerp factor applies per frame: each frame covers 12.5% of the remaining gap with
            // fast_follow (plus offset), or 2.5% without. For example, a gap of 10 shrinks by 1.25
            // or by 0.25.
            if (fast_follow)
            {
                desiredPosition += offset;
                factor = .125f;
            }
            else
            {
                factor = .025f;
            }
            posicion = Vector3.Lerp(transform.position, desiredPosition, factor);
            transform.position = posicion;
        }
	}
    float ValorRotacion()
    {
        if(Personaje.instance.tipo_actual == Personaje.tipo_movimiento.horizontal)
        {
            return 0;
        }
        else
        {
            return 90;
        }
    }
}
