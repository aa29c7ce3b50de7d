/*
 * Draws a LineRenderer through the world positions of this object's children, in child order,
 * closing the shape back to the first child unless no_unir_final is set. It also runs in edit
 * mode, so the outline follows the children in the scene view, but color and fade are only applied
 * while playing. The number of points is fixed in OnEnable from the child count, so adding or
 * removing children takes effect only after the component is enabled again.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class Rectangulo : MonoBehaviour
{
    public Color _color;
    /// <summary>
    /// Replaces the alpha of _color every frame in play mode.
    /// </summary>
    public float fade_value = 1f;
    public Material material;

    public bool no_unir_final;

    private LineRenderer _line;

    void OnEnable()
    {
        // Creates and configures the renderer only when none exists; an existing one keeps its own
        // width and material.
        if(!gameObject.GetComponent<LineRenderer>())
        {
            _line = gameObject.AddComponent<LineRenderer>();
            _line.startWidth = .1f;
            _line.endWidth = .1f;

            if (no_unir_final)
            {
                _line.numPositions = transform.childCount;
            }
            else
            {
                // The extra point repeats the first child; e.g. four children give five points and
                // draw a closed rectangle.
                _line.numPositions = transform.childCount + 1;
            }

            _line.material = material;
        }
        else
        {
            _line = gameObject.GetComponent<LineRenderer>();

            if (no_unir_final)
            {
                _line.numPositions = transform.childCount;
            }
            else
            {
                _line.numPositions = transform.childCount + 1;
            }
        }
    }

    public void SetColor(Color new_color)
    {
        _color = new_color;
    }

    public void ChangeColor(Color new_color,float duracion=1f)
    {
        // Killing the tweens targeted at this component keeps an earlier color change from
        // overwriting the new one.
        DOTween.Kill(this);
        DOTween.To(()=>_color,x=>_color = x, new_color, duracion).SetTarget(this);
    }

    void Update()
    {
        if(Application.isPlaying)
        {
            _color.a = fade_value;
            // Writes material.color every frame, so a tweened _color shows as it progresses.
            _line.material.color = _color;
        }

        if (_line)
        {
            if (no_unir_final)
            {
                for (int i = 0; i < _line.numPositions; i++)
                {
                    _line.SetPosition(i, transform.GetChild(i).position);
                }
            }
            else
            {
                for (int i = 0; i < _line.numPositions - 1; i++)
                {
                    _line.SetPosition(i, transform.GetChild(i).position);
                }

                _line.SetPosition(_line.numPositions - 1, transform.GetChild(0).position);
            }
        }
    }
}
