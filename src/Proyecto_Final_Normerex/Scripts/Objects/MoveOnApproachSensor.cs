/*
 * Places the object instantly at its start position or at that position plus desplazamiento, both
 * shifted by the global offset. SetUp must run first.
 */
using UnityEngine;

public class MoveOnApproachSensor : EtherealObject
{
    public bool reach_it;

    public Vector3 desplazamiento;
    public void SetUp(Vector3 new_desplazamiento, Vector3 new_posicion_inicial)
    {
        desplazamiento = new_desplazamiento;
        posicion_inicial = new_posicion_inicial;
    }

    public void MoveToObjective()
    {
        transform.position = Controlador.instance.global_offset + posicion_inicial + desplazamiento;
    }

    public void MoveToOrigin()
    {
        transform.position = Controlador.instance.global_offset + posicion_inicial;
    }
}
