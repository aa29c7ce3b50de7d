/*
 * Scales this object to the camera's orthographic view and screen aspect, rescaling on each
 * resolution-change event from Start until OnDestroy unsubscribes.
 */
using UnityEngine;

public class PlaneController : MonoBehaviour
{
    public float value_height = 2f;
    public float divisor_value = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        ScreenSizeController.OnScreenResolutionChange += ChangeScale;
        ChangeScale();
    }

    private void OnDestroy()
    {
        ScreenSizeController.OnScreenResolutionChange -= ChangeScale;
    }

    void ChangeScale()
    {
        float y = Controlador.instance.main_camera.orthographicSize * value_height;
        float x = y * Screen.width / Screen.height;
        float divisor = Controlador.instance.main_camera.orthographicSize * divisor_value;

        // Orthographic size cancels out here: with value_height 2, divisor_value 0.5 and a 16:9
        // screen, x becomes 7.1 and z becomes 8.
        transform.localScale = new Vector3(x / divisor, 1,  (y / divisor) * value_height);
    }

    void Update()
    {
    }

}
