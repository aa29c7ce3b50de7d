/*
 * Exercises player movement, jump-through, the error feedback, freeze counting, and the tutorial,
 * input-label and hint triggers on small levels built by each fact. Input is simulated by setting
 * axes or pressing buttons on the host and stepping frames. The facts then check positions, sounds
 * played, indicator alpha and the saved tutorial state. The field p is only valid after Level has
 * built the scene, since it is read from Personaje.instance at that point.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J10 player movement and jump-through, J09 tutorial prompts and hints.
public class PlayerTests : GameTest
{
    Personaje p;

    /// <summary>
    /// Builds the level through GameTest.Level, then points p at the player of the new scene.
    /// </summary>
    void Level(Action build)
    {
        GameTest.Level(build);
        p = Personaje.instance;
    }

    /// <summary>
    /// Creates a named box collider on the given layer at a world position; the stopper in the
    /// movement fact uses layer 16.
    /// </summary>
    static BoxCollider2D Box(string name, Vector3 position, int layer, bool trigger = false)
    {
        BoxCollider2D b = Scenes.Make<BoxCollider2D>(name, null, layer);
        b.transform.position = position;
        b.isTrigger = trigger;
        return b;
    }

    // Holds an axis for some frames, then lets it go for one.
    static void Hold(string axis, float value, int frames)
    {
        Host.SetAxis(axis, value);
        Host.Step(frames);
        Host.SetAxis(axis, 0f);
        Host.Step();
    }

    // Presses a button for a frame and lets it go for one, so the next press is a new one.
    static void Press(string button)
    {
        Host.Press(button);
        Host.Step();
    }

    /// <summary>
    /// Passes when the two points are within 0.001 of each other; the failure message shows only x
    /// and y.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, string.Format("({0}, {1}) != ({2}, {3})", expected.x, expected.y, actual.x, actual.y));
    }

    /// <summary>
    /// Alpha of the named indicator sprite under the indicators' singleton; 1 means shown and 0
    /// means hidden.
    /// </summary>
    static float Alpha(string indicador)
    {
        return ControlIndicadores.instance.transform.Find(indicador).GetComponent<SpriteRenderer>().color.a;
    }

    /// <summary>
    /// The first AudioSource carries the jump and error sounds; the second one's volume follows
    /// walking, as the movement fact checks.
    /// </summary>
    AudioSource Source { get { return p.GetComponents<AudioSource>()[0]; } }

    [Fact]
    public void Horizontal_moves_the_player_ramping_up_snaps_on_release_and_stops_at_a_solid_or_a_stopper()
    {
        Level(() =>
        {
            Scenes.Solid(new Vector3(6f, 0f, 0f), Vector3.one);
            Box("Stopper", new Vector3(-3f, 0f, 0f), 16);
        });

        Host.SetAxis("Horizontal", 1f);
        Host.Step(3);
        // Three frames at full axis reach x = .3, and releasing snaps the player to .5.
        Assert.Equal(.3f, p.transform.position.x, 3);
        Host.SetAxis("Horizontal", 0f);
        Host.Step();
        Assert.Equal(.5f, p.transform.position.x, 4);

        Host.SetAxis("Horizontal", 1f);
        Host.Step(8);
        // After eight frames of walking the second AudioSource is at full volume.
        Assert.Equal(1f, p.GetComponents<AudioSource>()[1].volume, 3);
        Host.Step(30);
        // The solid centred at x = 6 with size 1 stops the player at 5; z is the player's depth of
        // -2.
        Assert.Equal(new Vector3(5f, 0f, -2f), p.transform.position);
        // The first child's line ends at 5.5, the solid's near face (6 − .5).
        Assert.Equal(5.5f, p.transform.GetChild(0).GetComponent<LineRenderer>().GetPosition(1).x, 3);

        Hold("Horizontal", -1f, 60);
        // Sixty frames to the left end exactly at the stopper's x of -3.
        Assert.Equal(new Vector3(-3f, 0f, -2f), p.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Vertical_jumps_two_units_through_a_one_unit_solid_up_and_down_showing_the_indicators()
    {
        // A 5-unit-wide, 1-unit-high solid centred at y = 1 sits between y = 0 and y = 2, the
        // spots a two-unit jump moves between.
        Level(() => Scenes.Solid(new Vector3(0f, 1f, 0f), new Vector3(5f, 1f, 1f)));
        Host.Run(.3f);
        // Only the upper indicator shows while a jump is possible upward.
        Assert.Equal(1f, Alpha("indicador_superior"), 3);
        Assert.Equal(0f, Alpha("indicador_inferior"), 3);

        // One frame of Vertical starts the jump, and .5 s later it has landed with the player free
        // to move again.
        Hold("Vertical", 1f, 1);
        Host.Run(.5f);
        Assert.Equal(new Vector3(0f, 2f, -2f), p.transform.position);
        Assert.Single(Host.Played(Source));
        Assert.True(p.puede_moverse);

        Host.Run(.5f);
        Assert.Equal(1f, Alpha("indicador_inferior"), 3);
        Hold("Vertical", -1f, 1);
        Host.Run(.5f);
        Assert.Equal(new Vector3(0f, 0f, -2f), p.transform.position);
        Assert.Equal(2, Host.Played(Source).Count);
        // The downward jump plays a different clip from the upward one.
        Assert.NotEqual(Host.Played(Source)[0], Host.Played(Source)[1]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Vertical_does_nothing_when_the_far_side_is_occupied_or_there_is_no_solid_to_jump_through()
    {
        Level(() =>
        {
            // Solids stacked at y = 1 and y = 2 block the landing spot above, and there is no
            // solid below to jump through.
            Scenes.Solid(new Vector3(0f, 1f, 0f), Vector3.one);
            Scenes.Solid(new Vector3(0f, 2f, 0f), Vector3.one);
        });
        Hold("Vertical", 1f, 1);
        Hold("Vertical", -1f, 1);
        Host.Run(.5f);
        Assert.Equal(new Vector3(0f, 0f, -2f), p.transform.position);
        Assert.Equal(0f, Alpha("indicador_superior"), 3);
        Assert.Equal(0f, Alpha("indicador_inferior"), 3);
        Assert.Empty(Host.Played(Source));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Action_outside_any_trigger_gives_the_error_feedback_once_at_a_time_and_not_inside_a_trigger_or_paused()
    {
        Level(() => { });
        AudioClip error = AudioController.instance.error;
        Transform particulas = p.transform.GetChild(1);
        // Right at the start position, Action gives no feedback.
        Press("Action");
        Assert.Empty(Host.Played(Source));

        Hold("Horizontal", 1f, 10);
        // Two quick presses away from any trigger play the error clip once and shrink the
        // particles child; within a second it is back to scale 1.
        Press("Action");
        Press("Action");
        Assert.Equal(new[] { error }, Host.Played(Source));
        Assert.True(particulas.localScale.x < 1f);

        Host.Run(1f);
        Assert.Equal(1f, particulas.localScale.x, 3);
        // While paused, Action plays nothing; once unpaused, it plays the error again.
        Controlador.instance.on_pause = true;
        Press("Action");
        Assert.Single(Host.Played(Source));
        Controlador.instance.on_pause = false;
        Press("Action");
        Assert.Equal(2, Host.Played(Source).Count);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void In_vertical_orientation_the_player_moves_and_jumps_along_the_other_axis()
    {
        Level(() => Scenes.Solid(new Vector3(-1f, 0f, 0f), new Vector3(1f, 5f, 1f)));
        // RotarCamara returns the new orientation at once. The turn to 90° has finished after .6
        // s.
        Assert.Equal(Personaje.tipo_movimiento.vertical, p.RotarCamara(.5f));
        Host.Run(.6f);
        Assert.Equal(Personaje.tipo_movimiento.vertical, p.tipo_actual);
        Assert.Equal(90f, p.transform.eulerAngles.z, 3);

        Host.SetAxis("Horizontal", 1f);
        Host.Step(3);
        // The Horizontal axis now moves the player along +y, reaching .3 after three frames.
        Near(new Vector3(0f, .3f, -2f), p.transform.position);
        Host.SetAxis("Horizontal", 0f);
        Hold("Vertical", 1f, 1);
        Host.Run(.5f);
        // The jump goes along -x through the solid at x = -1, landing at x = -2. y has snapped
        // from .3 to .5.
        Near(new Vector3(-2f, .5f, -2f), p.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PuedeMoverse_and_NoPuedeMoverse_count_the_reasons_for_being_frozen()
    {
        Level(() => { });
        // Two freezes and one release leave one reason counted, so the player stays at x = 0.
        p.NoPuedeMoverse();
        p.NoPuedeMoverse();
        p.PuedeMoverse();
        Hold("Horizontal", 1f, 5);
        Assert.False(p.puede_moverse);
        Assert.Equal(0f, p.transform.position.x);

        // The second release clears the last reason and walking works again.
        p.PuedeMoverse();
        Hold("Horizontal", 1f, 5);
        Assert.True(p.transform.position.x > 0f);

        // Console output is redirected to capture the message and restored in finally, so later
        // facts keep the real console.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { p.PuedeMoverse(); }
        finally { Console.SetOut(console); }
        Assert.Contains("ERROR COD 001", log.ToString());
        // An extra release prints ERROR COD 001 and still decrements the count, to -1.
        Assert.Equal(-1, p.amount_razones_bloqueo);
        Assert.Empty(Host.errors);
    }

    // J09: the tutorial's canvas group and its text, as in the level's interface.
    static CanvasGroup InterfaceTutorial()
    {
        // Starts at alpha 0 so showing can be observed. The text is its first child, which the
        // show fact reads by index.
        CanvasGroup grupo = Scenes.Make<CanvasGroup>("Interface Tutorial");
        grupo.alpha = 0f;
        Scenes.Make<Text>("Texto", grupo.transform);
        return grupo;
    }

    /// <summary>
    /// A 2×2 trigger on layer 0 centred at the position, carrying a tutorial with the given index.
    /// </summary>
    static Tutorial Tutorial(Vector3 position, int index)
    {
        BoxCollider2D trigger = Box("Tutorial", position, 0, true);
        trigger.size = new Vector2(2f, 2f);
        Tutorial t = Scenes.Add<Tutorial>(trigger.gameObject);
        t.tuto_index = index;
        return t;
    }

    [Fact]
    public void Tutorial_shows_while_the_player_is_in_its_trigger_and_Action_marks_it_done()
    {
        CanvasGroup grupo = null;
        Level(() =>
        {
            grupo = InterfaceTutorial();
            // The trigger spans x from 3 to 5, and the solid at 6 stops the player at 5, so
            // walking right ends on the zone.
            Tutorial(new Vector3(4f, 0f, 0f), 2);
            Scenes.Solid(new Vector3(6f, 0f, 0f), Vector3.one);
        });
        Assert.Equal(0f, grupo.alpha);
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Assert.Equal(1f, grupo.alpha, 3);
        Assert.Equal(Color.black, grupo.transform.GetChild(0).GetComponent<Text>().color);
        // Twenty frames to the left leave the zone, and the prompt fades out within .6 s.
        Hold("Horizontal", -1f, 20);
        Host.Run(.6f);
        Assert.Equal(0f, grupo.alpha, 3);
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Assert.Equal(1f, grupo.alpha, 3);

        // Action inside the zone marks tutorial 2 done and hides the prompt.
        Press("Action");
        Host.Run(.6f);
        Assert.Equal(1, ValoresGlobales.instance.tutoriales_estado[2]);
        Assert.Equal(0f, grupo.alpha, 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Tutorial_ignores_Action_while_paused_and_once_done_does_not_show_again()
    {
        CanvasGroup grupo = null;
        Level(() =>
        {
            grupo = InterfaceTutorial();
            // Placed at the origin, so the player starts inside it and it shows without any time
            // passing.
            Tutorial(Vector3.zero, 0);
        });
        Assert.Equal(1f, grupo.alpha, 3);
        Controlador.instance.on_pause = true;
        Press("Action");
        Assert.Equal(0, ValoresGlobales.instance.tutoriales_estado[0]);
        Controlador.instance.on_pause = false;
        Press("Action");
        Assert.Equal(1, ValoresGlobales.instance.tutoriales_estado[0]);

        // In scene 3 the tutorial ends disabled and hidden. Load returning true with entry 0 still
        // 1 shows that the done mark reached the save file.
        Host.LoadScene(3);
        Tutorial t = UnityEngine.Object.FindObjectOfType<Tutorial>();
        grupo = GameObject.Find("Interface Tutorial").GetComponent<CanvasGroup>();
        Host.Run(1f);
        Assert.False(t.enabled);
        Assert.False(t.is_showing);
        Assert.Equal(0f, grupo.alpha);
        Assert.True(ValoresGlobales.instance.Load());
        Assert.Equal(1, ValoresGlobales.instance.tutoriales_estado[0]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Input_label_reads_PRESS_A_with_a_named_joystick_else_PRESS_SPACE()
    {
        Text label = null;
        Host.AddScene(0, "Niveles/0 - Main", () =>
        {
            Scenes.Rig(Initializer.type.menu);
            label = Scenes.Make<Text>("PressLabel");
            Scenes.Add<CheckInputType>(label.gameObject);
        });
        Host.LoadScene(0);
        // With no joystick name the label reads PRESS SPACE. A non-empty name switches it to PRESS
        // A on the next frame, and an empty name switches it back.
        Host.Step();
        Assert.Equal("PRESS SPACE", label.text);
        Host.SetJoystickNames("Xbox Controller");
        Host.Step();
        Assert.Equal("PRESS A", label.text);
        Host.SetJoystickNames("");
        Host.Step();
        Assert.Equal("PRESS SPACE", label.text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Hint_text_fades_in_while_the_player_is_inside_and_out_after_and_only_once()
    {
        Text texto = null;
        SpriteRenderer zona = null;
        Level(() =>
        {
            zona = Scenes.Make<SpriteRenderer>("TriggerTexto");
            zona.transform.position = new Vector3(4f, 0f, 0f);
            BoxCollider2D trigger = Scenes.Add<BoxCollider2D>(zona.gameObject);
            trigger.isTrigger = true;
            trigger.size = new Vector2(2f, 2f);
            texto = Scenes.Make<Text>("Texto");
            texto.color = new Color(0f, 0f, 0f, 0f);
            // The hint's text starts fully transparent, and the zone's sprite is disabled by the
            // time the level is running.
            Scenes.Add<TriggerTexto>(zona.gameObject).texto = texto;
            Scenes.Solid(new Vector3(6f, 0f, 0f), Vector3.one);
        });
        Assert.False(zona.enabled);
        Hold("Horizontal", 1f, 30);
        Host.Run(.5f);
        // Half a second after entering, the text is partly faded in; after one second it is fully
        // opaque.
        Assert.InRange(texto.color.a, .5f, .99f);
        Host.Run(.5f);
        Assert.True(texto.color.a >= 1f);

        Hold("Horizontal", -1f, 20);
        Host.Run(1.2f);
        // Leaving fades it out within 1.2 s, and entering again does not bring it back.
        Assert.True(texto.color.a <= 0f);
        Hold("Horizontal", 1f, 30);
        Host.Run(1f);
        Assert.True(texto.color.a <= 0f);
        Assert.Empty(Host.errors);
    }
}
