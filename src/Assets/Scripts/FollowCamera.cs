/*
 * Each LateUpdate closes five times deltaTime of the gap to the main camera, z included, when one
 * exists.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {

    private float velocidad = 5f;

    void LateUpdate()
    {
        if (Camera.main)
        {
            transform.position += (Camera.main.transform.position - transform.position) * Time.deltaTime * velocidad;
        }
    }
}
