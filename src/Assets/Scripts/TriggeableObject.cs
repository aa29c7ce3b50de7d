/*
 * Adds an abstract Activate hook that each concrete mechanic must implement.
 */
using UnityEngine;

public abstract class TriggeableObject : MecanicaGeneral
{
    public abstract void Activate();
}
