/*
 * Moves the object through posiciones in a loop, one second per leg, starting each tween when the
 * previous one completes.
 */
using DG.Tweening;
using UnityEngine;

public class MovimientoPlataforma : MonoBehaviour
{
    public Vector3[] posiciones;

    int indice;

    void Start()
    {
        indice = 0;
        Moverse();
    }
    void Moverse()
    {
        transform.DOMove(posiciones[indice], 1.0f).OnComplete(Moverse);
        indice++;
        indice = indice == posiciones.Length ? 0 : indice;
    }
}
