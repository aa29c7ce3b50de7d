/*
 * Component whose Start and Update are both empty, adding no runtime behaviour.
 */
using UnityEngine;

public class DetalleSeguirPersonaje : MonoBehaviour {
    void Start() {

    }

    void Update() {
    }
}
