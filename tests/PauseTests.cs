/*
 * Drives the in-game pause menu and the keyboard pause list with simulated input on a level built
 * in code. It then checks interface state, the player's freeze flag, canvas group alpha and
 * interactable, selection, played sounds and scene loads. Each fact first calls StartLevel, which
 * loads scene 3 as Level builds it, fills the ui and list fields, and waits until the player can
 * move. Timed transitions are read only after the host has run a fixed time: .3 s after an open or
 * close, and .6 s after switching from one panel to another. Each fact ends by requiring that no
 * error was logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// J07 the pause menu ("Interface", Cancel, UI buttons) and J08 the keyboard pause list (InterfaceMenu, Submit), on a level
// that holds both (example/Scenes.Pause.cs) and whose PuertaInicial lets the player out, with a tutorial prompt at the start.
public class PauseTests : GameTest
{
    /// <summary>
    /// Set by StartLevel from the controller's static instance; the restart and scene-type facts
    /// check that the same object is still the instance after a reload.
    /// </summary>
    InGameInterfaceController ui;
    /// <summary>
    /// The keyboard pause list, found once the scene has loaded; it is null until StartLevel has
    /// run.
    /// </summary>
    InterfaceMenu list;

    /// <summary>
    /// Builds scene 3. The door and the player are both at the origin, and the tutorial's 4×4
    /// trigger is centred there, so the player starts inside the tutorial zone. The tutorial group
    /// starts at alpha 0, so a later alpha of 1 shows that the tutorial itself made it visible.
    /// </summary>
    static void Level(bool demo)
    {
        Scenes.Rig(Initializer.type.level);
        // The demo flag is set while the scene is being built, before play starts; the main-menu
        // fact relies on it to clear progress.
        Object.FindObjectOfType<ValoresGlobales>().is_demo = demo;
        Scenes.Door("PuertaInicial", Vector3.zero);
        Scenes.Player(Vector3.zero);
        CanvasGroup grupo = Scenes.Make<CanvasGroup>("Interface Tutorial");
        grupo.alpha = 0f;
        Scenes.Make<Text>("Texto", grupo.transform).text = "PRESS SPACE";
        Tutorial tutorial = Scenes.Make<Tutorial>("Tutorial");
        // Index 1 is within the two-entry tutoriales_estado that SaveTests.Write stores, and the
        // restart and Submit facts read entry 1.
        tutorial.tuto_index = 1;
        BoxCollider2D zona = Scenes.Add<BoxCollider2D>(tutorial.gameObject);
        zona.isTrigger = true;
        zona.size = new Vector2(4f, 4f);
        Scenes.Pause();
        Scenes.PauseList();
    }

    // The saved game (none in the demo) is on this level; it starts, and Submit or Cancel are ignored until the door lets the player out.
    void StartLevel(bool demo = false)
    {
        // Seeds a save: version 1, last level 3, global_estado {1, 0, 0, 0}. The demo writes none,
        // because SaveTests shows the demo never saves.
        if (!demo) SaveTests.Write(SaveFile, 1, 3, 1, 0, 0, 0);
        Host.AddScene(3, "Niveles/3 - Nivel", () => Level(demo));
        Host.LoadScene(3);
        ui = InGameInterfaceController.instance;
        list = Object.FindObjectOfType<InterfaceMenu>();
        // Before the door releases the player, both buttons must leave the interface in state none
        // and the game unpaused.
        Press("Cancel");
        Press("Submit");
        Assert.Equal(InGameInterfaceController.interface_state.none, ui.current_state);
        Assert.False(Controlador.instance.on_pause);
        // Gives the opening sequence up to 5 seconds to unfreeze the player; it fails if that
        // never happens.
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
    }

    // Presses a button for a frame and lets it go for one, so the next press is a new one.
    static void Press(string button)
    {
        Host.Press(button);
        Host.Step();
    }

    static void Vertical(float value)
    {
        Host.SetAxis("Vertical", value);
        Host.Step();
    }

    static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }

    /// <summary>
    /// Reads the mixer's exposed param_volume in decibels. A slider value of 1 gives 0 dB, and .5
    /// gives 20·log10(.5) ≈ -6.02 dB.
    /// </summary>
    static float Volume()
    {
        float volume;
        AudioController.instance.master_mixer.audioMixer.GetFloat("param_volume", out volume);
        return volume;
    }

    [Fact]
    public void Cancel_opens_the_menu_and_freezes_the_player_and_Cancel_again_resumes()
    {
        StartLevel();
        GameObject volver = ui.grupo_menu.transform.Find("Return").gameObject;
        // Return is focused before the menu has ever opened.
        Assert.Same(volver, Selected);
        Press("Cancel");
        Assert.False(Personaje.instance.puede_moverse);
        Assert.Equal(InGameInterfaceController.interface_state.menu, ui.current_state);
        // Opening the menu plays the clip named normal on the interface's own AudioSource.
        Assert.Equal("normal", Host.Played(ui.GetComponent<AudioSource>()).Last().name);
        Host.Run(.3f);
        // After .3 s the fade-in has finished and the group accepts input.
        Assert.Equal((1f, true), (ui.grupo_menu.alpha, ui.grupo_menu.interactable));
        Assert.Same(volver, Selected);

        // The player moves to Restart, which sounds; Cancel resumes and the next opening selects it again.
        GameObject reiniciar = ui.grupo_menu.transform.Find("Restart").gameObject;
        EventSystem.current.SetSelectedGameObject(reiniciar);
        // Moving the selection to Restart while the menu is open plays Restart's AudioSource
        // exactly once.
        Assert.Single(Host.Played(reiniciar.GetComponent<AudioSource>()));
        Press("Cancel");
        Assert.True(Personaje.instance.puede_moverse);
        Host.Run(.3f);
        Assert.Equal((0f, false), (ui.grupo_menu.alpha, ui.grupo_menu.interactable));
        // With the menu closed, selecting Return plays nothing, so a selection sound is only heard
        // while the menu is open.
        EventSystem.current.SetSelectedGameObject(volver);
        Assert.Empty(Host.Played(volver.GetComponent<AudioSource>()));
        Press("Cancel");
        Assert.Same(reiniciar, Selected);

        // The tutorial group fades fully in and out within .3 s when driven directly.
        ui.MostrarTutorial();
        Host.Run(.3f);
        Assert.Equal(1f, ui.grupo_tutorial.alpha);
        ui.OcultarTutorial();
        Host.Run(.3f);
        Assert.Equal(0f, ui.grupo_tutorial.alpha);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Cancel_is_ignored_on_a_super_jump()
    {
        StartLevel();
        Personaje.instance.StartMovimientoFinal(1);
        Press("Cancel");
        Assert.Equal(InGameInterfaceController.interface_state.none, ui.current_state);
        Assert.Equal(0f, ui.grupo_menu.alpha);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Restart_asks_then_reloads_the_level_from_the_save_and_the_kept_menu_works_there()
    {
        StartLevel();
        Personaje antes = Personaje.instance;
        // Marks tutorial 1 as done in memory only. After the reload, the assertion of two zeros
        // shows that the state came back from the save file.
        ValoresGlobales.instance.tutoriales_estado[1] = 1;
        Press("Cancel");
        // Menu index 0 opens the restart confirmation; the other facts use 1 for quit and 2 for
        // options.
        ui.OcultarMenu(0);
        Host.Run(.6f);
        Assert.Equal(InGameInterfaceController.interface_state.reiniciar, ui.current_state);
        Assert.Equal("Are you sure you want to restart this level?", ui.texto_confirmar.text);
        Assert.Equal((1f, true), (ui.grupo_confirmar.alpha, ui.grupo_confirmar.interactable));
        Assert.Same(ui.default_button_confirmar, Selected);

        // Confirmation index 2 is Yes and loads the scene within a single step; index 0 is No and
        // returns to the menu.
        ui.OcultarConfirmar(2);
        Host.Step();
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // see.
        Assert.True(antes == null);
        Assert.Equal(new int[2], ValoresGlobales.instance.tutoriales_estado);
        Assert.Same(ui, InGameInterfaceController.instance);
        // The interface and the options menu carry over the reload without leaving a second copy.
        Assert.Single(Object.FindObjectsOfType<InGameInterfaceController>());
        Assert.Single(Object.FindObjectsOfType<OptionsMenu>());
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
        Press("Cancel");
        Assert.Equal(InGameInterfaceController.interface_state.menu, ui.current_state);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Quit_asks_No_returns_to_the_menu_Cancel_resumes_and_Yes_loads_the_main_menu_which_drops_the_interface()
    {
        StartLevel();
        Press("Cancel");
        ui.OcultarMenu(1);
        Host.Run(.6f);
        Assert.Equal(InGameInterfaceController.interface_state.salir, ui.current_state);
        Assert.Equal("Are you sure you want to go back to the main menu?", ui.texto_confirmar.text);
        ui.OcultarConfirmar(0);
        Host.Run(.6f);
        Assert.Equal(InGameInterfaceController.interface_state.menu, ui.current_state);
        Assert.Equal((0f, 1f), (ui.grupo_confirmar.alpha, ui.grupo_menu.alpha));

        // Cancel from the confirmation closes everything at once, rather than going back to the
        // menu.
        ui.OcultarMenu(1);
        Host.Run(.6f);
        Press("Cancel");
        Assert.Equal(InGameInterfaceController.interface_state.none, ui.current_state);
        Assert.True(Personaje.instance.puede_moverse);
        Host.Run(.3f);
        Assert.Equal((0f, false), (ui.grupo_confirmar.alpha, ui.grupo_confirmar.interactable));

        // Reopen, choose quit and confirm: build index 0 loads, and the interface object is
        // destroyed with it.
        Press("Cancel");
        ui.OcultarMenu(1);
        Host.Run(.6f);
        ui.OcultarConfirmar(2);
        Host.Step();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(InGameInterfaceController.instance == null);
        Assert.Null(GameObject.Find("Interface"));
        // The main menu's first button becomes interactable within 8 seconds.
        Assert.True(Host.RunUntil(() => GameObject.Find("Menu").transform.GetChild(0).GetComponent<Button>().interactable, 8f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Options_Cancel_restores_the_previous_settings_and_Apply_saves_them()
    {
        StartLevel();
        OptionsMenu options = Object.FindObjectOfType<OptionsMenu>();
        Press("Cancel");
        ui.OcultarMenu(2);
        Host.Run(.6f);
        Assert.Equal(InGameInterfaceController.interface_state.opciones, ui.current_state);
        Assert.Equal((1f, true), (ui.grupo_opciones.alpha, ui.grupo_opciones.interactable));
        Assert.Same(options.volumeSlider.gameObject, Selected);
        // Changes the volume to half and turns tilt-shift off, without applying either change.
        options.volumeSlider.value = .5f;
        options.SetVolume(.5f);
        options.SetTiltShift(false);
        // Compared to 4 decimals: 20·log10(.5) ≈ -6.0206 dB.
        Assert.Equal(20f * Mathf.Log10(.5f), Volume(), 4);

        // Cancel discards the changes. Volume, slider, label and tilt-shift return to the saved
        // configuration that Write seeded: volume 1 (0 dB, 100%) and tilt on.
        Press("Cancel");
        Assert.Equal(InGameInterfaceController.interface_state.none, ui.current_state);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Equal((0f, 1f, "Volume | 100%"), (Volume(), options.volumeSlider.value, options.volume_text.text));
        Assert.True(Camera.main.GetComponent<TiltShift>().enabled && options.tiltToggle.isOn);
        Host.Run(.3f);
        Assert.Equal((0f, false), (ui.grupo_opciones.alpha, ui.grupo_opciones.interactable));

        Press("Cancel");
        ui.OcultarMenu(2);
        Host.Run(.6f);
        options.volumeSlider.value = .5f;
        options.SetVolume(.5f);
        // Applying writes the save at once, since it is read back before any time passes, and then
        // goes back to the menu after .6 s.
        ui.AplicarOpciones();
        Assert.Equal(.5f, SaveTests.Read(SaveFile).configuracion_guardada.nuevo_volumen);
        Host.Run(.6f);
        Assert.Equal(InGameInterfaceController.interface_state.menu, ui.current_state);
        Assert.Equal((0f, 1f), (ui.grupo_opciones.alpha, ui.grupo_menu.alpha));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_menu_colours_follow_the_scene_type_on_each_load()
    {
        StartLevel();
        Transform menu = ui.grupo_menu.transform, tutorial = ui.grupo_tutorial.transform;
        // Back and the texts are expected with zero alpha, and the Rectangulo images with full
        // alpha, so each assertion also checks the transparency of every element.
        Color blanco = new Color(1f, 1f, 1f, 0f), negro = new Color(0f, 0f, 0f, 0f);
        Assert.Equal((blanco, negro, Color.black), (menu.Find("Back").GetComponent<Image>().color, menu.Find("Return").GetComponent<Text>().color, menu.Find("Return/Rectangulo").GetComponent<Image>().color));
        Assert.Equal((negro, Color.black), (menu.Find("Options").GetComponent<Text>().color, menu.Find("Options/Rectangulo").GetComponent<Image>().color));
        Assert.Equal((blanco, negro, Color.black), (tutorial.Find("Back").GetComponent<Image>().color, tutorial.Find("Texto").GetComponent<Text>().color, tutorial.Find("Rectangulo").GetComponent<Image>().color));

        // Loading scene 1 inverts the palette: black backgrounds with white texts and rectangles.
        // Loading scene 3 again restores it, which shows the colours are set on every load.
        Host.LoadScene(1);
        Assert.Same(ui, InGameInterfaceController.instance);
        Assert.Equal((negro, blanco, Color.white), (menu.Find("Back").GetComponent<Image>().color, menu.Find("Return").GetComponent<Text>().color, menu.Find("Return/Rectangulo").GetComponent<Image>().color));
        Assert.Equal((blanco, Color.white), (menu.Find("Options").GetComponent<Text>().color, menu.Find("Options/Rectangulo").GetComponent<Image>().color));
        Assert.Equal((negro, blanco, Color.white), (tutorial.Find("Back").GetComponent<Image>().color, tutorial.Find("Texto").GetComponent<Text>().color, tutorial.Find("Rectangulo").GetComponent<Image>().color));

        Host.LoadScene(3);
        Assert.Equal((blanco, Color.black), (menu.Find("Back").GetComponent<Image>().color, menu.Find("Return/Rectangulo").GetComponent<Image>().color));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Submit_opens_the_list_hiding_the_tutorial_and_resume_closes_it_without_the_Action_reaching_the_tutorial()
    {
        StartLevel();
        CanvasGroup tutorial = GameObject.Find("Interface Tutorial").GetComponent<CanvasGroup>();
        // Visible at once, because the player starts inside the tutorial's trigger.
        Assert.Equal(1f, tutorial.alpha);
        Press("Submit");
        Assert.True(Controlador.instance.on_pause);
        Assert.False(Personaje.instance.puede_moverse);
        Host.Run(1f);
        Assert.Equal(0f, tutorial.alpha);
        // After one second the list is fully shown: opaque white back, black options, and only
        // option 0 underlined.
        Assert.Equal(new Color(1f, 1f, 1f, 1f), list.back.color);
        Assert.All(list.opciones, t => Assert.Equal(new Color(0f, 0f, 0f, 1f), t.color));
        Assert.Equal((1f, 0f), (list.underlines[0].fillAmount, list.underlines[1].fillAmount));

        // Action on option 0 resumes. The player is freed at once, but on_pause stays true until
        // the .5 s closing ends. Tutorial 1 stays undone even though the player stands in its
        // zone.
        Press("Action");
        Assert.True(Personaje.instance.puede_moverse);
        Assert.True(Controlador.instance.on_pause);
        Assert.Equal(0, ValoresGlobales.instance.tutoriales_estado[1]);
        Host.Run(.5f);
        Assert.False(Controlador.instance.on_pause);
        Assert.Equal((1f, 0f, 0f), (tutorial.alpha, list.back.color.a, list.underlines[0].fillAmount));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Vertical_moves_one_option_per_press_and_wraps_around()
    {
        StartLevel();
        Press("Submit");
        // Holding Vertical down for three frames moves only one option; a new move needs the axis
        // back at 0.
        Host.SetAxis("Vertical", -1f);
        Host.Step(3);
        Assert.Equal(1, list.option_index);
        Vertical(0f);
        Vertical(-1f);
        Assert.Equal(2, list.option_index);
        Vertical(0f);
        // Moving down from option 2 wraps to 0, and moving up from 0 wraps to 2, so the list has
        // three options.
        Vertical(-1f);
        Assert.Equal(0, list.option_index);
        Vertical(0f);
        Vertical(1f);
        Assert.Equal(2, list.option_index);
        Vertical(0f);
        Host.Run(.3f);
        // After .3 s only the selected option's underline is filled.
        Assert.Equal(new[] { 0f, 0f, 1f }, list.underlines.Select(u => u.fillAmount));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Restart_option_reloads_the_scene()
    {
        StartLevel();
        Personaje antes = Personaje.instance;
        Press("Submit");
        // One step down selects option 1, which reloads the scene.
        Vertical(-1f);
        Vertical(0f);
        Press("Action");
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.True(antes == null);
        Assert.False(Controlador.instance.on_pause);
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Main_menu_option_loads_the_main_scene_and_in_the_demo_first_clears_the_progress()
    {
        StartLevel(true);
        ValoresGlobales.instance.global_estado[0] = 1;
        ValoresGlobales.instance.tutoriales_estado[1] = 1;
        Press("Submit");
        // One step up from option 0 wraps to option 2, the main menu.
        Vertical(1f);
        Vertical(0f);
        Press("Action");
        Assert.Equal("Niveles/0 - Main", SceneManager.GetActiveScene().path);
        // In the demo the progress is cleared before the load: last level -1, and the global and
        // tutorial arrays are all zeros with four and three entries.
        Assert.Equal(-1, ValoresGlobales.instance.last_saved_level);
        Assert.Equal(new int[4], ValoresGlobales.instance.global_estado);
        Assert.Equal(new int[3], ValoresGlobales.instance.tutoriales_estado);
        Assert.Empty(Host.errors);
    }
}
