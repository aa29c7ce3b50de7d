/*
 * Stores an object's world position and local Euler rotation at Start, then tweens it back to them
 * over 0.5 s on reset and calls ResetValues on any attached MoveOnCompletedZone.
 * GetPosicionInicial can add Controlador.instance.global_offset. Overrides of Start must call this
 * base Start, or both saved values remain zero.
 */
using UnityEngine;
using DG.Tweening;

public class EtherealObject : MonoBehaviour
{
    [HideInInspector]
    public bool taken;

    protected Vector3 posicion_inicial, rotacion_inicial;
    
	protected virtual void Start ()
    {
        posicion_inicial = transform.position;
        rotacion_inicial = transform.localRotation.eulerAngles;
    }

    public Vector3 GetPosicionInicial(bool with_offset = false)
    {
        if (with_offset)
        {
            return posicion_inicial + Controlador.instance.global_offset;
        }
        return posicion_inicial; 
    }

    public virtual void ReestablecerPosicion()
    {
        Vector3 posicion = posicion_inicial;
        if(transform.localRotation.eulerAngles != rotacion_inicial)
        {
            transform.DORotate(rotacion_inicial, 0.5f);
        }
        if(transform.position != posicion)
        {
            transform.DOMove(posicion, 0.5f);
        }
        if(GetComponent<MoveOnCompletedZone>())
        {
            GetComponent<MoveOnCompletedZone>().ResetValues();
        }
    }

    public virtual void UpdateTraslation(Vector3 traslation, float duracion)
    {
        // The target is taken from the current position when called.
        transform.DOMove(transform.position + traslation, duracion).SetEase(Ease.OutCirc);
    }
}
