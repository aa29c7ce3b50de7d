// The in-game pause UIs, built in code as the game's gameplay scenes hold them (jobs.md J07, J08).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    // "Interface", the pause menu: every gameplay scene holds a copy; the first is kept across scenes and later copies destroy
    // themselves. It holds the help panel ("Tutorial"), the menu ("Menu"), the confirmation, the rig's options panel and its
    // own event system, whose NoMouseGUI keeps "Return" selected. Its objects are named so the menu's own are not mistaken for them.
    public static InGameInterfaceController Pause()
    {
        GameObject interfaz = new GameObject("Interface");
        CanvasGroup tutorial = Panel("Tutorial", interfaz.transform);
        Make<Image>("Back", tutorial.transform).color = new Color(1f, 1f, 1f, 0f);
        Make<Image>("Rectangulo", tutorial.transform);
        Label("Texto", tutorial.transform, "MOVE | ARROWS    ACTION | SPACE");

        CanvasGroup menu = Panel("Menu", interfaz.transform);
        Make<Image>("Back", menu.transform).color = new Color(1f, 1f, 1f, 0f);
        GameObject volver = PauseButton("Return", menu.transform, "RETURN");
        PauseButton("Restart", menu.transform, "RESTART");
        PauseButton("Quit", menu.transform, "MAIN MENU");
        PauseButton("Options", menu.transform, "OPTIONS");

        CanvasGroup confirmar = Panel("Confirmar", interfaz.transform);
        Text pregunta = Label("Pregunta", confirmar.transform, "");
        MenuButton("BotonSi", confirmar.transform, "YES", true);
        GameObject no = MenuButton("BotonNo", confirmar.transform, "NO", true);

        OptionsMenu options = GameObject.Find("Opciones").GetComponent<OptionsMenu>();
        options.name = "Interface Opciones";
        CanvasGroup grupo_opciones = Panel("Opciones", interfaz.transform, options.gameObject);
        foreach (Selectable s in new Selectable[] { options.volumeSlider, options.resolutionSlider, options.qualitySlider, options.fullscreenToggle, options.tiltToggle, options.antialiasingToggle }) Add<ButtonSound>(s.gameObject);
        MenuButton("BotonAplicar", grupo_opciones.transform, "APPLY", true);
        MenuButton("BotonVolver", grupo_opciones.transform, "BACK", true);

        EventSystem event_system = Make<EventSystem>("Interface EventSystem", interfaz.transform);
        Add<NoMouseGUI>(event_system.gameObject).first_selected = volver;

        InGameInterfaceController controller = Add<InGameInterfaceController>(interfaz);
        controller.grupo_tutorial = tutorial;
        controller.grupo_menu = menu;
        controller.grupo_confirmar = confirmar;
        controller.grupo_opciones = grupo_opciones;
        controller.texto_confirmar = pregunta;
        controller.default_button_confirmar = no;
        controller.default_button_opciones = options.volumeSlider.gameObject;
        Add<ControlColoresInterface>(interfaz);
        return controller;
    }

    // A pause option: its label is the button, its underline the first child.
    static GameObject PauseButton(string name, Transform parent, string text)
    {
        Text label = Label(name, parent, text);
        Add<Button>(label.gameObject);
        Add<ButtonSound>(label.gameObject);
        Make<Image>("Rectangulo", label.transform);
        return label.gameObject;
    }

    // The keyboard pause list of a scene (InterfaceMenu): a back, and resume, restart, main menu with their underlines.
    public static InterfaceMenu PauseList()
    {
        InterfaceMenu list = Make<InterfaceMenu>("InterfaceMenu");
        list.back = Make<Image>("Back", list.transform);
        list.back.color = new Color(1f, 1f, 1f, 0f);
        string[] textos = { "RESUME", "RESTART", "MAIN MENU" };
        list.opciones = new Text[textos.Length];
        list.underlines = new Image[textos.Length];
        for (int i = 0; i < textos.Length; i++)
        {
            list.opciones[i] = Label("Opcion" + i, list.transform, textos[i]);
            list.underlines[i] = Make<Image>("Underline", list.opciones[i].transform);
            list.underlines[i].fillAmount = 0f;
        }
        return list;
    }
}
