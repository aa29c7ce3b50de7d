/*
 * Drives game components through the public calls a scene or another script would make, on a level
 * built by the GameTest `Level` helper or on an overworld scene registered with `Host`. Each test
 * builds its objects in a setup callback, makes the call, then advances simulated time with
 * `Host.Run`, `RunUntil` or `Step`. It then checks positions, scales, colours or fill amounts, and
 * that `Host.errors` stayed empty. The static fields are filled by setup helpers (`LoadPad`,
 * `Dancers`), so a test must run its helper before reading them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// J41: the public calls that only a scene or another script makes, made as the scene would, on a level (or the
// overworld) started by the game itself.
public class WiredTests : GameTest
{
    /// <summary>
    /// Reads the singleton on every access, so it follows whichever player the current level
    /// created.
    /// </summary>
    static Transform player { get { return Personaje.instance.transform; } }

    /// <summary>
    /// All positions in these tests lie on the z = 0 plane.
    /// </summary>
    static Vector3 V(float x, float y) { return new Vector3(x, y, 0f); }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // Vector3 converts implicitly to Vector2 here, so z is ignored and only x and y must fall
        // within the tolerance; on failure the message shows the actual point.
        Assert.True(Vector2.Distance(expected, actual) < tolerance, "was " + actual.x + ", " + actual.y);
    }

    // The load indicator of the interface (a filled UI Image), and a pad it works, with a block the pad moves.
    static LoadIndicador indicador;
    /// <summary>
    /// Filled by LoadPad and valid only after a test has run it through Level.
    /// </summary>
    static InterruptorCarga pad;
    static MoveWithTrigger bloque;

    /// <summary>
    /// The image starts at fill 0 so a test can watch it rise. The block sits at (10, 5) with a
    /// move of (0, 2), so when the pad fires it should end at (10, 7). Listing the block in
    /// objetos_referencia is what links it to the pad.
    /// </summary>
    static void LoadPad()
    {
        Image image = Scenes.Make<Image>("LoadIndicador");
        image.fillAmount = 0f;
        indicador = Scenes.Add<LoadIndicador>(image.gameObject);
        pad = Scenes.Pad<InterruptorCarga>("InterruptorCarga", V(4f, 0f));
        bloque = Scenes.SwitchBlock(V(10f, 5f), Vector3.one, V(0f, 2f));
        pad.objetos_referencia = new[] { bloque };
    }

    /// <summary>
    /// Reads the Image on the indicator's own object, the same component LoadPad made.
    /// </summary>
    static float fill { get { return indicador.GetComponent<Image>().fillAmount; } }

    [Fact]
    public void Standing_on_a_load_pad_fills_the_indicator_and_when_full_the_pad_moves_its_blocks()
    {
        Level(LoadPad);
        Host.SetAxis("Horizontal", 1f);
        // The pad is at x = 4, so walking right until x passes 3.5 puts the player on it; RunUntil
        // fails the test after 2 s of simulated time.
        Assert.True(Host.RunUntil(() => player.position.x > 3.5f, 2f));
        Host.SetAxis("Horizontal", 0f);
        // With no input the player stays on the pad, and the indicator must reach full within 1 s.
        Assert.True(Host.RunUntil(() => fill == 1f, 1f));
        Host.Step();
        // One frame after the fill completes, the player is locked while the pad acts, and is
        // released again within 2 s.
        Assert.False(Personaje.instance.puede_moverse);
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 2f));
        Near(V(4f, 0f), player.position);
        // (10, 5) plus the block's (0, 2) move gives (10, 7).
        Near(V(10f, 7f), bloque.transform.position);
        Host.Run(1f);
        // A second later the indicator has reset to empty, but the block keeps its moved position.
        Assert.Equal(0f, fill);
        Near(V(10f, 7f), bloque.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Crossing_a_load_pad_empties_the_indicator_and_a_second_indicator_removes_itself()
    {
        Level(() =>
        {
            LoadPad();
            // A second indicator is added in the same setup; by the time Level returns only one
            // must remain.
            Scenes.Add<LoadIndicador>(Scenes.Make<Image>("LoadIndicador2").gameObject);
        });
        Assert.Single(Object.FindObjectsOfType<LoadIndicador>());
        Host.SetAxis("Horizontal", 1f);
        Assert.True(Host.RunUntil(() => player.position.x > 4f, 2f));
        // Just past the pad's x the fill is partial, neither empty nor full.
        Assert.True(fill > 0f && fill < 1f);
        Assert.True(Host.RunUntil(() => player.position.x > 8f, 2f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(1f);
        // Walking on to x > 8 leaves the pad before it fills, so the indicator empties, the block
        // stays at (10, 5) and movement is never locked.
        Assert.Equal(0f, fill);
        Near(V(10f, 5f), bloque.transform.position);
        Assert.True(Personaje.instance.puede_moverse);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MostrarCreditos_fades_in_the_authors_then_the_studio()
    {
        Text text = null;
        // The assignment inside the lambda captures the Text, so it is set once Level returns.
        Level(() => Scenes.Add<CreditosController>((text = Scenes.Make<Text>("Creditos")).gameObject));
        text.GetComponent<CreditosController>().MostrarCreditos();
        // The times add up: the first text is fully opaque at 1.5 s, the second text shows by 6.5
        // s, and at 13 s the alpha has faded to 0.
        Host.Run(1.5f);
        Assert.Equal("a game by\njane doe\nand john roe", text.text);
        Assert.Equal(1f, text.color.a);
        Host.Run(5f);
        Assert.Equal("www.studio.example", text.text);
        Host.Run(6.5f);
        Assert.Equal(0f, text.color.a);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ShowEyes_rises_and_opens_the_eyes_followed_by_the_camera_HideEyes_closes_them()
    {
        BigEyesController ojos = null;
        Level(() =>
        {
            ojos = Scenes.Make<BigEyesController>("BigEyes");
            ojos.transform.position = V(20f, 0f);
            // Each eye gets children named "centro" and "halo", which the assertions later look up
            // with Find.
            ojos.eyes = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                ojos.eyes[i] = Scenes.Make<Transform>("Ojo" + i, ojos.transform);
                Scenes.Make<SpriteRenderer>("centro", ojos.eyes[i]);
                Scenes.Make<SpriteRenderer>("halo", ojos.eyes[i]);
            }
            ojos._material = new Material();
            ojos.particulas = Scenes.Make<ParticleSystem>("Particulas").gameObject;
            // The particle object starts inactive so the test can see ShowEyes switch it on.
            ojos.particulas.SetActive(false);
        });
        ojos.ShowEyes();
        Host.Run(5f);
        // Within 5 s the eyes rise from y = 0 to 10, and the camera has moved past x = 15 toward
        // them at x = 20.
        Assert.Equal(10f, ojos.transform.position.y, 3);
        Assert.True(Camera.main.transform.position.x > 15f);
        Assert.Equal(.35f, ojos._material.GetFloat("_Threshold"), 3);
        Assert.True(ojos.particulas.activeSelf);
        Assert.Equal(Color.white, ojos._material.color);
        // Only the halo of the second eye is checked for its opened scale.
        Assert.Equal(new Vector3(.1f, .75f, .1f), ojos.eyes[1].Find("halo").localScale);

        ojos.HideEyes();
        // After HideEyes and 4 s, the material is transparent, its threshold is 0.4, the centres
        // have shrunk to zero and the camera is back below x = 1.
        Host.Run(4f);
        Assert.Equal(0f, ojos._material.color.a);
        Assert.Equal(.4f, ojos._material.GetFloat("_Threshold"), 3);
        Assert.Equal(Vector3.zero, ojos.eyes[0].Find("centro").localScale);
        Assert.True(Camera.main.transform.position.x < 1f);
        Assert.Empty(Host.errors);
    }

    // The overworld, door 1 of its two done; under "Indicadores" one level indicator per door (by sibling index) and one more.
    static IndicadorNivel[] Indicators()
    {
        Transform parent = null;
        // The scene is registered under build index 2 and built by this callback each time it
        // loads.
        Host.AddScene(2, "Niveles/1 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            Scenes.Player(Vector3.zero);
            Scenes.InitialDoor(Vector3.zero);
            Transform puertas = Scenes.Make<Transform>("Puertas");
            Scenes.LevelDoor(0, V(10f, 0f), puertas);
            Scenes.LevelDoor(1, V(-10f, 0f), puertas);
            parent = Scenes.Make<Transform>("Indicadores");
            for (int i = 0; i < 3; i++)
            {
                SpriteRenderer indicador = Scenes.Make<SpriteRenderer>("Indicador" + i, parent);
                // Indicators are spaced 2 apart in x at height 8; their "Completado" child starts
                // at zero scale and is what Completed reads as child 0.
                indicador.transform.localPosition = new Vector3(i * 2f, 8f, 0f);
                Scenes.Make<SpriteRenderer>("Completado", indicador.transform).transform.localScale = Vector3.zero;
                Scenes.Add<IndicadorNivel>(indicador.gameObject);
            }
        });
        Host.LoadScene(2);
        // The door states are written between the two loads, so the second load starts with door 0
        // not done and door 1 done.
        ValoresGlobales.instance.puertas_estado = new[] { 0, 1 };
        Host.LoadScene(2);
        // One frame lets the loaded objects start before their indicators are returned.
        Host.Step();
        // The indicators are returned in sibling order, which is the order that maps them to
        // doors.
        return Enumerable.Range(0, 3).Select(i => parent.GetChild(i).GetComponent<IndicadorNivel>()).ToArray();
    }

    static bool Completed(IndicadorNivel i)
    {
        // An indicator counts as done when its first child has x scale 0.5 and its own sprite is
        // dark grey (0.25 per channel).
        return i.transform.GetChild(0).localScale.x == .5f && i.GetComponent<SpriteRenderer>().color == new Color(.25f, .25f, .25f);
    }

    [Fact]
    public void Level_indicators_Show_Completar_and_Hide_a_done_door_s_shows_completed()
    {
        IndicadorNivel[] indicadores = Indicators();
        Transform t = indicadores[0].transform;
        // The indicators start hidden at zero scale.
        Assert.Equal(Vector3.zero, t.localScale);
        foreach (IndicadorNivel i in indicadores) i.Show();
        Host.Run(3f);
        Assert.Equal(Vector3.one, t.localScale);
        // The first indicator was placed at local x = 0; after showing it must stay within 0.16 of
        // that and keep y = 8.
        Assert.True(Math.Abs(t.localPosition.x) < .16f && t.localPosition.y == 8f);
        Assert.Equal(new[] { false, true, false }, indicadores.Select(Completed)); // the third is past the doors
        // Completar switches the first indicator, whose door was not done, to the completed look
        // within 2 s.
        indicadores[0].Completar();
        Host.Run(2f);
        Assert.True(Completed(indicadores[0]));
        indicadores[0].Hide();
        Host.Run(1.5f);
        Assert.Equal(Vector3.zero, t.localScale);
        // Once hidden, a further second must leave the position unchanged.
        Vector3 position = t.localPosition;
        Host.Run(1f);
        Assert.Equal(position, t.localPosition);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Particles_Execute_plays_them_where_asked_and_a_second_one_removes_itself()
    {
        Level(() =>
        {
            Scenes.Add<Particles>(Scenes.Make<ParticleSystem>("Particles").gameObject);
            // A second Particles is added in the same setup so the test can check that only one
            // survives.
            Scenes.Add<Particles>(Scenes.Make<ParticleSystem>("Particles2").gameObject);
        });
        Assert.Single(Object.FindObjectsOfType<Particles>());
        Particles.instance.Execute(V(3f, 2f));
        Near(V(3f, 2f), Particles.instance.transform.position);
        Assert.True(Particles.instance.GetComponent<ParticleSystem>().isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ActivarSiguienteFoco_lights_the_next_speaker_light_until_the_last()
    {
        ControlParlantes parlantes = null;
        Level(() =>
        {
            parlantes = Scenes.Make<ControlParlantes>("Parlantes");
            parlantes.focos = new Transform[3];
            // Three light renderers, all disabled at the start.
            for (int i = 0; i < 3; i++) parlantes.focos[i] = Scenes.Make<SpriteRenderer>("Foco" + i, parlantes.transform).transform;
        });
        Func<bool[]> lit = () => parlantes.focos.Select(f => f.GetComponent<SpriteRenderer>().enabled).ToArray();
        Assert.Equal(new[] { false, false, false }, lit());
        parlantes.ActivarSiguienteFoco();
        Assert.Equal(new[] { true, false, false }, lit());
        // Three more calls make four in all for three lights; the extra call must leave all three
        // lit and log no error.
        for (int i = 0; i < 3; i++) parlantes.ActivarSiguienteFoco();
        Assert.Equal(new[] { true, true, true }, lit());
        Assert.Empty(Host.errors);
    }

    static CondicionEspecialZona Condicion()
    {
        CondicionEspecialZona condicion = null;
        Level(() =>
        {
            condicion = Scenes.Make<CondicionEspecialZona>("CondicionEspecial");
            // Two elements at (6, 4) and (-6, 4), each set to slide up by 2.
            condicion.elementos = new[] { Scenes.ZoneBlock(V(6f, 4f), Vector3.up * 2f), Scenes.ZoneBlock(V(-6f, 4f), Vector3.up * 2f) };
        });
        return condicion;
    }

    [Fact]
    public void OpenThis_pans_to_and_slides_each_element_in_turn_then_sounds()
    {
        CondicionEspecialZona condicion = Condicion();
        condicion.OpenThis();
        // opening_this is set at once by the call, before any frame has run.
        Assert.True(condicion.opening_this);
        Assert.True(Host.RunUntil(() => condicion.elementos[0].desplazado, 3f));
        // When the first element has moved, the camera is centred on it and the second element has
        // not moved yet.
        Near(V(6f, 4f), Camera.main.transform.position, .01f);
        Assert.False(condicion.elementos[1].desplazado);
        Assert.True(Host.RunUntil(() => !condicion.opening_this, 5f));
        // Each element ends at its start plus (0, 2).
        Near(V(6f, 6f), condicion.elementos[0].transform.position);
        Near(V(-6f, 6f), condicion.elementos[1].transform.position);
        AudioController audio = AudioController.instance;
        // Passes if any clip played on any of the AudioController's sources is one of its
        // completed_zone_clips.
        Assert.Contains(audio.GetComponents<AudioSource>().SelectMany(Host.Played), audio.completed_zone_clips.Contains);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SetThis_places_the_elements_at_once_and_OpenThis_does_not_move_them_again()
    {
        CondicionEspecialZona condicion = Condicion();
        // SetThis places the elements with no frames run.
        condicion.SetThis();
        Near(V(6f, 6f), condicion.elementos[0].transform.position);
        condicion.OpenThis();
        Assert.True(Host.RunUntil(() => !condicion.opening_this, 5f));
        // A later OpenThis finishes without moving the already placed elements further.
        Near(V(6f, 6f), condicion.elementos[0].transform.position);
        Near(V(-6f, 6f), condicion.elementos[1].transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MoveOnApproachSensor_moves_between_its_set_origin_and_objective()
    {
        MoveOnApproachSensor sensor = null;
        Level(() => sensor = Scenes.Make<MoveOnApproachSensor>("Sensor"));
        // The second argument is the point MoveToOrigin returns to, and the objective is that
        // point plus the first argument: (5, 1) + (0, 2) = (5, 3).
        sensor.SetUp(V(0f, 2f), V(5f, 1f));
        sensor.MoveToObjective();
        Assert.Equal(V(5f, 3f), sensor.transform.position);
        sensor.MoveToOrigin();
        Assert.Equal(V(5f, 1f), sensor.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ScaleBack_brings_a_checkpoint_block_to_half_size()
    {
        PuntoDeControl punto = null;
        Level(() => punto = Scenes.Block<PuntoDeControl>("PuntoDeControl", V(5f, 3f), Vector3.one));
        // MonoBehaviour.Invoke with a zero delay calls ScaleBack by name on the next update, and
        // 0.6 s later the block is at half scale.
        punto.Invoke("ScaleBack", 0f);
        Host.Run(.6f);
        Assert.Equal(new Vector3(.5f, .5f, .5f), punto.transform.localScale);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_compound_zone_trigger_hides_and_switches_off_on_the_player_not_on_a_solid()
    {
        SpriteRenderer zona = null;
        Level(() =>
        {
            zona = Scenes.Make<SpriteRenderer>("TriggerZonaCompuesto");
            zona.transform.position = V(4f, 0f);
            zona.transform.localScale = new Vector3(2f, 4f, 1f);
            Scenes.Add<BoxCollider2D>(zona.gameObject).isTrigger = true;
            Scenes.Add<TriggerZonaCompuesto>(zona.gameObject);
            // A solid placed inside the zone's bounds: the zone's collider must still be enabled
            // after it.
            Scenes.Solid(V(4f, 1f), Vector3.one);
        });
        // The zone's sprite is hidden as soon as the level starts.
        Assert.False(zona.enabled);
        Assert.True(zona.GetComponent<BoxCollider2D>().enabled);
        Host.SetAxis("Horizontal", 1f);
        // The zone spans x 3 to 5, so walking right carries the player into it, and it switches
        // its collider off.
        Assert.True(Host.RunUntil(() => !zona.GetComponent<BoxCollider2D>().enabled, 2f));
        Host.SetAxis("Horizontal", 0f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LineIndicator_marks_the_block_to_jump_or_drag_while_called_then_fades()
    {
        SolidoGeneral bloque = null;
        LineIndicator lineas = null;
        Level(() =>
        {
            lineas = Scenes.Make<LineIndicator>("LineIndicator");
            bloque = Scenes.Solid(V(3f, 2f), new Vector3(4f, 1f, 1f));
        });
        // These line renderers are not made by the test; they are found by the names the
        // LineIndicator gives them.
        LineRenderer salto = GameObject.Find("CanJumpIndicator").GetComponent<LineRenderer>();
        LineRenderer arrastre = GameObject.Find("DragLine0").GetComponent<LineRenderer>();
        // The call is repeated once per frame for 25 frames, with the frame stepped in the loop
        // increment, so the mark stays shown while it keeps being called.
        for (int i = 0; i < 25; i++, Host.Step()) lineas.CanJumpBloque(true, bloque.transform);
        Assert.Equal(1f, salto.material.color.a);
        Assert.Equal(new[] { 0f, .5f }, new[] { salto.startWidth, salto.endWidth });
        // The jump line is drawn downward from y = 2.5, the top of the block, which is 1 high and
        // centred at y = 2.
        Near(V(0f, 2.5f), salto.GetPosition(0));
        Near(V(0f, 1.5f), salto.GetPosition(1));
        Host.Run(.5f);
        // Once the calls stop, the jump line fades to transparent within 0.5 s; the drag line
        // below fades within 0.6 s.
        Assert.Equal(0f, salto.material.color.a);

        for (int i = 0; i < 25; i++, Host.Step()) lineas.CanDragBloque(true, bloque.transform);
        Assert.Equal(1f, arrastre.material.color.a);
        Near(V(0f, -.5f), arrastre.GetPosition(0));
        Near(V(0f, -1.5f), arrastre.GetPosition(1));
        Host.Run(.6f);
        Assert.Equal(0f, arrastre.material.color.a);
        Assert.Empty(Host.errors);
    }

    // The shape dancers: ControladorAroundShape with a DanceAroundShape (with its trail) and a MoveAroundShape.
    static DanceAroundShape dance;
    static MoveAroundShape move;
    /// <summary>
    /// Filled by Dancers: ancho is a wide 4 × 1 block and alto a tall 1 × 3 block.
    /// </summary>
    static SolidoGeneral ancho, alto;

    static void Dancers()
    {
        Level(() =>
        {
            // Both dancers are made as children of the controller.
            Transform controlador = Scenes.Make<ControladorAroundShape>("ControladorAroundShape").transform;
            dance = Scenes.Make<DanceAroundShape>("Dance", controlador);
            Scenes.Add<TrailRenderer>(dance.gameObject);
            move = Scenes.Make<MoveAroundShape>("Move", controlador);
            ancho = Scenes.Solid(V(10f, 5f), new Vector3(4f, 1f, 1f));
            alto = Scenes.Solid(V(-10f, 5f), new Vector3(1f, 3f, 1f));
        });
    }

    // As each landing on a block would: Assign until the dancer takes the block.
    static void Assign(ActionAroundShape dancer, SolidoGeneral shape)
    {
        // Calls Assign up to 200 times, stopping once the dancer has taken a shape; the assertion
        // fails the test if it never does.
        for (int i = 0; i < 200 && dancer.can_change_shape; i++) ControladorAroundShape.instance.Assign(shape.GetComponent<BoxCollider2D>());
        Assert.False(dancer.can_change_shape);
    }

    static bool Around(Transform dancer, SolidoGeneral shape)
    {
        Vector3 d = dancer.position - shape.transform.position;
        // The dancer counts as around the block when it is within half the block's size plus 0.66
        // on each axis; for ancho that is |dx| ≤ 2.66 and |dy| ≤ 1.16.
        return Math.Abs(d.x) <= shape.transform.localScale.x / 2f + .66f && Math.Abs(d.y) <= shape.transform.localScale.y / 2f + .66f;
    }

    [Fact]
    public void Assign_gives_a_block_to_the_first_free_dancer_which_circles_it_then_frees_itself()
    {
        Dancers();
        Assign(dance, ancho);
        // After dance has taken ancho, move is still free, so the next Assign calls go to move.
        Assert.True(move.can_change_shape);
        Assign(move, alto);
        Assert.Equal(ancho.GetComponent<BoxCollider2D>(), dance.current_shape);
        Assert.Equal(alto.GetComponent<BoxCollider2D>(), move.current_shape);
        bool dance_free = false, move_free = false;
        Assert.True(Host.RunUntil(() =>
        {
            // This is checked on every frame until both dancers have freed themselves (up to 120
            // s): neither may leave its block before then.
            Assert.True(Around(dance.transform, ancho) && Around(move.transform, alto));
            // The flags are sticky, so a dancer that frees itself and then takes its block again
            // still counts as freed.
            dance_free |= dance.can_change_shape;
            move_free |= move.can_change_shape;
            return dance_free && move_free;
        }, 120f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_freed_dancer_circles_the_same_block_again_after_2_s_unless_it_is_gone()
    {
        Dancers();
        Assign(dance, ancho);
        Assert.True(Host.RunUntil(() => dance.can_change_shape, 120f));
        Host.Run(2.1f);
        // About 2 s after being freed, the dancer has taken the same block again.
        Assert.False(dance.can_change_shape);
        Assert.True(Host.RunUntil(() => dance.can_change_shape, 120f));
        Object.Destroy(ancho.gameObject);
        Host.Run(2.1f);
        // With the block destroyed, the dancer stays free after the same wait.
        Assert.True(dance.can_change_shape);
        Assert.Empty(Host.errors);
    }
}
