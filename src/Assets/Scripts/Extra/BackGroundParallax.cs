/*
 * Shifts this object by each frame's camera movement times distancia, reading the camera cached in
 * OnEnable and keeping the last camera position between Update calls.
 */
using UnityEngine;

public class BackGroundParallax : MonoBehaviour
{
    float pos_anterior_y, pos_anterior_x;
    public float distancia;
    Transform t_camera;
    public Vector3 offset_vector;
    float current_value;
    Material _mat;
    void OnEnable()
    {
        t_camera = Camera.main.transform;
        pos_anterior_y = t_camera.position.y;
        pos_anterior_x = t_camera.position.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (t_camera.position.y - pos_anterior_y != 0f)
        {
            // With distancia 0.5, a camera rise of 2 moves this object up 1; distancia 1 keeps it
            // fixed relative to the camera.
            transform.position = new Vector3(transform.position.x, transform.position.y + (t_camera.position.y - pos_anterior_y) * distancia, transform.position.z);
        }
        if (t_camera.position.x - pos_anterior_x != 0f)
        {
            transform.position = new Vector3(transform.position.x + (t_camera.position.x - pos_anterior_x) * distancia, transform.position.y, transform.position.z);
        }
        pos_anterior_y = t_camera.position.y;
        pos_anterior_x = t_camera.position.x;
    }
}
