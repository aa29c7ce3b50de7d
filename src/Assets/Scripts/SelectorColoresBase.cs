using DG.Tweening;
using UnityEngine;

//Selector de colores de la escena: sus hijos son los solidos del nivel
public class SelectorColoresBase : MonoBehaviour
{
    public static SelectorColoresBase instance;

    public float scale_reference; //1 menu, .2 jugando, 0 saliendo del nivel
    public float grayscale_value; //1 = gris
    public int paleta_id;

    public Color[] paleta;
    public Color color_actual;
    private int indice_color;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        CambiarPaleta(paleta_id);
    }

    public void CambiarPaleta(int id)
    {
        if (id < 0 || id > 5)
        {
            return;
        }
        ValoresGlobales valores = ValoresGlobales.instance;
        Color[][] paletas = { valores.paleta0, valores.paleta1, valores.paleta2, valores.paleta3, valores.paleta4, valores.paleta5 };
        paleta_id = id;
        paleta = paletas[id];
        indice_color = 0;
        if (paleta != null && paleta.Length > 0)
        {
            color_actual = paleta[0];
        }
    }

    //Al agarrar un target: pasa al siguiente color de la paleta y pinta los solidos que no son de color al azar
    public void ChangeColor()
    {
        if (paleta == null || paleta.Length == 0)
        {
            return;
        }
        indice_color = (indice_color + 1) % paleta.Length;
        color_actual = paleta[indice_color];
        for (int i = 0; i < transform.childCount; i++)
        {
            SolidoGeneral solido = transform.GetChild(i).GetComponent<SolidoGeneral>();
            if (solido && !solido.color_random)
            {
                solido.SeleccionarColor();
            }
        }
    }

    public void ErrorSfx()
    {
        AudioController.instance.PlayOneShot(AudioController.instance.error);
    }

    //Dentro de una zona negativa el fondo se invierte
    public void ToggleNegativoColors(bool on)
    {
        Color fondo = Controlador.instance.current_background_color;
        if (on)
        {
            fondo = new Color(1f - fondo.r, 1f - fondo.g, 1f - fondo.b, fondo.a);
        }
        Controlador.instance.main_camera.DOColor(fondo, .5f);
    }
}
