/*
 * Declares the SampleMode enum, its three values numbered zero to two.
 */
using UnityEngine;

public enum SampleMode
{
    Reguar = 0,
    Randomize = 1,
    URotate = 2,
}
