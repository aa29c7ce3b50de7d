/*
 * Drives the main menu on scene 0 through Menu.OcultarMenu with an entry index (0 play, 1 new
 * game, 2 options, 3 credits, 4 quit) and the positive and negative button handlers. It then
 * checks panels, texts, sounds, screen settings and the save file. StartMenu registers the menu
 * and the two scenes it can load, then waits until every child of the Menu object has an
 * interactable Button. The options test restarts with Scenes.Init on the same folder to read back
 * what was saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The main menu (J05) and its options (J06), on scene 0 as example/Scenes.Menu.cs builds it.
public class MenuTests : GameTest
{
    /// <summary>
    /// Set by StartMenu, which every test calls before using it.
    /// </summary>
    Menu menu;

    // Scene 0, with stand-ins of the scenes it loads (the limbo, an overworld); the logo intro runs until the buttons can be used.
    void StartMenu()
    {
        Host.AddScene(0, "Niveles/0 - Main", Scenes.Menu);
        Host.AddScene(1, "Niveles/1 - Limbo", () => Scenes.Rig(Initializer.type.limbo));
        Host.AddScene(2, "Niveles/1 - Mundo", () => Scenes.Rig(Initializer.type.overworld));
        Host.LoadScene(0);
        menu = Object.FindObjectOfType<Menu>();
        Transform botones = GameObject.Find("Menu").transform;
        // Waits up to 8 s for the logo intro. Every child of Menu must carry a Button, or
        // GetComponent returns null and the check throws.
        Assert.True(Host.RunUntil(() => Enumerable.Range(0, botones.childCount).All(i => botones.GetChild(i).GetComponent<Button>().interactable), 8f));
    }

    static int ActiveScene { get { return SceneManager.GetActiveScene().buildIndex; } }

    [Fact]
    public void New_game_on_a_saved_game_asks_then_deletes_the_save_and_starts_the_limbo()
    {
        // A save exists before the menu starts, so the first button reads CONTINUE and the new
        // game button is shown.
        SaveTests.Write(SaveFile, 1, 5, 1, 1, 0, 0);
        StartMenu();
        LogoEthereal logo = Object.FindObjectOfType<LogoEthereal>();
        // The logo intro has finished: the title is opaque, the rhombus sits at y = 0, and the
        // centre wave is 128 wide.
        Assert.Equal((1f, 0f, 128f), (logo.title.color.a, logo.rombo.localPosition.y, logo.onda_cen.sizeDelta.x));
        Assert.Equal("CONTINUE", menu.comenzar_option.text);
        Assert.True(menu.nueva_partida_boton.activeSelf);

        // Index 1 opens the confirmation, and .5 s lets that panel become interactable.
        menu.OcultarMenu(1);
        Host.Run(.5f);
        Assert.True(menu.grupo_confirmar.interactable);
        Assert.Equal("Do you want to delete previous saved data and start a new game?", menu.confirmacion_text.text);
        // Confirming deletes the save at once. The limbo, index 1, must be active within 3.1 s,
        // and by then a new save exists with last_saved_level 1 and no world done.
        menu.BotonPositivo();
        Assert.False(File.Exists(SaveFile));
        Assert.True(Host.RunUntil(() => ActiveScene == 1, 3.1f));
        Assert.True(ValoresGlobales.instance.coming_from_menu);
        GameSavedData data = SaveTests.Read(SaveFile);
        Assert.Equal(1, data.last_saved_level);
        Assert.Equal(new int[4], data.global_estado);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Play_on_a_saved_game_fades_out_and_loads_the_saved_overworld()
    {
        SaveTests.Write(SaveFile, 1, 2, 1, 0, 0, 0);
        StartMenu();
        AudioSource source = menu.GetComponent<AudioSource>();
        // Index 0 plays the start clip, sets the scene type to overworld and begins the fade from
        // a transparent white backdrop.
        menu.OcultarMenu(0);
        Assert.Equal("start", Host.Played(source).Last().name);
        Assert.Equal(Initializer.type.overworld, ValoresGlobales.instance.current_scene_type);
        Assert.Equal(new Color(1f, 1f, 1f, 0f), GameObject.Find("fondo_opaco").GetComponent<Image>().color);
        // At 2.9 s the menu is still active. The overworld, index 2, must load within the next .2
        // s, with the situation set to started.
        Host.Run(2.9f);
        Assert.Equal(0, ActiveScene);
        Assert.True(Host.RunUntil(() => ActiveScene == 2, .2f));
        Assert.Equal(ValoresGlobales.situacion.comenzado, ValoresGlobales.instance.current_situacion);
        Assert.True(ValoresGlobales.instance.coming_from_menu);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Options_change_live_apply_saves_them_and_the_next_start_applies_them_back()
    {
        StartMenu();
        OptionsMenu options = Object.FindObjectOfType<OptionsMenu>();
        menu.OcultarMenu(2);
        Host.Run(.5f);
        Assert.True(menu.grupo_opciones.interactable);
        Assert.Same(options.volumeSlider.gameObject, EventSystem.current.currentSelectedGameObject);

        // Values are set on the controls and their handlers called directly. Quality 1 reads Fast
        // and resolution 0 reads 1280x720, and the screen changes at once.
        options.volumeSlider.value = .5f;
        options.SetVolume(.5f);
        options.qualitySlider.value = 1;
        options.SetQuality();
        options.resolutionSlider.value = 0;
        options.SetResolution();
        options.SetFullscreen(false);
        options.SetTiltShift(false);
        options.SetAntialiasing(false);
        Assert.Equal(("Volume | 50%", "Quality | Fast", "Resolution | 1280x720"), (options.volume_text.text, options.quality_text.text, options.resolution_text.text));
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        // The positive button applies and saves the settings, then returns to the main panel.
        menu.BotonPositivo();
        Host.Run(.5f);
        Assert.True(menu.grupo_menu.interactable);

        Scenes.Init(data_path);
        Host.AddScene(0, "Niveles/0 - Main", Scenes.Menu);
        Host.LoadScene(0);
        options = Object.FindObjectOfType<OptionsMenu>();
        float volume;
        AudioController.instance.master_mixer.audioMixer.GetFloat("param_volume", out volume);
        // Volume .5 is stored on the mixer in decibels: 20·log10(.5) ≈ -6.02.
        Assert.Equal(20f * Mathf.Log10(.5f), volume, 4);
        Assert.Equal((.5f, "Volume | 50%"), (options.volumeSlider.value, options.volume_text.text));
        Assert.Equal((1, "Quality | Fast"), (QualitySettings.GetQualityLevel(), options.quality_text.text));
        Assert.False(Camera.main.GetComponent<TiltShift>().enabled || options.tiltToggle.isOn);
        Assert.False(Camera.main.GetComponent<Antialiasing>().enabled || options.antialiasingToggle.isOn);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Options_open_on_the_screen_as_it_is_and_back_keeps_the_saved_settings()
    {
        // The screen starts at 800×600 in full screen. The resolution slider still opens at 0
        // (1280x720, max 3) without changing the screen, and quality reads 5, Fantastic.
        Screen.SetResolution(800, 600, true);
        StartMenu();
        OptionsMenu options = Object.FindObjectOfType<OptionsMenu>();
        Assert.Equal((0f, 3f, "Resolution | 1280x720"), (options.resolutionSlider.value, options.resolutionSlider.maxValue, options.resolution_text.text));
        Assert.Equal((800, 600), (Screen.width, Screen.height));
        Assert.Equal((5f, "Quality | Fantastic"), (options.qualitySlider.value, options.quality_text.text));

        menu.OcultarMenu(2);
        Host.Run(.5f);
        options.volumeSlider.value = .25f;
        options.SetVolume(.25f);
        // The negative button discards the .25 volume, so the saved volume is still 1.
        menu.BotonNegativo();
        Host.Run(.5f);
        Assert.True(menu.grupo_menu.interactable && !menu.grupo_opciones.interactable);
        Assert.Equal(1f, SaveTests.Read(SaveFile).configuracion_guardada.nuevo_volumen);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Credits_scroll_loops_until_back_returns_to_the_menu()
    {
        StartMenu();
        menu.OcultarMenu(3);
        // After 15.25 s the credits are interactable with the scroll near 0. 16.25 s more moves it
        // to between -2300 and -2100.
        Host.Run(15.25f);
        Assert.True(menu.grupo_creditos.interactable);
        Assert.InRange(menu.creditos_scroll.localPosition.y, -50f, 50f);
        Host.Run(16.25f);
        Assert.InRange(menu.creditos_scroll.localPosition.y, -2300f, -2100f);

        // After the negative button the main panel is fully shown. Five more seconds leave the
        // scroll exactly at -2300.
        menu.BotonNegativo();
        Host.Run(1f);
        Assert.True(menu.grupo_menu.interactable);
        Assert.Equal(1f, menu.grupo_menu.alpha);
        Host.Run(5f);
        Assert.Equal(-2300f, menu.creditos_scroll.localPosition.y);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Quit_asks_no_returns_to_the_menu_and_yes_quits()
    {
        StartMenu();
        menu.OcultarMenu(4);
        Host.Run(.5f);
        Assert.Equal("Do you want to quit?", menu.confirmacion_text.text);
        // No closes the dialog without quitting. Yes sets Host.quit_requested at once.
        menu.BotonNegativo();
        Host.Run(.5f);
        Assert.False(Host.quit_requested);
        Assert.True(menu.grupo_menu.interactable && !menu.grupo_confirmar.interactable);

        menu.OcultarMenu(4);
        Host.Run(.5f);
        menu.BotonPositivo();
        Assert.True(Host.quit_requested);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Moving_the_selection_plays_the_select_sound_only_while_its_panel_is_interactable()
    {
        StartMenu();
        Host.Step();
        GameObject creditos = GameObject.Find("BotonCreditos"), salir = GameObject.Find("BotonSalir");
        Assert.Same(GameObject.Find("BotonComenzar"), EventSystem.current.currentSelectedGameObject);
        // Selecting another button while its panel is interactable plays that button's sound once.
        // Once the credits are opening, selecting the quit button plays nothing.
        EventSystem.current.SetSelectedGameObject(creditos);
        Assert.Single(Host.Played(creditos.GetComponent<AudioSource>()));

        menu.OcultarMenu(3);
        EventSystem.current.SetSelectedGameObject(salir);
        Assert.Empty(Host.Played(salir.GetComponent<AudioSource>()));
        Host.Run(.5f);
        menu.BotonNegativo();
        Host.Run(.5f);
        Assert.Same(creditos, EventSystem.current.currentSelectedGameObject);
        // A cleared selection is restored to the credits button after one step, and that button
        // still has only its first sound.
        EventSystem.current.SetSelectedGameObject(null);
        Host.Step();
        Assert.Same(creditos, EventSystem.current.currentSelectedGameObject);
        Assert.Single(Host.Played(creditos.GetComponent<AudioSource>()));
        Assert.Empty(Host.errors);
    }
}
