// The main menu, scene 0 ("Niveles/0 - Main"), built in code as the game's scene file would lay it out (jobs.md J05, J06).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The rig of a menu scene, the logo, the opaque overlay, the menu's buttons and its panels: confirmation, options, credits.
    public static void Menu()
    {
        // Rig must run first: it creates the "Opciones" options object and the "EventSystem" that
        // this method later finds by name.
        Rig(Initializer.type.menu);
        // A second camera at z -10, handed to both the logo and the Menu component below.
        Transform otra_camara = Make<Camera>("OtraCamara").transform;
        otra_camara.position = new Vector3(0f, 0f, -10f);

        Transform canvas = Make<RectTransform>("Canvas");
        Image fondo = Make<Image>("fondo_opaco", canvas);
        fondo.color = Color.black;

        LogoEthereal logo = Make<LogoEthereal>("Logo", canvas);
        logo.otra_camara = otra_camara;
        // Label texts start fully transparent, so the title and the confirmation question stay
        // invisible until something else changes their colour.
        logo.title = Label("Titulo", logo.transform, "ETHEREAL");
        logo.linea = Make<RectTransform>("Linea", logo.transform);
        logo.linea.sizeDelta = new Vector2(0f, 2f);
        logo.rombo = Shape("Rombo", logo.transform);
        logo.rombo.localPosition = new Vector3(0f, -200f, 0f);
        logo.onda_sup = Shape("OndaSup", logo.transform);
        logo.onda_cen = Shape("OndaCen", logo.transform);
        logo.onda_inf = Shape("OndaInf", logo.transform);
        logo.back = Make<Image>("Back", logo.transform);
        logo.back.color = new Color(1f, 1f, 1f, 0f);

        CanvasGroup grupo_menu = Make<CanvasGroup>("Menu", canvas);
        // Both start buttons read "NEW GAME" and, not being interactable, start with invisible
        // labels; the first becomes the initial keyboard selection and the Menu's ultimo_button,
        // the second its nueva_partida_boton.
        GameObject comenzar = MenuButton("BotonComenzar", grupo_menu.transform, "NEW GAME", false);
        GameObject nueva_partida = MenuButton("BotonNuevaPartida", grupo_menu.transform, "NEW GAME", false);
        MenuButton("BotonOpciones", grupo_menu.transform, "OPTIONS", false);
        MenuButton("BotonCreditos", grupo_menu.transform, "CREDITS", false);
        MenuButton("BotonSalir", grupo_menu.transform, "QUIT", false);

        CanvasGroup grupo_confirmar = Panel("Confirmacion", canvas);
        Text pregunta = Label("Pregunta", grupo_confirmar.transform, "");
        MenuButton("BotonSi", grupo_confirmar.transform, "YES", true);
        GameObject no = MenuButton("BotonNo", grupo_confirmar.transform, "NO", true);

        // The options panel holds the rig's OptionsMenu with its sliders and toggles, and the Apply and Back buttons.
        CanvasGroup grupo_opciones = Panel("Opciones", canvas, GameObject.Find("Opciones"));
        // Panel reuses the rig's "Opciones" object under the canvas, so GetComponent finds its
        // OptionsMenu; without Rig, Find returns null, Panel makes a bare object and options is
        // null.
        OptionsMenu options = grupo_opciones.GetComponent<OptionsMenu>();
        foreach (Selectable s in new Selectable[] { options.volumeSlider, options.resolutionSlider, options.qualitySlider, options.fullscreenToggle, options.tiltToggle, options.antialiasingToggle }) Add<ButtonSound>(s.gameObject);
        MenuButton("BotonAplicar", grupo_opciones.transform, "APPLY", true);
        MenuButton("BotonVolver", grupo_opciones.transform, "BACK", true);

        CanvasGroup grupo_creditos = Panel("Creditos", canvas);
        RectTransform scroll = Make<RectTransform>("Scroll", grupo_creditos.transform);
        // The credits scroll starts 2300 units below the panel.
        scroll.localPosition = new Vector3(0f, -2300f, 0f);
        Label("Texto", scroll, "ETHEREAL");
        GameObject volver = MenuButton("BotonVolver", grupo_creditos.transform, "BACK", true);

        GameObject event_system = GameObject.Find("EventSystem");
        // NoMouseGUI on the rig's event system starts with the first NEW GAME button selected.
        Add<NoMouseGUI>(event_system).first_selected = comenzar;

        Menu menu = Add<Menu>(canvas.gameObject);
        menu.otra_camara = otra_camara;
        menu.creditos_scroll = scroll;
        menu.grupo_menu = grupo_menu;
        menu.grupo_opciones = grupo_opciones;
        menu.grupo_creditos = grupo_creditos;
        menu.grupo_confirmar = grupo_confirmar;
        menu.nueva_partida_boton = nueva_partida;
        menu.ultimo_button = comenzar;
        menu.default_confirmacion_button = no;
        menu.default_creditos_button = volver;
        menu.default_opciones_button = options.volumeSlider.gameObject;
        // MenuButton makes the label the button's only child, so child 0 holds the start button's
        // Text.
        menu.comenzar_option = comenzar.transform.GetChild(0).GetComponent<Text>();
        menu.confirmacion_text = pregunta;
        menu.event_system_local = event_system;
    }

    /// <summary>
    /// Text starts as transparent black (alpha 0); callers that want it visible set the colour
    /// afterwards, as MenuButton does.
    /// </summary>
    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make<Text>(name, parent);
        label.text = text;
        label.color = new Color(0f, 0f, 0f, 0f);
        return label;
    }

    static RectTransform Shape(string name, Transform parent)
    {
        RectTransform shape = Make<RectTransform>(name, parent);
        Add<Image>(shape.gameObject);
        return shape;
    }

    // A hidden panel: its CanvasGroup starts transparent and not interactable.
    static CanvasGroup Panel(string name, Transform parent, GameObject go = null)
    {
        // Without go a new object named name is made; a passed object keeps its own name and
        // components and gains the CanvasGroup.
        if (go == null) go = new GameObject(name);
        go.transform.parent = parent;
        CanvasGroup group = Add<CanvasGroup>(go);
        group.alpha = 0f;
        group.interactable = false;
        return group;
    }

    // A button with its label as first child and the select sound; the menu's own buttons wait for the intro.
    static GameObject MenuButton(string name, Transform parent, string text, bool interactable)
    {
        Button button = Make<Button>(name, parent);
        button.interactable = interactable;
        Add<ButtonSound>(button.gameObject);
        // Interactable buttons get an opaque black label, others a transparent one; for example
        // BotonSi shows YES at once while BotonComenzar stays blank.
        Label("Text", button.transform, text).color = new Color(0f, 0f, 0f, interactable ? 1f : 0f);
        return button.gameObject;
    }
}
