/*
 * Every frame, even in the editor, feeds this object's camera viewport position into its sprite
 * material's _Position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoScale : MonoBehaviour
{
    void Update()
    {
        Vector4 pos = Controlador.instance.main_camera.WorldToViewportPoint(transform.position);
        GetComponent<SpriteRenderer>().material.SetVector("_Position", pos);
    }
}
