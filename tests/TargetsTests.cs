/*
 * Tests the level pieces: node pairs (MasterTarget) and their compound, the collectible, blocks
 * moved by proximity or by a one-shot trigger, and scripted movers. Start registers a level at
 * build index 3 holding the player and a PuertaInicial at the origin plus the test's own pieces,
 * loads it, and waits until the player is free. puerta keeps that door, so tests can wire pairs to
 * open it. Walk drives the player through Host's horizontal axis until a condition holds, which is
 * how the tests reach the pieces' triggers. The collectible tests also load the overworld at index
 * 2, which gives leaving the level somewhere to go.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J22–J25: node pairs, the collectible, blocks moved by proximity or a one-shot trigger, scripted movers; on a level
// started by the game itself (its PuertaInicial frees the player), run from the player's triggers.
public class TargetsTests : GameTest
{
    /// <summary>
    /// Build indexes of the two scenes; LeaveLevel waits for the active scene to become Overworld.
    /// </summary>
    const int Overworld = 2, Level = 3;
    /// <summary>
    /// Assigned when the level's builder runs, so it is valid only after Start has loaded the
    /// scene.
    /// </summary>
    PuertaGlobal puerta;

    // The level (3) of world 1's overworld (2): the player comes out of its PuertaInicial.
    void Start(Action pieces)
    {
        // pieces runs inside the builder, after the rig, the player and the door, so it can refer
        // to puerta; the objects it makes exist only once the scene has loaded.
        Host.AddScene(Level, "Niveles/1 - Nivel 0", () =>
        {
            Scenes.Rig(Initializer.type.level);
            Scenes.Player(Vector3.zero);
            puerta = Scenes.Door("PuertaInicial", Vector3.zero);
            pieces();
        });
        Host.LoadScene(Level);
        // Every test begins with the player free; a level whose start never frees the player fails
        // here within five seconds.
        Assert.True(Host.RunUntil(Free, 5f));
    }

    static bool Free() { return Personaje.instance.puede_moverse; }

    static Transform player { get { return Personaje.instance.transform; } }

    // The player walks right (or left) until the condition holds, then lets go.
    static void Walk(float direction, Func<bool> until)
    {
        // Holding the axis until the condition holds can overshoot, so the axis is released and
        // half a second is run to let the player settle before the next check.
        Host.SetAxis("Horizontal", direction);
        Assert.True(Host.RunUntil(until, 5f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(.5f);
    }

    /// <summary>
    /// The tests treat a door as open once its FocusController is habilitado.
    /// </summary>
    static bool Open(PuertaGlobal door) { return door.GetComponent<FocusController>().habilitado; }

    // J22
    [Fact]
    public void Taking_both_nodes_of_a_pair_pulls_the_player_onto_them_recolours_moves_its_blocks_and_opens_its_door()
    {
        // The locals are assigned by the lambda when the scene loads, so they stay null until
        // Start returns.
        MasterTarget pair = null;
        MoveOnCompletedZone block = null;
        SolidoGeneral solido = null;
        Start(() =>
        {
            pair = Scenes.NodePair("MasterTarget", new Vector3(4f, 0f), new Vector3(8f, 0f), Scenes.Make<Transform>("Nodos"));
            // The block starts at (6, 6) with a move of (0, 3), which gives the expected (6, 9)
            // once the pair completes.
            block = Scenes.ZoneBlock(new Vector3(6f, 6f), new Vector3(0f, 3f));
            solido = Scenes.Solid(new Vector3(6f, -3f), Vector3.one);
            // color_random is set so that the test can expect the colour of the solid's first
            // child to change when the first node is taken.
            solido.color_random = true;
            pair.onComplete_action = true;
            pair.move_objects = new[] { block };
            pair.abrir_estas_puertas = new[] { puerta };
        });
        Assert.NotNull(pair.target1.GetComponent<SpriteRenderer>().sprite);
        // The first node's sprite is also the second node's Efecto sprite, so both nodes of a pair
        // share one shape.
        Assert.Same(pair.target1.GetComponent<SpriteRenderer>().sprite, pair.target2.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite);
        SpriteRenderer color = solido.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Color antes = color.color;
        Host.Run(3f);
        Walk(1f, () => pair.target1.activado);
        // The player ends exactly on the node at x = 4, not wherever the walk stopped, because
        // taking the node pulls the player onto it.
        Assert.Equal(4f, player.position.x, 3);
        Assert.True(pair.en_foco && !pair.target2.activado);
        Assert.NotEqual(antes, color.color);
        // The indicator at the second node's position is expected to play AudioController's call
        // clip within two seconds.
        OndaIndicador llamada = UnityEngine.Object.FindObjectsOfType<OndaIndicador>().Single(o => o.transform.position == pair.target2.transform.position);
        Assert.True(Host.RunUntil(() => Host.Played(llamada.GetComponent<AudioSource>()).Contains(AudioController.instance.call), 2f));
        Walk(1f, () => pair.puerta_abierta);
        Assert.Equal(8f, player.position.x, 3);
        Assert.True(Host.RunUntil(() => Open(puerta), 10f));
        Assert.Equal(new Vector3(6f, 9f), block.transform.position);
        // After completion, grayscale_value is expected to be 1.
        Assert.Equal(1f, SelectorColoresBase.instance.grayscale_value);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Touching_a_node_of_another_pair_resets_the_half_taken_pair_and_a_pair_without_action_opens_nothing()
    {
        MasterTarget a = null, b = null;
        Start(() =>
        {
            // Walking right touches a's node at 4, then b's node at 8 before a's node at 20, so a
            // must be reset. b completes at 12, but its onComplete_action stays false, so its door
            // stays shut.
            a = Scenes.NodePair("MasterTargetA", new Vector3(4f, 0f), new Vector3(20f, 0f));
            b = Scenes.NodePair("MasterTargetB", new Vector3(8f, 0f), new Vector3(12f, 0f));
            b.abrir_estas_puertas = new[] { puerta };
        });
        Walk(1f, () => a.en_foco);
        Walk(1f, () => b.en_foco);
        Assert.False(a.en_foco || a.target1.activado);
        Walk(1f, () => b.puerta_abierta);
        Host.Run(3f);
        Assert.False(a.puerta_abierta || Open(puerta));
        Assert.True(Free());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_compound_opens_its_door_only_when_all_its_pairs_are_taken()
    {
        MasterTargetCompuesto compuesto = null;
        MasterTarget a = null, b = null;
        Start(() =>
        {
            compuesto = Scenes.Make<MasterTargetCompuesto>("MasterTargetCompuesto");
            // Both pairs are children of the compound, and each has its own action enabled; only
            // the compound holds the door.
            a = Scenes.NodePair("MasterTargetA", new Vector3(4f, 0f), new Vector3(8f, 0f), compuesto.transform);
            b = Scenes.NodePair("MasterTargetB", new Vector3(12f, 0f), new Vector3(16f, 0f), compuesto.transform);
            a.onComplete_action = b.onComplete_action = true;
            compuesto.abrir_estas_puertas = new[] { puerta };
        });
        Walk(1f, () => a.puerta_abierta);
        // Eight seconds after only the first pair is taken, the door is still expected to be
        // closed.
        Host.Run(8f);
        Assert.False(Open(puerta));
        Walk(1f, () => b.puerta_abierta);
        Assert.True(Host.RunUntil(() => Open(puerta), 10f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RestartAll_makes_a_taken_pair_takeable_again_and_the_camera_follows_the_player_again()
    {
        MasterTarget pair = null;
        Start(() => pair = Scenes.NodePair("MasterTarget", new Vector3(4f, 0f), new Vector3(8f, 0f)));
        Walk(1f, () => pair.puerta_abierta);
        // The camera is paused and moved off to x = 30, so the test can check that RestartAll
        // brings the following back.
        CameraController.instance.PauseFollow();
        Camera.main.transform.position = new Vector3(30f, 0f, -15f);
        pair.RestartAll();
        Assert.False(pair.en_foco || pair.puerta_abierta || pair.target1.activado || pair.target2.activado);
        // The player stands at x = 8 after the first take; walking left retakes the pair and ends
        // on the node at x = 4.
        Walk(-1f, () => pair.puerta_abierta);
        Assert.Equal(4f, player.position.x, 3);
        Assert.True(Camera.main.transform.position.x < 15f);

        CameraController.instance.PauseFollow();
        Camera.main.transform.position = new Vector3(30f, 0f, -15f);
        // Invoke calls ReturnCameraTarget by name, so renaming that method fails this check at run
        // time, not at compile time.
        pair.Invoke("ReturnCameraTarget", 0f);
        Host.Run(2f);
        Assert.True(Camera.main.transform.position.x < 15f);
        Assert.Empty(Host.errors);
    }

    // J23: the level of world 1 entered from the overworld by door 0, with the collectible and the wallpaper.
    Coleccionable coleccionable;

    void CollectibleLevel(bool already_taken)
    {
        // The overworld is loaded first, so the level is entered from it; its level door is door
        // 0, at x = 10.
        Host.AddScene(Overworld, "Niveles/1 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            Scenes.Player(Vector3.zero);
            Scenes.InitialDoor(Vector3.zero);
            Scenes.LevelDoor(0, new Vector3(10f, 0f));
        });
        Host.LoadScene(Overworld);
        // Set after the overworld loads and before the level loads, so the level counts as entered
        // through door 0; the exit then expects puertas_estado to be { 1 }.
        ValoresGlobales.instance.id_puerta = 0;
        Start(() =>
        {
            Scenes.Overlay();
            coleccionable = Scenes.Collectible(new Vector3(5f, 0f));
            coleccionable.already_taken = already_taken;
            Scenes.Wallpaper();
        });
    }

    // The level's door opens (as its targets would open it) and the player goes out through it.
    void LeaveLevel()
    {
        // The door is opened directly. From the collectible at x = 5 the player walks left until
        // it is within .3 of the door at the origin, then presses Action to leave.
        puerta.Abrir();
        Walk(-1f, () => Mathf.Abs(player.position.x) < .3f);
        Host.Press("Action");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == Overworld, 5f));
    }

    [Fact]
    public void Touching_the_collectible_shows_the_wallpaper_for_five_seconds_frees_the_player_and_the_exit_counts_it()
    {
        CollectibleLevel(false);
        Camera camera = Camera.main;
        GameObject fondo = GameObject.Find("Fondo");
        Walk(1f, () => !Free());
        // 1 << 12 | 1 << 5 is 4096 + 32 = 4128, so while the wallpaper shows, the camera renders
        // only layers 12 and 5; Fondo is moved to layer 12.
        Assert.True(Host.RunUntil(() => camera.cullingMask == (1 << 12 | 1 << 5), 5f));
        Host.Run(.2f);
        Assert.Equal(5f, player.position.x, 3);
        Assert.Equal((1f, 12), (SelectorColoresBase.instance.scale_reference, fondo.layer));
        Assert.Equal(Color.black, camera.backgroundColor);
        Quaternion giro = Kino.Mirror.instance.transform.rotation;
        // That is 4.5 seconds after the mask switched; the player is still held, and is freed
        // within two more seconds, when the five seconds end.
        Host.Run(4.3f);
        Assert.NotEqual(giro, Kino.Mirror.instance.transform.rotation);
        Assert.False(Free());
        Assert.True(Host.RunUntil(Free, 2f));
        // Afterwards scale_reference drops to .2, Fondo returns to layer 0, and the mask goes back
        // to -1, every layer.
        Assert.Equal((.2f, 0, -1), (SelectorColoresBase.instance.scale_reference, fondo.layer, camera.cullingMask));
        Assert.Equal(Vector3.one, player.localScale);

        LeaveLevel();
        Assert.Equal(1, PlayerPrefs.GetInt("col_count"));
        Assert.Equal(new[] { 1 }, ValoresGlobales.instance.puertas_estado);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_collectible_is_taken_once()
    {
        CollectibleLevel(false);
        // The SoundObject child's source records the taken clip, which is counted below.
        AudioSource source = coleccionable.transform.Find("SoundObject").GetComponent<AudioSource>();
        Walk(1f, () => !Free());
        // Twelve seconds covers the five-second wallpaper and the release of the player.
        Assert.True(Host.RunUntil(Free, 12f));
        Walk(1f, () => player.position.x > 8f);
        // Crossing x = 5 twice more after the first take must not play taken again or hold the
        // player.
        Walk(-1f, () => player.position.x < 2f);
        Assert.True(Free());
        Assert.Single(Host.Played(source), c => c.name == "taken");
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_collectible_already_taken_stays_hidden_and_untouchable_and_the_count_stops_at_six()
    {
        // The count is preset to 6; with already_taken set, leaving the level must leave it at 6.
        PlayerPrefs.SetInt("col_count", 6);
        CollectibleLevel(true);
        Transform shape = coleccionable.transform.Find("Shape");
        Assert.False(shape.GetComponent<MeshRenderer>().enabled);
        Assert.False(coleccionable.transform.Find("Particles").GetComponent<ParticleSystem>().isPlaying);
        Walk(1f, () => player.position.x > 8f);
        Assert.True(Free());
        // The culling mask stays -1 because touching the hidden collectible does not start the
        // wallpaper.
        Assert.Equal(-1, Camera.main.cullingMask);
        LeaveLevel();
        Assert.Equal(6, PlayerPrefs.GetInt("col_count"));
        Assert.Empty(Host.errors);
    }

    // J24
    [Fact]
    public void A_block_slides_away_while_the_player_is_near_and_back_when_it_leaves()
    {
        MoveOnApproach m = null;
        // The block's target starts at (6, 2); with the offset (0, 3) it is expected at (6, 5)
        // once the player passes x = 6, and back at (6, 2) past x = 10.
        Start(() => m = Scenes.ApproachBlock(new Vector3(6f, 0f), new Vector3(6f, 2f), new Vector3(0f, 3f), Personaje.tipo_movimiento.horizontal));
        Walk(1f, () => player.position.x > 6f);
        Assert.Equal(new Vector3(6f, 5f), m.target.position);
        // Exactly one move_on_approach clip plays while the player is near.
        Assert.Single(Host.Played(m.GetComponent<AudioSource>()), c => AudioController.instance.move_on_approach.Contains(c));
        Walk(1f, () => player.position.x > 10f);
        Assert.Equal(new Vector3(6f, 2f), m.target.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_block_stays_when_the_player_comes_in_another_orientation()
    {
        Transform block = null;
        // The block is set for vertical, so walking along x leaves it at (6, 2).
        Start(() => block = Scenes.ApproachBlock(new Vector3(6f, 0f), new Vector3(6f, 2f), new Vector3(0f, 3f), Personaje.tipo_movimiento.vertical).target);
        Walk(1f, () => player.position.x > 6f);
        Assert.Equal(new Vector3(6f, 2f), block.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_one_shot_trigger_moves_its_two_blocks_apart_once()
    {
        MoveObjectOnTrigger m = null;
        // With the offset (0, 2), the positive block goes from (6, 2) to (6, 4) and the negative
        // block from (6, -2) to (6, -4).
        Start(() => m = Scenes.OneShotBlocks(new Vector3(6f, 0f), new Vector3(0f, 2f), new Vector3(6f, 2f), new Vector3(6f, -2f)));
        Walk(1f, () => player.position.x > 6f);
        Assert.Equal((new Vector3(6f, 4f), new Vector3(6f, -4f)), (m.traslado_pos.position, m.traslado_neg.position));
        // The trigger's collider is disabled once it fires, which is why walking back across x = 6
        // leaves both blocks where they are.
        Assert.False(m.GetComponent<BoxCollider2D>().enabled);
        Assert.Single(Host.Played(m.GetComponent<AudioSource>()), c => AudioController.instance.open_zone.Contains(c));
        Walk(-1f, () => player.position.x < 2f);
        Walk(1f, () => player.position.x > 8f);
        Assert.Equal((new Vector3(6f, 4f), new Vector3(6f, -4f)), (m.traslado_pos.position, m.traslado_neg.position));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void In_the_final_level_a_one_shot_trigger_with_shake_raises_the_high_pass_punches_the_camera_and_moves_a_lone_block()
    {
        MoveObjectOnTrigger m = null;
        Start(() =>
        {
            ControlLuz luz = Scenes.Make<ControlLuz>("Luz"); // the final level's light: four circles and the darkness
            for (int i = 0; i < 4; i++) Scenes.Make<SpriteRenderer>("Circulo" + i, luz.transform);
            Scenes.Make<MeshRenderer>("Oscuridad", luz.transform);
            // No negative block is given, so only traslado_pos moves, from (6, 2) to (6, 4).
            m = Scenes.OneShotBlocks(new Vector3(6f, 0f), new Vector3(0f, 2f), new Vector3(6f, 2f), null);
            m.duracion_shake = 1f;
        });
        Host.SetAxis("Horizontal", 1f);
        // The camera's z angle leaving 0 marks the shake punch, which is reached within three
        // seconds of walking.
        Assert.True(Host.RunUntil(() => Camera.main.transform.eulerAngles.z != 0f, 3f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(1.5f);
        float cutoff;
        AudioController.instance.mixer_layers.audioMixer.GetFloat("param_cutoff_high_layers", out cutoff);
        // The high-layers cutoff is read from the mixer 1.5 seconds after walking stops; 10 + 990
        // / 23 is about 53.04, compared to two decimals.
        Assert.Equal(10f + 990f / 23f, cutoff, 2);
        Assert.Equal(new Vector3(6f, 4f), m.traslado_pos.position);
        Assert.Single(Host.Played(m.GetComponent<AudioSource>()), c => AudioController.instance.open_last_zone.Contains(c));
        Assert.Empty(Host.errors);
    }

    // J25
    [Fact]
    public void The_other_character_walks_its_points_back_and_forth_with_its_loop_sound_following_its_speed()
    {
        MoveOtherPlayer m = null;
        // The points run (0, 5) to (5, 5) to (5, 10); looping is on, and the loop sound must
        // already be playing when the level starts.
        Start(() => m = Scenes.OtherPlayer(true, new[] { new Vector3(0f, 5f), new Vector3(5f, 5f), new Vector3(5f, 10f) }));
        AudioSource sound = m.other.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying && sound.loop);
        Assert.True(Host.RunUntil(() => m.other.position.y > 5.5f, 3f));
        // On the upward leg (y above 5.5) the volume is 1; two frames after the mover reaches y =
        // 10 it is 0.
        Assert.Equal(1f, sound.volume, 2);
        Assert.True(Host.RunUntil(() => m.other.position.y > 9.999f, 3f));
        Host.Step(2);
        Assert.Equal(0f, sound.volume);
        // The mover then walks the points back down to x = 0 and returns to y = 10.
        Assert.True(Host.RunUntil(() => m.other.position.x < .001f, 5f));
        Assert.True(Host.RunUntil(() => m.other.position.y > 9.999f, 5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Without_loop_the_other_character_stops_at_the_end_of_its_path_and_the_calls_switch_or_turn_its_path()
    {
        MoveOtherPlayer m = null;
        Start(() => m = Scenes.OtherPlayer(false, new[] { Vector3.zero, new Vector3(4f, 0f) }, new[] { new Vector3(4f, 0f), new Vector3(4f, 4f) }));
        // At the start of a path Decrease switches to the one before (the first to the last), at the end of a path Increase
        // to the next; elsewhere either turns the walk back.
        var calls = new (Action, Vector3)[] { (() => { m.DecreaseParentIndex(); m.DecreaseParentIndex(); }, new Vector3(4f, 0f)),
            (m.IncreaseParentIndex, new Vector3(4f, 4f)), (m.DecreaseParentIndex, new Vector3(4f, 0f)), (m.IncreaseParentIndex, new Vector3(4f, 4f)),
            (m.IncreaseParentIndex, new Vector3(4f, 0f)) };
        // Each step makes its calls, restarts the mover with Play, and after two seconds expects
        // it stopped within .001 of the listed point; the position string is the failure message.
        foreach (var (call, end) in calls)
        {
            call();
            m.Play();
            Host.Run(2f);
            Assert.True(m.stop && Vector3.Distance(end, m.other.position) < 1e-3f, m.other.position.ToString());
        }
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_platform_cycles_through_its_positions_a_second_each()
    {
        MovimientoPlataforma plataforma = null;
        Start(() =>
        {
            // The platform is a solid at the origin; the test expects it to reach positions[0]
            // within 3.1 seconds.
            plataforma = Scenes.Add<MovimientoPlataforma>(Scenes.Solid(Vector3.zero, Vector3.one, "Plataforma").gameObject);
            plataforma.posiciones = new[] { new Vector3(0f, 4f), new Vector3(4f, 4f), new Vector3(4f, 0f) };
        });
        Func<Vector3, bool> at = p => Vector3.Distance(p, plataforma.transform.position) < 1e-3f;
        Assert.True(Host.RunUntil(() => at(plataforma.posiciones[0]), 3.1f));
        // Each later position must be reached within 1.05 seconds, and the order 1, 2, 0 checks
        // that the cycle wraps back to the first.
        foreach (int i in new[] { 1, 2, 0 }) Assert.True(Host.RunUntil(() => at(plataforma.posiciones[i]), 1.05f));
        Assert.Empty(Host.errors);
    }
}
