/*
 * Tweens this solid back to half scale over half a second.
 */
using UnityEngine;
using DG.Tweening;

public class PuntoDeControl : SolidoGeneral
{
    void ScaleBack()
    {
        transform.DOScale(new Vector3(.5f, .5f, .5f), .5f);
    }
}
