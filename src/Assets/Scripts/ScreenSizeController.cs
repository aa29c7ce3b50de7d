/*
 * Awake records the screen size; each Update compares against it, stores any new size and raises
 * the static OnScreenResolutionChange event, skipping the call when nothing is subscribed.
 */
using UnityEngine;

public class ScreenSizeController : MonoBehaviour
{
    public delegate void ScreenResolutionChange();
    public static event ScreenResolutionChange OnScreenResolutionChange;

    private int ancho, alto;

    void Awake()
    {
        ancho = Screen.width;
        alto = Screen.height;
    }

    void Update()
    {
        if (Screen.width != ancho || Screen.height != alto)
        {
            ancho = Screen.width;
            alto = Screen.height;
            if (OnScreenResolutionChange != null)
            {
                OnScreenResolutionChange();
            }
        }
    }
}
