/*
 * Pulses the object's scale with DOTween: each tween's OnComplete starts the next, alternating
 * between 1.2 times the scale read in Awake and that scale, until StopEffect kills the chain.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleInOut : MonoBehaviour
{
    private Vector3 escala_inicial;
    private float factor_escala = 1.2f;
    private float duracion;
    private bool creciendo;

    void Awake()
    {
        escala_inicial = transform.localScale;
    }

    public void StartEffect(float duracion_pulso)
    {
        transform.DOKill();
        duracion = duracion_pulso;
        // Pulso flips this first, so every pulse starts by growing.
        creciendo = false;
        Pulso();
    }

    void Pulso()
    {
        creciendo = !creciendo;
        transform.DOScale(creciendo ? escala_inicial * factor_escala : escala_inicial, duracion).SetEase(Ease.InOutQuad).OnComplete(Pulso);
    }

    public void StopEffect(bool volver_escala_inicial)
    {
        transform.DOKill();
        if (volver_escala_inicial)
        {
            transform.DOScale(escala_inicial, 0.5f);
        }
    }
}
