/*
 * Scrolls the sprite's shared material texture by 0.05 times the camera's per-frame movement,
 * giving a parallax effect.
 */
using UnityEngine;

public class ParallaxTexture : MonoBehaviour
{
    Material _mat;
    float pos_anterior_y, pos_anterior_x;
    Transform t_camera;

    float velocidad = 0.05f;

    private void Start()
    {
        // The material is shared, so every renderer using it scrolls too.
        _mat = GetComponent<SpriteRenderer>().sharedMaterial;
        t_camera = Controlador.instance.main_camera.transform;
    }

    private void Update()
    {
        // The previous positions start at 0, so the first frame shifts by 0.05 times the camera's
        // position, e.g. x = 20 gives 1.0.
        float yDistance = t_camera.position.y - pos_anterior_y;
        float xDistance = t_camera.position.x - pos_anterior_x;

        Vector2 offset = _mat.GetTextureOffset("_MainTex");

        _mat.SetTextureOffset("_MainTex", offset + new Vector2(xDistance, yDistance) * velocidad);

        pos_anterior_y = t_camera.position.y;
        pos_anterior_x = t_camera.position.x;
    }
}
