/*
 * Reports readiness as true only when every child's MasterTarget has its door open. It stops at
 * the first closed one and returns true when there are no children.
 */
using UnityEngine;

public class MasterTargetCompuesto : MonoBehaviour {
    public MoveOnCompletedZone[] move_objects;
    public PuertaGlobal[] abrir_estas_puertas;

    public bool Ready() {
        bool ready = true;
        for (int i = 0; i < transform.childCount; i++) {
            if (!transform.GetChild(i).GetComponent<MasterTarget>().puerta_abierta) {
                ready = false;
                break;
            }
        }
        return ready;
    }

}
