/*
 * Moves a solid back and forth by a fixed translation each time it is triggered, alternating
 * between adding and subtracting it through the positive flag. The translation can be turned 90
 * degrees for a rotated object. A MovableOutline component is added if missing and is used for
 * highlighting and for the movement line.
 */
using DG.Tweening;
using UnityEngine;
public class MoveWithTrigger : MonoBehaviour
{
    public Vector3 traslation;
    private Vector3 original_translation;

    private SolidoGeneral _solido;

    public bool positive;

    private bool rotado;

    public Vector3 next_objective_position;

    private void Awake()
    {
        original_translation = traslation;
        // Every object starts on a forward move, whatever the inspector value says.
        positive = true; 
        _solido = GetComponent<SolidoGeneral>();

        if(!GetComponent<MovableOutline>())
        {
            gameObject.AddComponent<MovableOutline>();

        }
    }
    public void Highlight(bool highlight_on)
    {
        GetComponent<MovableOutline>().Highlight(highlight_on ? Color.magenta : Color.black);
    }
    /// <summary>
    /// Toggles between the stored translation and that translation turned 90 degrees around z, so
    /// (2, 0, 0) becomes (0, 2, 0). A second call restores the original value.
    /// </summary>
    public void CorregirCuandoRota()
    {
        if(rotado)
        {
            rotado = false;
            traslation = original_translation;
        }
        else
        {
            rotado = true;
            float new_x = traslation.x;
            float new_y = traslation.y;
            traslation = new Vector3(-new_y, new_x, traslation.z);
        }
        GetComponent<MovableOutline>().UpdateMovementLine();
    }
    public void UpdateTraslation()
    {
        Vector3 trasl = traslation;
        bool pos = positive;

        // Completes any running tween first, so the new target is worked out from the finished
        // position and not from a point partway through the tween.
        _solido.transform.DOKill(true);
        if (pos)
        {
            next_objective_position = _solido.transform.position + trasl;
        }
        else
        {
            next_objective_position = _solido.transform.position - trasl;
        }

        _solido.transform.DOMove(next_objective_position, 0.25f).SetEase(Ease.OutBounce);
       
        positive = !positive;
    }

    /// <summary>
    /// Uses the same alternation as UpdateTraslation but moves the solid instantly, without a
    /// tween.
    /// </summary>
    public void UpdateTraslationDiscrete()
    {
        Vector3 trasl = traslation;
        bool pos = positive;

        if(pos)
        {
            _solido.transform.position += trasl;
        }
        else
        {
            _solido.transform.position -= trasl;
        }

        positive = !positive;
    }
}
