/*
 * Declares an empty Unity component that adds no behaviour when attached.
 */
using UnityEngine;
using DG.Tweening;

public class IndicadorPuerta : MonoBehaviour {

}
