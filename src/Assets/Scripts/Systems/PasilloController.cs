/*
 * Each frame blends the camera background from black to light gray, and grayscale_value from 1 to
 * 0, as the player's x goes from 0 to 100. For example, x = 50 gives a background of 0.45 and a
 * grayscale of 0.5, and Lerp clamps x outside that range.
 */
using UnityEngine;
using UnityEngine.UI;

public class PasilloController : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Controlador.instance.main_camera.backgroundColor = Color.Lerp(Color.black, new Color(0.9f, 0.9f, 0.9f), Personaje.instance.transform.position.x / 100.0f);
        SelectorColoresBase.instance.grayscale_value = Mathf.Lerp(1, 0, Personaje.instance.transform.position.x / 100.0f);
    }
}
