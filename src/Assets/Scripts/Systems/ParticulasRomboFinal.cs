/*
 * Exposes an OcultarRombo method whose body is empty, so calling it does nothing.
 */
using DG.Tweening;
using UnityEngine;

public class ParticulasRomboFinal : MonoBehaviour
{
    public void OcultarRombo()
    {
    }
}
