/*
 * Drives the overworld, level, key, zone and hole scenes through the simulated Host and checks
 * where the player ends up, what changes in the progress arrays on ValoresGlobales, and which
 * sounds and colours result. World and ZoneWorld register scene builders. These builders fill the
 * fields inicial, puerta0, puerta1, puerta_nivel, zona, bloque and puerta2 only when their scene
 * loads, so a test must call World or ZoneWorld before loading scene 2 and may read those fields
 * only afterwards. The helpers teleport the player, press Action and wait with RunUntil, and every
 * wait is wrapped in Assert.True so a timeout fails the test. Each test ends by checking
 * Host.errors: most expect it empty, and one expects a single load error.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Doors, door keys, world completion, zones and holes (jobs.md J12–J16).
public class DoorsTests : GameTest
{
    /// <summary>
    /// Set by the scene builders, so after a scene is loaded again they refer to that load's
    /// objects, not the earlier ones.
    /// </summary>
    PuertaGlobal inicial, puerta0, puerta1, puerta_nivel;
    /// <summary>
    /// Parent of the level doors; ZoneWorld adds puerta2 under it too.
    /// </summary>
    Transform puertas;

    // World 1 (jobs.md R4; the menu and the limbo, 0 and 1, come with Scenes.Init): the overworld at 2 with its initial door and doors 0 and 1 to levels 3 and 4.
    void World(Action more = null)
    {
        // The callback runs on each load of scene 2; more runs last so that extra objects can
        // refer to the doors already made.
        Host.AddScene(2, "Niveles/1 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            Scenes.Player(Vector3.zero);
            inicial = Scenes.InitialDoor(Vector3.zero);
            puertas = Scenes.Make<Transform>("Puertas");
            puerta0 = Scenes.LevelDoor(0, new Vector3(10f, 0f), puertas);
            puerta1 = Scenes.LevelDoor(1, new Vector3(-10f, 0f), puertas);
            if (more != null) more();
        });
        // Scenes 3 and 4 share the Level builder, and the tests show door 0 leading to 3 and door
        // 1 to 4; i = 3 gives the path "Niveles/1 - Nivel 0".
        for (int i = 3; i <= 4; i++) Host.AddScene(i, "Niveles/1 - Nivel " + (i - 3), Level);
    }

    void Level()
    {
        Scenes.Rig(Initializer.type.level);
        Scenes.Player(Vector3.zero);
        puerta_nivel = Scenes.Door("PuertaInicial", new Vector3(-5f, 0f));
    }

    // The overworld as a level's door leaves it: the player comes back through a door, with the doors and keys done so far.
    void Returned(int door, int[] puertas_estado, int[] triggers_estado = null)
    {
        // The first load makes ValoresGlobales.instance available to write to, and the second load
        // builds the overworld from the door and states written in between.
        Host.LoadScene(2);
        // The door the player comes back through; entering puerta1 sets it to 1 in the first test.
        ValoresGlobales.instance.id_puerta = door;
        ValoresGlobales.instance.puertas_estado = puertas_estado;
        if (triggers_estado != null) ValoresGlobales.instance.triggers_estado = triggers_estado;
        Host.LoadScene(2);
    }

    /// <summary>
    /// Used as the RunUntil condition for waiting out door and intro sequences that hold the player
    /// still.
    /// </summary>
    static bool Free() { return Personaje.instance && Personaje.instance.puede_moverse; }

    static int Scene() { return SceneManager.GetActiveScene().buildIndex; }

    /// <summary>
    /// Stepping twice lets the scene react to the teleport, such as a door playing its touch sound,
    /// before the caller checks anything.
    /// </summary>
    static void MoveTo(Vector3 position)
    {
        Personaje.instance.transform.position = position;
        Host.Step(2);
    }

    // The player stands at a door and presses Action.
    static void Enter(PuertaGlobal door)
    {
        MoveTo(door.transform.position);
        Host.Press("Action");
    }

    /// <summary>
    /// Door openness is read from FocusController.habilitado, which Abrir and AbrirDiscrete set and
    /// Cerrar clears in the tests below.
    /// </summary>
    static bool Open(PuertaGlobal door) { return door.GetComponent<FocusController>().habilitado; }

    [Fact]
    public void Door_exit_frees_the_player_Action_at_an_open_door_enters_its_level_and_the_level_door_returns_it_done()
    {
        World();
        Host.LoadScene(2);
        Assert.True(Host.RunUntil(Free, 5f));
        puerta1.Abrir();
        Host.Run(1f);
        MoveTo(puerta1.transform.position);
        // The touch sound plays on arrival at the door, before Action is pressed.
        Assert.Contains(AudioController.instance.personaje_toca_puerta, Host.Played(puerta1.GetComponent<AudioSource>()));
        Host.Press("Action");
        Assert.True(Host.RunUntil(() => Scene() == 4, 4f));
        Assert.Equal(1, ValoresGlobales.instance.id_puerta);
        Assert.True(Host.RunUntil(Free, 5f));

        puerta_nivel.Abrir();
        Host.Run(1f);
        Enter(puerta_nivel);
        Assert.True(Host.RunUntil(() => Scene() == 2, 4f));
        // Returning from door 1's level marks slot 1 done, so the array goes from its initial
        // state to { 0, 1 }.
        Assert.Equal(new[] { 0, 1 }, ValoresGlobales.instance.puertas_estado);
        Assert.Empty(Host.errors);
    }

    /// <summary>
    /// Three presses that must do nothing, then one that works: a closed door, an open door with
    /// the player 2 units off its centre, and an open door while paused.
    /// </summary>
    [Fact]
    public void Action_is_ignored_at_a_closed_door_two_units_away_or_in_pause()
    {
        World();
        Host.LoadScene(2);
        Assert.True(Host.RunUntil(Free, 5f));
        Enter(puerta0);
        Host.Run(4f);
        // Enlarging the collider keeps the player inside the trigger at 2 units off, so the
        // ignored press shows a distance limit rather than a lack of contact.
        puerta0.GetComponent<BoxCollider2D>().size = new Vector2(6f, 6f);
        puerta0.Abrir();
        Host.Run(1f);
        MoveTo(puerta0.transform.position + Vector3.right * 2f);
        Host.Press("Action");
        Host.Run(4f);
        Controlador.instance.on_pause = true;
        Enter(puerta0);
        Host.Run(4f);
        Assert.Equal(2, Scene());
        Assert.True(Free());

        // Unpausing and pressing at the same door shows that the earlier refusals came from pause
        // and distance, not from the door itself.
        Controlador.instance.on_pause = false;
        Enter(puerta0);
        Assert.True(Host.RunUntil(() => Scene() == 3, 4f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Abrir_AbrirDiscrete_Cerrar_and_SalirDiscrete_open_and_close_a_door_and_a_second_Abrir_does_nothing()
    {
        World();
        Host.LoadScene(2);
        Assert.True(Host.RunUntil(Free, 5f));
        AudioSource source = puerta0.GetComponent<AudioSource>();
        GameObject back = puerta0.transform.Find("BackPuerta").gameObject;
        puerta0.AbrirDiscrete();
        Host.Run(1f);
        Assert.True(Open(puerta0) && back.activeSelf);
        puerta0.Cerrar();
        Host.Run(1f);
        Assert.False(Open(puerta0) || back.activeSelf);
        // Cerrar tints the first detail grey at .75 on each channel.
        Assert.Equal(new Color(.75f, .75f, .75f), puerta0.detalles[0].GetComponent<SpriteRenderer>().color);

        puerta0.Abrir();
        Host.Run(1f);
        puerta0.Abrir();
        Host.Run(1f);
        Assert.True(Open(puerta0) && back.activeSelf);
        // Only one open_exit_puerta play over the whole test, so neither AbrirDiscrete nor the
        // second Abrir on an already open door played it.
        Assert.Single(Host.Played(source), AudioController.instance.open_exit_puerta);
        // Checked with no Run afterwards, so SalirDiscrete hides the back and makes the sprite
        // transparent at once.
        puerta0.SalirDiscrete();
        Assert.False(back.activeSelf);
        Assert.Equal(0f, puerta0.sprite_puerta.color.a);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_initial_door_of_world_2_in_a_demo_marks_world_2_done_and_leads_to_the_demo_end()
    {
        // Scene 8 stands for the demo's end and needs only the rig.
        Host.AddScene(8, "Niveles/Demo End", () => Scenes.Rig(Initializer.type.none));
        Host.AddScene(9, "Niveles/2 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            UnityEngine.Object.FindObjectOfType<ValoresGlobales>().is_demo = true;
            Scenes.Player(Vector3.zero);
            inicial = Scenes.InitialDoor(Vector3.zero);
        });
        Host.LoadScene(9);
        Assert.True(Host.RunUntil(Free, 5f));
        inicial.Abrir();
        Host.Run(1f);
        Enter(inicial);
        Assert.True(Host.RunUntil(() => Scene() == 8, 5f));
        // Slot 1 of global_estado is set here for world 2, while world 1's slot stays 0.
        Assert.Equal(new[] { 0, 1, 0, 0 }, ValoresGlobales.instance.global_estado);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_limbo_door_leads_to_its_world()
    {
        Host.AddScene(16, "Niveles/3 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            Scenes.Player(Vector3.zero);
            Scenes.InitialDoor(Vector3.zero);
        });
        // Scene 0 is stepped once before the limbo at 1 loads; the long timeout covers the limbo's
        // opening before the player is free.
        Host.LoadScene(0);
        Host.Step();
        Host.LoadScene(1);
        Assert.True(Host.RunUntil(Free, 60f));
        // The limbo object named Puerta2 is the door expected to load world 3's overworld at scene
        // 16.
        PuertaGlobal puerta = GameObject.Find("Puerta2").GetComponent<PuertaGlobal>();
        puerta.Abrir();
        Host.Run(1f);
        Enter(puerta);
        Assert.True(Host.RunUntil(() => Scene() == 16, 5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_level_started_on_its_own_has_no_door_to_mark_done()
    {
        World();
        Host.LoadScene(3);
        Assert.True(Host.RunUntil(Free, 5f));
        puerta_nivel.Abrir();
        Host.Run(1f);
        Enter(puerta_nivel);
        Host.Run(4f);
        // Without arriving through an overworld door, the level's exit asks for scene -1, and this
        // load error is the only one logged.
        Assert.Equal(new[] { "Scene '-1' couldn't be loaded because it has not been added to the build settings" }, Host.errors);
    }

    [Fact]
    public void A_key_drifts_to_its_door_while_touched_opens_it_and_is_gone_next_time()
    {
        PuertaTrigger key = null;
        // The key is 3 units past puerta0; moving to x = 13 puts the player on it.
        World(() => key = Scenes.Key(puerta0, new Vector3(16f, 0f)));
        Host.LoadScene(2);
        Assert.True(Host.RunUntil(Free, 5f));
        MoveTo(new Vector3(13f, 0f));
        // Touching the first key writes 1 into slot 0 of triggers_estado.
        Assert.True(Host.RunUntil(() => ValoresGlobales.instance.triggers_estado[0] == 1, 5f));
        // Once touched, the key is reparented under the door's _puerta and then drifts to the
        // door's x, to one decimal.
        Assert.Equal(puerta0._puerta, key.transform.parent);
        Assert.True(Host.RunUntil(() => Free() && Open(puerta0), 5f));
        Assert.Equal(puerta0.transform.position.x, key.transform.position.x, 1);
        AudioSource source = key.GetComponent<AudioSource>();
        int touches = Host.Played(source).Count;
        // Leaving and touching again adds no sound, so a used key ignores further touches.
        MoveTo(new Vector3(30f, 0f));
        Host.Run(3f);
        MoveTo(new Vector3(13f, 0f));
        Assert.Equal(touches, Host.Played(source).Count);

        // After a reload, the builder makes a new key from the saved trigger state and it starts
        // inactive.
        Host.LoadScene(2);
        Host.Step();
        Assert.False(key.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_key_in_a_level_has_no_way_to_a_door_and_stays_where_it_is()
    {
        PuertaTrigger key = null;
        Host.AddScene(3, "Niveles/1 - Nivel 0", () => { Level(); key = Scenes.Key(puerta_nivel, new Vector3(4f, 0f)); });
        Host.LoadScene(3);
        Assert.True(Host.RunUntil(Free, 5f));
        MoveTo(new Vector3(4f, 0f));
        Host.Run(1f);
        // In a level the key is never moved, so its position stays exactly where it was built.
        Assert.Equal(new Vector3(4f, 0f), key.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_key_sounds_on_touch_at_most_every_two_seconds()
    {
        PuertaTrigger key = null;
        // The key is placed at x = 60, far from every door, so only its touch behaviour is
        // measured.
        World(() => key = Scenes.Key(puerta0, new Vector3(60f, 0f), 1f));
        Host.LoadScene(2);
        Assert.True(Host.RunUntil(Free, 5f));
        AudioSource source = key.GetComponent<AudioSource>();
        int[] touches = new int[3];
        for (int i = 0; i < 3; i++)
        {
            MoveTo(key.transform.position);
            // Counts only the trigger_touch clips on the key's source.
            touches[i] = Host.Played(source).Count(c => AudioController.instance.trigger_touch.Contains(c));
            MoveTo(Vector3.zero);
            // Trace: the first touch sounds (1). The second touch comes about .5 s later and is
            // silent (still 1). The third comes about 2.5 s after the first and sounds again (2).
            Host.Run(i == 0 ? .5f : 2f);
        }
        Assert.Equal(new[] { 1, 1, 2 }, touches);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Coming_back_with_every_door_done_draws_the_line_colours_the_world_and_opens_the_initial_door()
    {
        SolidoGeneral solido = null;
        World(() => solido = Scenes.Solid(new Vector3(0f, -3f), Vector3.one));
        // Both doors are done, and the player comes back through door 0.
        Returned(0, new[] { 1, 1 });
        Assert.True(Host.RunUntil(Free, 40f));
        // An indicator under puerta0's indicator container is scaled to half size once every door
        // is done.
        Assert.Equal(Vector3.one * .5f, puerta0.contenedor_indicadores.transform.GetChild(0).GetChild(2).GetChild(0).localScale);
        // The world turns fully to grayscale value 1, and the solid's first child is recoloured
        // red.
        Assert.Equal(1f, SelectorColoresBase.instance.grayscale_value);
        Assert.Equal(new Color(.9f, .3f, .3f), solido.transform.GetChild(0).GetComponent<SpriteRenderer>().color);
        Enter(inicial);
        Assert.True(Host.RunUntil(() => Scene() == 1, 5f));
        // Using the initial door now leads to the limbo at scene 1 and marks world 1 done in slot
        // 0 of global_estado.
        Assert.Equal(new[] { 1, 0, 0, 0 }, ValoresGlobales.instance.global_estado);
        Assert.Empty(Host.errors);
    }

    /// <summary>
    /// Set by ZoneWorld's builder, in the same way as the fields above.
    /// </summary>
    ControlZona zona;
    MoveOnCompletedZone bloque;
    PuertaGlobal puerta2;

    // Zone 0 holds doors 0 and 1, each with its key; when both are done its block slides up and door 2 opens.
    void ZoneWorld()
    {
        World(() =>
        {
            zona = Scenes.Zone(0, new Vector3(20f, 0f));
            // The zone's doors are placed under its transform, so zone 0 holds doors 0 and 1.
            puerta0.transform.parent = puerta1.transform.parent = zona.transform;
            Scenes.Key(puerta0, new Vector3(14f, 0f));
            Scenes.Key(puerta1, new Vector3(-14f, 0f));
            puerta2 = Scenes.LevelDoor(2, new Vector3(20f, 10f), puertas);
            // The block starts at y = 4 with an offset of 3 and finishes at y = 7 in the tests
            // below.
            bloque = Scenes.ZoneBlock(new Vector3(20f, 4f), new Vector3(0f, 3f));
            zona.elementos = new[] { bloque };
            // puerta2 opens only as a result of the zone's event.
            zona.puertas_a_abrir_luego_de_evento = new[] { puerta2 };
        });
    }

    [Fact]
    public void Coming_back_with_the_zone_done_slides_its_blocks_opens_its_doors_and_keeps_it_open_next_time()
    {
        ZoneWorld();
        // There are now three door slots, with door 2 not yet done, and both keys used.
        Returned(1, new[] { 1, 1, 0 }, new[] { 1, 1 });
        Assert.True(Host.RunUntil(() => bloque.transform.position.y > 4f, 40f));
        Assert.Equal((20f, 7f), (Camera.main.transform.position.x, Camera.main.transform.position.y)); // between the block and the door
        Assert.True(Host.RunUntil(Free, 40f));
        // zonas_estado records zone 0 as done.
        Assert.Equal(new[] { 1 }, ValoresGlobales.instance.zonas_estado);
        Assert.Equal(new Vector3(20f, 7f), bloque.transform.position);
        Assert.True(Open(puerta2));
        // Asking the finished block to move again leaves it at y = 7.
        bloque.Move(.25f);
        Host.Run(1f);
        Assert.Equal(new Vector3(20f, 7f), bloque.transform.position);

        // After a reload the block is built already at y = 7 and door 2 is already open.
        Host.LoadScene(2);
        Host.Run(1f);
        Assert.Equal(new Vector3(20f, 7f), bloque.transform.position);
        Assert.True(Open(puerta2));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Coming_back_with_a_door_of_the_zone_not_done_leaves_the_zone_shut_and_the_world_grey()
    {
        ZoneWorld();
        // Door 1 and its key are not done, so the zone stays shut.
        Returned(0, new[] { 1, 0, 0 }, new[] { 1, 0 });
        Assert.True(Host.RunUntil(Free, 40f));
        Assert.Equal(new[] { 0 }, ValoresGlobales.instance.zonas_estado);
        Assert.Equal(new Vector3(20f, 4f), bloque.transform.position);
        Assert.False(Open(puerta2));
        Assert.Equal(0f, SelectorColoresBase.instance.grayscale_value);
        Enter(inicial);
        Host.Run(4f);
        // With world 1 unfinished, the initial door does not lead out of the overworld.
        Assert.Equal(2, Scene());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_default_hole_drops_the_player_in_past_a_hole_that_ignores_it_and_a_hole_walked_into_leads_to_the_remembered_hole()
    {
        TransitionChangeLevel llegada = null;
        foreach (int i in new[] { 5, 6 })
            Host.AddScene(i, "Niveles/Hoyos " + i, () =>
            {
                Scenes.Rig(Initializer.type.none);
                Scenes.Overlay();
                Scenes.Player(Vector3.zero);
                Scenes.Hole(0, new Vector3(0f, 10f), 11 - i, 0, true);
                llegada = Scenes.Hole(1, new Vector3(0f, 8f), 11 - i, 1);
            });
        Host.LoadScene(5);
        Assert.True(Host.RunUntil(Free, 3f));
        // The player drops from the default hole at y = 10, passes the hole at 8 without entering
        // it, and ends 4 units below at y = 6.
        Assert.True(Vector2.Distance(new Vector2(0f, 6f), Personaje.instance.transform.position) < .01f);
        Assert.Equal(5, Scene());

        MoveTo(llegada.transform.position);
        Host.Run(1.5f);
        // The screen is fully covered before the next scene loads.
        Assert.Equal(1f, FondoOpaco.instance.alpha);
        Assert.True(Host.RunUntil(() => Scene() == 6, 3f));
        // Entering hole 1 stores it as the next hole, so in scene 6 the player appears at y = 4,
        // which is 4 units below that scene's hole 1 at y = 8.
        Assert.Equal(1, ValoresGlobales.instance.GetNextHole());
        Assert.True(Host.RunUntil(Free, 3f));
        Assert.True(Vector2.Distance(new Vector2(0f, 4f), Personaje.instance.transform.position) < .01f);
        Assert.Empty(Host.errors);
    }
}
