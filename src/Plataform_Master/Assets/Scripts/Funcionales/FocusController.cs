/*
 * While habilitado is set and the player is within radio units, the camera controller targets this
 * object; leaving range or calling StopFocusing returns it to the player, and the target changes
 * only on those transitions.
 */
using UnityEngine;

public class FocusController : MonoBehaviour {
    public bool habilitado;
    public float radio = 5;

    private bool enfocando;

    void Update() {
        bool cerca = habilitado && Personaje.instance && Vector2.Distance(Personaje.instance.transform.position, transform.position) < radio;
        if(cerca != enfocando) {
            enfocando = cerca;
            CameraController.instance.ChangeTarget(cerca ? transform : Personaje.instance.transform);
        }
    }

    public void StopFocusing() {
        if(enfocando) {
            enfocando = false;
            CameraController.instance.ChangeTarget(Personaje.instance.transform);
        }
    }
}
