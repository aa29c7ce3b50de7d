/*
 * Runs the final level, the ending cinematic, the trailer, the beta end and the demo end, using
 * scenes that Scenes.Endings registers in the constructor. It checks camera, colour, mixer and
 * player state as they change over simulated time. Tests load a scene, drive axes or keys through
 * Host, and wait with RunUntil under wide timeouts. They read scene objects by name through Find
 * and the mixer's cutoff through Cutoff. Each test ends by asserting that no errors were logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The final level, the ending cinematic, the trailer, the end screens and the demo's end (jobs.md J29–J34), on the
// scenes of example/Scenes.Ending.cs.
public class EndingTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the scenes are registered again before every
    /// test.
    /// </summary>
    public EndingTests() { Scenes.Endings(); }

    static bool Free() { return Personaje.instance && Personaje.instance.puede_moverse; }

    static int Scene() { return SceneManager.GetActiveScene().buildIndex; }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong name fails on the
    /// .transform access.
    /// </summary>
    static Transform Find(string name) { return GameObject.Find(name).transform; }

    static float Cutoff()
    {
        float value;
        // The bool that GetFloat returns is discarded, so a missing exposed parameter is not
        // reported here.
        AudioController.instance.mixer_layers.audioMixer.GetFloat("param_cutoff_layers", out value);
        return value;
    }

    // The final level after its door lets the player out.
    static void FinalLevel()
    {
        Host.LoadScene(Scenes.final_level);
        Assert.True(Host.RunUntil(Free, 5f));
    }

    // Up released, then held for a while.
    static void Up()
    {
        // Releasing first makes 1 a fresh press, so each call counts as exactly one Up; holding it
        // for 2.5 s lets the move it starts play out.
        Host.SetAxis("Vertical", 0f);
        Host.Step();
        Host.SetAxis("Vertical", 1f);
        Host.Run(2.5f);
    }

    [Fact]
    public void Light_circle_shrinks_as_the_player_walks_then_the_rhombi_play_and_he_moves_again()
    {
        FinalLevel();
        Transform circulo = Find("Circulo1");
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Assert.True(circulo.GetComponent<SpriteRenderer>().enabled);
        Assert.False(Find("TriggerLuz").GetComponent<BoxCollider2D>().enabled);
        Assert.True(circulo.localScale.x < 10f);
        // Walking right shrinks the circle until the player is held, at a scale of about .25, with
        // a black background, near-full grayscale and about a tenth of normal speed.
        Assert.True(Host.RunUntil(() => !Free(), 20f));
        Assert.InRange(circulo.localScale.x, .25f, .26f);
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        Assert.InRange(SelectorColoresBase.instance.grayscale_value, .97f, 1f);
        Assert.InRange(Personaje.instance.factor_magnitud_velocidad_densidad, .1f, .13f);
        Host.SetAxis("Horizontal", 0f);

        // The rhombi sequence then frees the player: colour and speed are restored, the circle has
        // 5 children and grows to about 1.5 to 1.76, and the camera reaches size 18.
        Assert.True(Host.RunUntil(Free, 70f));
        Assert.True(circulo.GetChild(0).gameObject.activeSelf);
        Assert.Equal(5, circulo.childCount);
        Assert.True(Find("RombosFinales").gameObject.activeSelf);
        Assert.Equal(0f, SelectorColoresBase.instance.grayscale_value, 3);
        Assert.Equal(1f, Personaje.instance.factor_magnitud_velocidad_densidad, 3);
        Host.Run(2f);
        Assert.Equal(18f, Camera.main.orthographicSize, 3);
        Assert.InRange(circulo.localScale.x, 1.49f, 1.76f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Layer_triggers_open_the_cutoff_a_step_each_up_to_its_maximum_and_change_the_palette()
    {
        FinalLevel();
        // Each colour trigger raises the cutoff by 1125 (1625, 2750, 3875, 5000); the parallax
        // trigger leaves it at the 5000 maximum.
        float[] cutoffs = { 1625f, 2750f, 3875f, 5000f, 5000f };
        string[] triggers = { "TriggerColor0", "TriggerColor1", "TriggerColor2", "TriggerColor3", "TriggerParallax" };
        for (int i = 0; i < triggers.Length; i++)
        {
            Personaje.instance.transform.position = Find(triggers[i]).position;
            // Just over 10 s per trigger lets each cutoff change settle before it is read.
            Host.Run(10.1f);
            Assert.Equal(cutoffs[i], Cutoff(), 1);
        }
        Assert.Equal(4, SelectorColoresBase.instance.paleta_id);
        Assert.True(Find("FondoParallax").GetComponent<BackGroundParallax>().enabled);
        Assert.True(Find("ParticulasParallax").GetComponent<ParticleSystem>().isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Slow_motion_trigger_blackens_the_player_then_frees_him_once_and_zooms_out()
    {
        FinalLevel();
        Personaje.instance.transform.position = Find("ParticulasFinales").position;
        Host.Step();
        // The trigger drops time scale to about .06 and holds the player until it is back to 1.
        Assert.InRange(Time.timeScale, .05f, .07f);
        Assert.False(Free());
        Assert.True(Host.RunUntil(() => Time.timeScale == 1f, 20f));
        Assert.True(Free());
        // The player is freed with no blocking reasons left but still unable to act, and 15 s
        // later the camera has zoomed out to 50.
        Assert.Equal(0, Personaje.instance.amount_razones_bloqueo);
        Assert.False(Personaje.instance.puede_accionar);
        Assert.Equal(Color.black, Personaje.instance.transform.GetChild(1).GetComponent<ParticleSystemRenderer>().sharedMaterial.color);
        Host.Run(15f);
        Assert.Equal(50f, Camera.main.orthographicSize, 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Up_sends_a_rhombus_per_press_then_the_player_visits_them_super_jumps_and_the_credits_finish_the_game()
    {
        FinalLevel();
        Transform rombos = Object.FindObjectOfType<EndLevelController>().rombos_final;
        Personaje p = Personaje.instance;
        p.transform.position = Scenes.final_end_area;
        Up();
        Host.Run(5f);
        // The first Up fixes the camera at this position and size; rhombus 3 stops following and
        // sits 15 above the end area at z = 1, while rhombus 2 still follows.
        Assert.Equal(new Vector3(-60f, 121.5f, -15f), Camera.main.transform.position);
        Assert.Equal(24f, Camera.main.orthographicSize);
        Assert.Equal(0f, Camera.main.transform.eulerAngles.z, 3);
        Assert.False(rombos.GetChild(3).GetComponent<FollowTargetContinuous>().enabled);
        Assert.True(rombos.GetChild(2).GetComponent<FollowTargetContinuous>().enabled);
        Assert.Equal(new Vector3(-60f, Scenes.final_end_area.y + 15f, 1f), rombos.GetChild(3).position);
        // Three more presses send the remaining rhombi, after which the player's fifth child is
        // named "4-Destello".
        for (int i = 0; i < 3; i++) Up();
        Assert.Equal("4-Destello", p.transform.GetChild(4).name);
        // Each of the next four presses moves the held player onto rhombus 0, 1, 2 and 3 in order.
        for (int i = 0; i < 4; i++)
        {
            Up();
            Assert.False(Free());
            Assert.Equal((Vector2)rombos.GetChild(i).position, (Vector2)p.transform.position);
        }
        // The press after the last rhombus starts the super jump, which climbs more than 30 units
        // in 5 s.
        Up();
        Assert.True(p.on_super_jump);
        float y = p.transform.position.y;
        Host.Run(5f);
        Assert.True(p.transform.position.y > y + 30f);
        // Stopped on hitting something, the player backs off half a unit from it; a jump down then goes down.
        y = p.transform.position.y + 2f;
        p.StopMovimientoFinal(new Vector3(-60f, y));
        Host.Run(2f);
        Assert.Equal(y - .5f, p.transform.position.y, 3);
        p.StartMovimientoFinal(0);
        Host.Run(2f);
        Assert.True(p.transform.position.y < y - 1f);

        CanvasGroup creditos = Find("Interface Creditos").GetComponent<CanvasGroup>();
        Assert.True(Host.RunUntil(() => creditos.alpha == 1f, 50f));
        // Finishing the credits records one completion in PlayerPrefs and resets the saved level
        // to -1.
        Assert.True(Host.RunUntil(() => PlayerPrefs.GetInt("end_count") == 1, 125f));
        Assert.Equal(-1, ValoresGlobales.instance.last_saved_level);
        // new int[4] is all zeros, so every world's progress is cleared before the ending scene
        // loads.
        Assert.Equal(new int[4], ValoresGlobales.instance.global_estado);
        Assert.True(Host.RunUntil(() => Scene() == Scenes.ending_scene, 60f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Ending_cinematic_opens_on_a_shard_assembles_the_rhombus_shows_the_logo_and_returns_to_the_menu()
    {
        // The final level is loaded and stepped first so the ending scene follows it as in play;
        // the ending scene then has no object named Interface.
        Host.LoadScene(Scenes.final_level);
        Host.Step();
        Host.LoadScene(Scenes.ending_scene);
        Assert.Null(GameObject.Find("Interface"));
        Assert.Equal(.005f, Camera.main.orthographicSize);
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        CanvasGroup logo = Find("Logo").GetComponent<CanvasGroup>();
        // The camera grows from .005 past 19, then settles at 1 on white while the logo fades in,
        // before the menu at 0 loads.
        Assert.True(Host.RunUntil(() => Camera.main.orthographicSize > 19f, 15f));
        Assert.True(Host.RunUntil(() => logo.alpha == 1f, 20f));
        Assert.Equal(1f, Camera.main.orthographicSize);
        Assert.Equal(Color.white, Camera.main.backgroundColor);
        Assert.True(Host.RunUntil(() => Scene() == 0, 10f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Trailer_light_lights_by_itself_shrinks_to_white_shows_the_logo_and_its_keys_toggle_and_wrap()
    {
        Host.LoadScene(Scenes.trailer_scene);
        Transform circulo = Find("Circulo1");
        // The circle lights up with no input within 2.6 s and has 4 children.
        Host.Run(2.6f);
        Assert.True(circulo.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(4, circulo.childCount);
        // Once the circle has shrunk to 0, the next step sets scale_reference to .01 and the
        // camera size to 14.
        Assert.True(Host.RunUntil(() => circulo.localScale.x == 0f, 60f));
        Host.Step();
        Assert.Equal(.01f, SelectorColoresBase.instance.scale_reference, 4);
        Assert.Equal(14f, Camera.main.orthographicSize);
        Text titulo = Find("Titulo").GetComponent<Text>();
        Assert.True(Host.RunUntil(() => titulo.color.a == 1f, 10f));
        Assert.Equal(1f, FondoOpaco.instance.alpha);

        bool fast = CameraController.instance.fast_follow;
        // R flips fast_follow each time it is pressed.
        Host.Press(KeyCode.R);
        Assert.NotEqual(fast, CameraController.instance.fast_follow);
        // L loads the menu at once, with no Run between the press and the check.
        Host.Press(KeyCode.L);
        Assert.Equal(0, Scene());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Beta_end_trigger_fades_out_to_BetaEnd_whose_The_End_fades_before_the_menu_Main_loads()
    {
        Host.LoadScene(Scenes.beta_level);
        Assert.True(Host.RunUntil(Free, 5f));
        Image fondo = Find("fondo_opaco").GetComponent<Image>();
        Host.SetAxis("Horizontal", 1f);
        // Walking right into the end trigger fades the overlay past half within 3 s, and BetaEnd
        // loads within 2 s after that.
        Assert.True(Host.RunUntil(() => fondo.color.a > .5f, 3f));
        Host.SetAxis("Horizontal", 0f);
        Assert.True(Host.RunUntil(() => Scene() == Scenes.beta_end, 2f));
        Text fin = Find("TheEnd").GetComponent<Text>();
        Host.Run(6.5f);
        Assert.Equal(Color.white, Camera.main.backgroundColor);
        // After 6.5 s "The End" is partly faded on a white background and BetaEnd is still active,
        // and the menu follows within 1.5 s.
        Assert.InRange(fin.color.a, .1f, .99f);
        Assert.Equal(Scenes.beta_end, Scene());
        Assert.True(Host.RunUntil(() => Scene() == 0, 1.5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Demo_end_drops_the_kept_camera_fades_its_texts_in_and_out_and_loads_the_menu()
    {
        // The menu is loaded and stepped first so the demo end starts after it; the demo end then
        // has no object named Main Camera.
        Host.LoadScene(0);
        Host.Step();
        Host.LoadScene(Scenes.demo_end);
        Assert.Null(GameObject.Find("Main Camera"));
        Text gracias = Find("Gracias").GetComponent<Text>();
        Image fondo = Find("fondo_opaco").GetComponent<Image>();
        Host.Run(3f);
        // After 3 s the text is fully shown and the overlay is clear; 2 s later the text has faded
        // out, and the menu loads within 1.5 s.
        Assert.Equal(1f, gracias.color.a);
        Assert.Equal(0f, fondo.color.a);
        Host.Run(2f);
        Assert.Equal(0f, gracias.color.a, 2);
        Assert.True(Host.RunUntil(() => Scene() == 0, 1.5f));
        Assert.Empty(Host.errors);
    }
}
