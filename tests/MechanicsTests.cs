/*
 * Builds small levels or overworlds in code, each with a player and a PuertaInicial at x = 1, and
 * drives the mechanics by walking, holding inputs and waiting on Host's clock. Start registers the
 * scene under index 3 or 2, derives the scene path and rig type from that index, and runs the
 * test's own pieces after the fixed ones. It then waits until the player is free. The pieces
 * lambda fills the test's local variables when the scene loads, so they can be read only after
 * Start returns. WalkTo, Hold, AssertAt and ErrorSounds are the shared steps that every test
 * combines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J17–J21: the mechanics, on a level (or an overworld) started by the game itself (PuertaInicial frees the player),
// run from the player's triggers and input.
public class MechanicsTests : GameTest
{
    /// <summary>
    /// Build indices for the two kinds of scene. Start uses one value to register the scene, pick
    /// its path and choose the rig type.
    /// </summary>
    const int Level = 3, Overworld = 2;

    static void Start(Action pieces, int index = Level)
    {
        // The builder runs when the scene loads, not when it is registered, so references set
        // inside pieces exist only after LoadScene.
        Host.AddScene(index, index == Level ? "Niveles/3 - Nivel" : "Niveles/1 - Overworld", () =>
        {
            Scenes.Rig(index == Level ? Initializer.type.level : Initializer.type.overworld);
            // Player and door share x = 1, so each test starts one unit right of the origin.
            Scenes.Player(new Vector3(1f, 0f, 0f));
            Scenes.Door("PuertaInicial", new Vector3(1f, 0f, 0f));
            pieces();
        });
        Host.LoadScene(index);
        // Fails the test if the door has not freed the player within 5 s.
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
    }

    static Transform player { get { return Personaje.instance.transform; } }

    // The player walks along its line until it is at x, then lets go.
    static void WalkTo(float x)
    {
        // Mathf.Sign gives 1 or -1, and Unity returns 1 for zero, so a target equal to the current
        // x still presses right. The wait then ends at once.
        Host.SetAxis("Horizontal", Mathf.Sign(x - player.position.x));
        // Tolerance is .3 on either side. For example, WalkTo(3) from x = 1 holds right until x is
        // between 2.7 and 3.3.
        Assert.True(Host.RunUntil(() => Mathf.Abs(player.position.x - x) < .3f, 5f));
        Host.SetAxis("Horizontal", 0f);
        // Two steps after release let the player settle, so positions read afterwards are final.
        Host.Step(2);
    }

    // Holds Action (or Up) for a while, lets go, and waits.
    static void Hold(string button, float seconds, float then)
    {
        // Up is read from the Vertical axis, not as a button. Both the axis and the button are
        // reset afterwards, whichever was used.
        if (button == "Up") Host.SetAxis("Vertical", 1f); else Host.SetButton(button, true);
        Host.Run(seconds);
        Host.SetAxis("Vertical", 0f);
        Host.SetButton(button, false);
        Host.Run(then);
    }

    static void AssertAt(float x, float y, Transform t)
    {
        // The failure message carries the object's name and both coordinates, so a miss shows
        // where it really was.
        Assert.True(Mathf.Abs(t.position.x - x) < 1e-3f && Mathf.Abs(t.position.y - y) < 1e-3f, t.name + " at " + t.position.x + ", " + t.position.y);
    }

    static int ErrorSounds()
    {
        // Counts the plays of the error clip across every AudioSource on the audio controller.
        // Clips are compared by reference to AudioController.instance.error.
        return AudioController.instance.GetComponents<AudioSource>().Sum(s => Host.Played(s).Count(c => c == AudioController.instance.error));
    }

    // J17
    [Fact]
    public void Rotator_held_turns_camera_player_and_linked_blocks()
    {
        SolidoGeneral block = null;
        // A rotator pad at x = 3 and a 3×1 block at (10, 2), tied to rotation point RotPoint0 with
        // id 0.
        Start(() =>
        {
            Scenes.Pad<Rotador>("Rotador", new Vector3(3f, 0f, 0f));
            block = Scenes.Solid(new Vector3(10f, 2f, 0f), new Vector3(3f, 1f, 1f), "Bloque");
            Scenes.RotPoint("RotPoint0", new Vector3(10f, 2f, 0f), 0, block);
        });
        WalkTo(3f);
        // A short press, then 2 s for the turn. Movement becomes vertical and the camera turns
        // 90°. The block's scale swaps from 3×1 to 1×3 instead of rotating; it stays at (10, 2)
        // and is reparented under the colour selector.
        Hold("Action", .1f, 2f);
        Assert.Equal(Personaje.tipo_movimiento.vertical, Personaje.instance.tipo_actual);
        Assert.Equal(90f, Camera.main.transform.eulerAngles.z, 2);
        Assert.Equal(new Vector3(1f, 3f, 1f), block.transform.localScale);
        Assert.Equal(0f, block.transform.eulerAngles.z, 2);
        AssertAt(10f, 2f, block.transform);
        Assert.Equal(SelectorColoresBase.instance.transform, block.transform.parent);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Rotator_is_refused_by_a_solid_on_it_and_turns_back_when_a_block_would_overlap()
    {
        SolidoGeneral block = null;
        Start(() =>
        {
            Scenes.Pad<Rotador>("Rotador", new Vector3(3f, 0f, 0f));
            // A solid at y = .8 above the first pad is what refuses that rotator.
            Scenes.Solid(new Vector3(3f, .8f, 0f), Vector3.one);
            // The second pad gets id 1 to match the point below. The turned 1×3 block would span y
            // 0.5 to 3.5 and overlap the solid at (10, .8), which spans 0.3 to 1.3; the unturned
            // 3×1 block, spanning 1.5 to 2.5, does not.
            Scenes.Pad<Rotador>("Rotador", new Vector3(6f, 0f, 0f)).id_rotador = 1;
            block = Scenes.Solid(new Vector3(10f, 2f, 0f), new Vector3(3f, 1f, 1f), "Bloque");
            Scenes.Solid(new Vector3(10f, .8f, 0f), Vector3.one);
            Scenes.RotPoint("RotPoint0", new Vector3(10f, 2f, 0f), 1, block);
        });
        WalkTo(3f);
        // Holding for .5 s still yields a single error sound.
        Hold("Action", .5f, 1f);
        Assert.Equal(1, ErrorSounds()); // one refusal until Action is let go
        Assert.Equal(Personaje.tipo_movimiento.horizontal, Personaje.instance.tipo_actual);

        WalkTo(6f);
        // After 4 s the turn has been undone: horizontal movement, the camera back at 0°, and the
        // block back to 3×1 in its place.
        Hold("Action", .1f, 4f);
        Assert.True(ErrorSounds() > 1); // the obstacle glowed
        Assert.Equal(Personaje.tipo_movimiento.horizontal, Personaje.instance.tipo_actual);
        Assert.Equal(0f, Camera.main.transform.eulerAngles.z, 2);
        Assert.Equal(new Vector3(3f, 1f, 1f), block.transform.localScale);
        AssertAt(10f, 2f, block.transform);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Empty(Host.errors);
    }

    // J18
    [Fact]
    public void Traslador_action_launches_the_player_to_the_next_solid()
    {
        Start(() =>
        {
            // A go_up pad at x = 3 and a one-unit solid at x = 12 in its path.
            Scenes.TrasladorPad("Traslador", new Vector3(3f, 0f, 0f), Traslador.mode.go_up);
            Scenes.Solid(new Vector3(12f, 0f, 0f), Vector3.one);
        });
        WalkTo(3f);
        // Asserting right after the press shows that control is taken away at once.
        Host.Press("Action");
        Assert.False(Personaje.instance.puede_moverse);
        Host.Run(2f);
        // The player lands at x = 11, next to the solid at 12. Control returns, and the camera's
        // fast follow is off again.
        AssertAt(11f, 0f, player);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.False(CameraController.instance.fast_follow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Traslador_modes_and_refusals()
    {
        // Three pads: a go_down pad blocked by a solid above it, a no_set pad turned 90°, and a
        // go_up pad turned 90° with a solid 6 units above it.
        Action pieces = () =>
        {
            Scenes.TrasladorPad("Bloqueado", new Vector3(3f, 0f, 0f), Traslador.mode.go_down);
            Scenes.Solid(new Vector3(3f, .8f, 0f), Vector3.one);
            Scenes.Solid(new Vector3(14f, 0f, 0f), Vector3.one);
            Scenes.TrasladorPad("SinModo", new Vector3(6f, 0f, 0f), Traslador.mode.no_set, 90f);
            Scenes.TrasladorPad("Arriba", new Vector3(9f, 0f, 0f), Traslador.mode.go_up, 90f);
            Scenes.Solid(new Vector3(9f, 6f, 0f), Vector3.one);
        };
        // Console.Error is redirected only while the scene starts, so the no_set message can be
        // read. The finally block restores it even if Start fails.
        var log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try { Start(pieces); }
        finally { Console.SetError(error); }
        Assert.Contains("Traslation mode no set!!", log.ToString());

        WalkTo(3f);
        // A .02 s press is about one frame. The blocked pad leaves the player at x = 3 and plays
        // one error.
        Hold("Action", .02f, 1f); // a solid on the pad
        Assert.Equal(3f, player.position.x, 1);
        Assert.Equal(1, ErrorSounds());

        WalkTo(6f);
        Hold("Action", .02f, 1.5f); // nothing ahead: the player stays on the pad
        AssertAt(6f, 0f, player);
        Assert.True(Personaje.instance.puede_moverse);

        WalkTo(9f);
        Hold("Up", .1f, 1.5f); // go_up: Up launches
        // Launched upward by the turned pad, the player stops at y = 5, one below the solid at 6,
        // and is free again.
        AssertAt(9f, 5f, player);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Empty(Host.errors);
    }

    // J19
    [Fact]
    public void Negative_zone_held_opens_drags_magenta_blocks_pushes_solids_and_restores_on_leaving()
    {
        BloqueNegativo zone = null;
        MoveOnNega magenta = null, vertical = null;
        PuntoDeControl punto = null;
        // Runs on an overworld, where opening the zone also records it in
        // zonas_negativas_estado[0].
        Start(() =>
        {
            // Walls at x = 2 and 10, a horizontal magenta block at (6, 3), a vertical one at (14,
            // 6), and a checkpoint block under the line at (7, -1).
            Scenes.Solid(new Vector3(2f, 3f, 0f), Vector3.one, "Pared");
            Scenes.Solid(new Vector3(10f, 3f, 0f), Vector3.one, "Pared");
            magenta = Scenes.Magenta(new Vector3(6f, 3f, 0f), 0);
            vertical = Scenes.Magenta(new Vector3(14f, 6f, 0f), 0, MoveOnNega.MovementDirection.vertical);
            punto = Scenes.Block<PuntoDeControl>("Punto", new Vector3(7f, -1f, 0f), Vector3.one);
            // The zone's pad is at x = 5, and its 6×1 area is centred at x = 6 and linked to both
            // magenta blocks.
            zone = Scenes.NegativeZone("Negativo_0", new Vector3(5f, 0f, 0f), new Vector3(6f, 0f, 0f), new Vector2(6f, 1f), vertical, magenta);
        }, Overworld);
        Transform forma = zone.objective_area.Find("forma");
        Assert.True(zone.showing);
        WalkTo(5f);
        // Holding Action opens the zone. It becomes the active one, its area reaches full scale,
        // the area's collider replaces the pad's, and player speed halves. Linked lines turn
        // magenta and the shape inside turns.
        Hold("Action", .1f, 2.5f);
        Assert.Equal(zone, Controlador.instance.nega_activado);
        Assert.Equal(1, ValoresGlobales.instance.zonas_negativas_estado[0]);
        Assert.Equal(Vector3.one, zone.objective_area.localScale);
        Assert.False(zone.GetComponent<BoxCollider2D>().enabled); // the area's collider took the pad's place
        Assert.True(zone.on_trigger);
        Assert.Equal(.5f, Personaje.instance.factor_magnitud_velocidad_zona_negativa);
        Assert.True(magenta.GetComponent<LineRenderer>().material.color == Color.magenta);
        Assert.NotEqual(0f, forma.eulerAngles.z);

        // Walking drags the horizontal block by the player's offset from 5: a player at 7 puts it
        // at 8. The vertical block moves by .4 of that offset along y, here 6 + .8 = 6.8.
        WalkTo(7f);
        Assert.Equal(6f + player.position.x - 5f, magenta.transform.position.x, 2);
        Assert.Equal(6f + .4f * (player.position.x - 5f), vertical.transform.position.y, 2); // across the player's line, at .4

        // Up lifts the checkpoint block from -1 to 0 and the player onto it at 1. Leaving the zone
        // then restores speed, the black line colour and the shape's rotation.
        Hold("Up", .1f, 1f);
        Assert.Equal(0f, punto.transform.position.y, 2);
        Assert.Equal(1f, player.position.y, 2);
        Assert.False(zone.on_trigger);
        Assert.Equal(1f, Personaje.instance.factor_magnitud_velocidad_zona_negativa);
        Assert.True(magenta.GetComponent<LineRenderer>().material.color == Color.black);
        Assert.Equal(0f, forma.eulerAngles.z);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Negative_zone_clamps_magenta_blocks_open_on_one_side_and_refuses_a_push_that_does_not_fit()
    {
        MoveOnNega magenta = null;
        PuntoDeControl punto = null;
        Start(() =>
        {
            // A wall at x = 8 bounds the magenta block. The checkpoint block is 4 wide, spanning 5
            // to 9, and a solid at (8.7, 0) spans 8.2 to 9.2, so the block has no room to rise to
            // y = 0.
            Scenes.Solid(new Vector3(8f, 3f, 0f), Vector3.one, "Pared");
            magenta = Scenes.Magenta(new Vector3(6f, 3f, 0f), 0);
            punto = Scenes.Block<PuntoDeControl>("Punto", new Vector3(7f, -1f, 0f), new Vector3(4f, 1f, 1f));
            Scenes.Solid(new Vector3(8.7f, 0f, 0f), Vector3.one);
            // The 4.4-wide area centred at 6 spans x 3.8 to 8.2.
            Scenes.NegativeZone("Negativo", new Vector3(5f, 0f, 0f), new Vector3(6f, 0f, 0f), new Vector2(4.4f, 1f), magenta);
        });
        WalkTo(5f);
        Hold("Action", .1f, 2.5f);
        WalkTo(7f);
        Assert.Equal(7f, magenta.transform.position.x, 2); // stopped by the wall at 8

        // The push is refused: the checkpoint stays at -1, the player stays on the line, and one
        // error sound plays.
        Hold("Up", .1f, .5f);
        Assert.Equal(-1f, punto.transform.position.y, 2);
        Assert.Equal(0f, player.position.y, 2);
        Assert.Equal(1, ErrorSounds());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Negative_zone_Ubicar_moves_its_block_only_while_the_zone_is_active()
    {
        BloqueNegativo zone = null;
        BloqueUbicarNeg ubicar = null;
        Start(() =>
        {
            zone = Scenes.NegativeZone("Negativo", new Vector3(5f, 0f, 0f), new Vector3(6f, 0f, 0f), new Vector2(4f, 1f), Scenes.Magenta(new Vector3(6f, 3f, 0f), 0));
            ubicar = Scenes.Make<BloqueUbicarNeg>("Ubicar");
            Scenes.Add<MeshRenderer>(ubicar.gameObject);
            ubicar.transform.position = ubicar.pos_original = new Vector3(4f, 5f, 0f);
            ubicar.pos_nueva = new Vector3(4f, 8f, 0f);
            ubicar.negativo = zone;
        });
        // Called before the zone is active, Ubicar leaves the block at pos_original even after 1.5
        // s.
        ubicar.Ubicar();
        Host.Run(1.5f);
        Assert.Equal(new Vector3(4f, 5f, 0f), ubicar.transform.position);

        WalkTo(5f);
        Hold("Action", .1f, 2.5f);
        Assert.True(ubicar.GetComponent<MeshRenderer>().material.color == Color.black);
        // With the zone active, which the black renderer shows, each call toggles the block: first
        // to pos_nueva, then back to pos_original. The 1.5 s runs let each move finish.
        ubicar.Ubicar();
        Host.Run(1.5f);
        Assert.Equal(new Vector3(4f, 8f, 0f), ubicar.transform.position);
        ubicar.Ubicar();
        Host.Run(1.5f);
        Assert.Equal(new Vector3(4f, 5f, 0f), ubicar.transform.position);
        Assert.Empty(Host.errors);
    }

    // J20
    [Fact]
    public void Switch_action_moves_the_player_across_and_the_linked_blocks()
    {
        Interruptor sw = null;
        MoveWithTrigger block = null;
        Start(() =>
        {
            // The block at (10, 2) moves by (0, 2) when switched on. The switch sits at x = 3 and
            // is linked by id 0.
            block = Scenes.SwitchBlock(new Vector3(10f, 2f, 0f), Vector3.one, new Vector3(0f, 2f, 0f));
            sw = Scenes.Switch("Interruptor", new Vector3(3f, 0f, 0f), 0, block);
        });
        // The player starts left of the switch, at x = 2. The action carries it across to the
        // other side.
        WalkTo(2f);
        Hold("Action", .02f, 1.5f);
        Assert.Equal(Interruptor.estado_interruptor.on, sw.estado_actual);
        AssertAt(10f, 4f, block.transform);
        Assert.Equal(4f, player.position.x, 2); // to 3.75, then to the player's half-unit grid
        block.UpdateTraslation(); // moved again before the move ends: the first move ends first, so it comes back
        block.UpdateTraslation();
        Host.Run(.5f);
        AssertAt(10f, 4f, block.transform);
        Assert.True(Personaje.instance.puede_moverse);

        // A second press turns the switch off, bringing the block back to y = 2 and the player
        // back to x = 2.
        Hold("Action", .02f, 1.5f);
        Assert.Equal(Interruptor.estado_interruptor.off, sw.estado_actual);
        AssertAt(10f, 2f, block.transform);
        Assert.Equal(2f, player.position.x, 2);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Switch_is_refused_by_a_solid_on_a_side_and_turns_back_when_a_block_would_overlap()
    {
        Interruptor blocked = null, reverted = null;
        MoveWithTrigger block = null;
        Start(() =>
        {
            // The first switch is at 3, and its block moves up from (10, -3). A solid at (3.75,
            // .8) sits over the spot the player would be carried to.
            blocked = Scenes.Switch("Interruptor", new Vector3(3f, 0f, 0f), 0, Scenes.SwitchBlock(new Vector3(10f, -3f, 0f), Vector3.one, Vector3.up));
            Scenes.Solid(new Vector3(3.75f, .8f, 0f), Vector3.one);
            block = Scenes.SwitchBlock(new Vector3(10f, 2f, 0f), Vector3.one, new Vector3(0f, 2f, 0f));
            // The second switch is at 8 with id 1. Its block's target (10, 4) spans y 3.5 to 4.5
            // and overlaps the solid at 4.5, which spans 4 to 5, so the switch turns back.
            reverted = Scenes.Switch("Interruptor", new Vector3(8f, 0f, 0f), 1, block);
            Scenes.Solid(new Vector3(10f, 4.5f, 0f), Vector3.one);
        });
        WalkTo(2f);
        // The refused switch stays off, the player stays at 2, and one error plays.
        Hold("Action", .02f, 1f);
        Assert.Equal(Interruptor.estado_interruptor.off, blocked.estado_actual);
        Assert.Equal(2f, player.position.x, 2);
        Assert.Equal(1, ErrorSounds());

        WalkTo(7f);
        Hold("Action", .02f, 2f);
        Assert.Equal(Interruptor.estado_interruptor.off, reverted.estado_actual);
        AssertAt(10f, 2f, block.transform);
        Assert.Equal(7f, player.position.x, 2);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Switch_in_an_overworld_saves_its_state_and_the_next_start_restores_it()
    {
        // Both starts use the same pieces, so the second scene has the same Interruptor_0 as the
        // first.
        Action pieces = () => Scenes.Switch("Interruptor_0", new Vector3(3f, 0f, 0f), 0, Scenes.SwitchBlock(new Vector3(10f, 2f, 0f), Vector3.one, new Vector3(0f, 2f, 0f)));
        Start(pieces, Overworld);
        WalkTo(2f);
        Hold("Action", .02f, 1.5f);
        Assert.Equal(1, ValoresGlobales.instance.interruptores_estado[0]);
        // One step after loading completes the scene change.
        SceneManager.LoadScene(Overworld); // the next scene's Controlador saves
        Host.Step();

        // Scenes.Init on the same data_path resets the player, but the folder still holds the save
        // written above.
        Scenes.Init(data_path);
        Start(pieces, Overworld);
        Interruptor sw = UnityEngine.Object.FindObjectOfType<Interruptor>();
        Assert.Equal(Interruptor.estado_interruptor.on, sw.estado_actual);
        // The inner part mirrored on x (scale -.5) and the block at (10, 4) show that the on state
        // was applied at start.
        Assert.Equal(new Vector3(-.5f, .5f, 1f), sw._inside.localScale);
        AssertAt(10f, 4f, UnityEngine.Object.FindObjectOfType<MoveWithTrigger>().transform);
        Assert.Empty(Host.errors);
    }

    // J21
    [Fact]
    public void Random_spot_cycles_its_mechanics_until_the_player_enters_then_holds_the_current_one()
    {
        MecanicaGeneral[] mecanicas = null;
        Start(() =>
        {
            // Both mechanics are placed at the origin, and the spot at x = 3 shows one of them at
            // a time.
            mecanicas = new MecanicaGeneral[] { Scenes.Pad<Rotador>("Rotador", Vector3.zero), Scenes.TrasladorPad("Traslador", Vector3.zero, Traslador.mode.go_up) };
            Scenes.RandomSpot("Aleatorio", new Vector3(3f, 0f, 0f), mecanicas);
        });
        // Single throws when no mechanic or more than one is active, so every call also checks
        // that exactly one is shown.
        Func<MecanicaGeneral> shown = () => mecanicas.Single(m => m.gameObject.activeSelf);
        MecanicaGeneral first = shown();
        // The first one shown has its collider off. Within 1.5 s another must be shown instead.
        Assert.False(first.GetComponent<BoxCollider2D>().enabled);
        Assert.True(Host.RunUntil(() => mecanicas.Count(m => m.gameObject.activeSelf) == 1 && shown() != first, 1.5f));

        WalkTo(3f);
        MecanicaGeneral held = shown();
        // While the player stands in the spot, the shown mechanic stays for 3 s, sits at the
        // spot's local origin, and has its collider on and its trigger flag set.
        Host.Run(3f);
        Assert.Same(held, shown());
        Assert.Equal(Vector3.zero, held.transform.localPosition);
        Assert.True(held.GetComponent<BoxCollider2D>().enabled);
        Assert.True(held.on_trigger);

        // Walking away to x = 0 lets the cycle resume within 2.5 s.
        WalkTo(0f);
        Assert.True(Host.RunUntil(() => mecanicas.Count(m => m.gameObject.activeSelf) == 1 && shown() != held, 2.5f));
        Assert.Empty(Host.errors);
    }
}
