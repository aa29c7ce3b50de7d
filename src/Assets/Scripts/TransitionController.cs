/*
 * Singleton that drives a dissolve-shader plane through its _Threshold value. A dissolve_value of
 * exactly 1 hides the plane, and any lower value shows it. ChangeValueDiscrete applies a value at
 * once. ChangeValueContinuous jumps to the opposite end and tweens toward the target, then
 * ToggleChanging snaps it to an end 0.1 s after the tween.
 */
using DG.Tweening;
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    public static TransitionController instance;

    public MeshRenderer transition_plane;
    public float dissolve_value = 1f;

    public Vector3 offset_value;
    public bool changing;

    private Tween tween_a, tween_b;

    private void Awake()
    {
        if (instance)
        {
            if (instance != this)
            {
                // This removes only this component, not its GameObject.
                Destroy(this);
            }
        }
        else
        {
            instance = this;
        }
    }

    private void Start()
    {
        if (SelectorColoresBase.instance)
        {
            if (ValoresGlobales.instance.current_scene_type == Initializer.type.menu)
            {
                SelectorColoresBase.instance.scale_reference = 1f;
            }
            else
            {
                SelectorColoresBase.instance.scale_reference = 0f;
            }
        }
    }

    public void ChangeValueDiscrete(float new_value)
    {
        // Values are clamped to 0.01, so the threshold never reaches 0.
        if(new_value < 0.01f)
        {
            new_value = 0.01f;
        }
        dissolve_value = new_value;
        transition_plane.material.SetFloat("_Threshold", dissolve_value);
    }

    void ToggleChanging()
    {
        changing = false;
        // Snaps to the nearer end, for example 0.97 to 1 and 0.3 to 0.01. Landing on exactly 1
        // lets Update hide the plane.
        if (dissolve_value > 0.5f)
        {
            dissolve_value = 1f;
        }
        else
        {
            dissolve_value = 0.01f;
        }
        transition_plane.material.SetFloat("_Threshold", dissolve_value);
        transition_plane.material.SetVector("_OffsetPos", offset_value);
    }

    public void ChangeValueContinuous(float new_value, float duracion, Ease easing = Ease.Linear)
    {
        if (new_value < 0.01f)
        {
            new_value = 0.01f;
        }
        // The tween starts from the opposite end. For example, ChangeValueContinuous(0.01f, 1f)
        // starts at 1 and dissolves in.
        if(new_value == 1f)
        {
            dissolve_value = 0.01f;
        }
        else
        {
            dissolve_value = 1f;
        }

        transition_plane.material.SetFloat("_Threshold", dissolve_value);
        
        changing = true;
        tween_a.Kill(true);
        tween_a = DOTween.To(() => dissolve_value, x => dissolve_value = x, new_value, duracion).SetEase(easing);
        // Cancels an earlier pending snap so it can't cut this tween short.
        CancelInvoke("ToggleChanging");
        
        Invoke("ToggleChanging", duracion + 0.1f);
    }

    public void Update()
    {
        if (transition_plane.enabled)
        {
            transition_plane.material.SetFloat("_Threshold", dissolve_value);

            // This is an exact comparison. Only a value of exactly 1, as set by ToggleChanging or
            // a finished tween to 1, hides the plane.
            if (dissolve_value == 1f)
            {
                transition_plane.enabled = false;
            }
        }
        else
        {
            if (dissolve_value < 1f)
            {
                transition_plane.enabled = true;
            }
        }
        
    }
}
