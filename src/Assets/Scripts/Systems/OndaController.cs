/*
 * Draws an expanding wave outline. The LineRenderer connects the children in order and closes back
 * to the first child. EjecutarOnda tweens the scale with an OutExpo ease and fades alpha from 1 to
 * 0 over tiempo, then destroys the object.
 */
using DG.Tweening;
using UnityEngine;

public class OndaController : MonoBehaviour
{
    LineRenderer _line;

    float fade_value = 1.0f;

    private void Awake()
    {
        _line = gameObject.GetComponent<LineRenderer>();
        // One extra point is reserved so the line can return to child 0 and close the shape.
        _line.numPositions = transform.childCount + 1;
    }

    public void EjecutarOnda(Vector3 posicion, Vector3 escala_inicial, Vector3 escala_final, float tiempo, Color color)
    {
        transform.position = posicion;

        transform.localScale = escala_inicial;


        Color final_color = color;
        final_color.a = 0;

        // The alpha set here is overwritten by fade_value in the next Update.
        _line.material.color = final_color;

        transform.DOScale(escala_final, tiempo).SetEase(Ease.OutExpo);
        // Tweens the fade_value field itself, which Update copies into the material's alpha each
        // frame.
        DOTween.To(() => fade_value, (x) => fade_value = x, 0.0f, tiempo).SetEase(Ease.OutCubic).OnComplete(Destruir);
    }
    private void Update()
    {
        if (_line)
        {
            Color current_color = _line.material.color;
            current_color.a = fade_value;
            _line.material.color = current_color;

            for(int i = 0; i<_line.numPositions-1; i++)
            {
                _line.SetPosition(i, transform.GetChild(i).position);
            }

            // The last point repeats child 0 to close the outline.
            _line.SetPosition(_line.numPositions-1, transform.GetChild(0).position);
        }
    }

    private void Destruir()
    {
        Destroy(gameObject);
    }
}
