/*
 * Drives the limbo scene three ways and checks what each leaves on screen: a new game reached from
 * the menu rig, a return after one or all four worlds, and direct calls on a zone's line drawing.
 * Every entry first loads scene 0 and steps once, then writes flags on ValoresGlobales.instance
 * before loading scene 1, so the limbo starts with those values already in place. From there, each
 * test advances through Host: axis input, fixed runs, and RunUntil waits that fail the test when
 * their time limit passes. Each test ends by requiring that Host.errors is empty, meaning nothing
 * was logged as an error during the run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The limbo: the intro of the first visit, the progress shown on coming back from a world, the endless corridor
// (jobs.md J26–J28), on the limbo scene of example/Scenes.Limbo.cs.
public class LimboTests : GameTest
{
    // Scene 0 is just the menu's rig: it makes the save the limbo finds (Scenes.Init registers the limbo as scene 1).
    public LimboTests() { Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu)); }

    // New game from the menu (a fresh save): Menu.LoadNextLevel marks the way in and loads the next scene, the limbo.
    static void NewGame()
    {
        // Stepping once after the load gives the menu rig a frame to start before its global
        // values are written.
        Host.LoadScene(0);
        Host.Step();
        ValoresGlobales.instance.coming_from_menu = true;
        // The flag is written between the two loads, so the limbo sees an arrival from the menu as
        // soon as it starts.
        Host.LoadScene(1);
    }

    // Back from the overworlds 1..worlds: each one's PuertaInicial marked it done, and the tutorial of the first
    // limbo door was taken on entering it; the overworld then loads the limbo.
    static void BackFromWorlds(int worlds)
    {
        Host.LoadScene(0);
        Host.Step();
        // Marks worlds 0 to worlds - 1 as finished. For example, BackFromWorlds(1) sets only index
        // 0, and BackFromWorlds(4) sets the four entries whose indicators the final-door test
        // expects at full scale.
        for (int i = 0; i < worlds; i++) ValoresGlobales.instance.global_estado[i] = 1;
        ValoresGlobales.instance.tutoriales_estado[0] = 1;
        Host.LoadScene(1);
    }

    /// <summary>
    /// Uses Unity's implicit bool on the player object, so this is false while no player exists or
    /// it has been destroyed. It is true only once the player also accepts input, which is the end
    /// condition for intros and animations.
    /// </summary>
    static bool Free() { return Personaje.instance && Personaje.instance.puede_moverse; }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so asking for a door that is
    /// not there fails with an exception right here.
    /// </summary>
    static PuertaGlobal Door(string name) { return GameObject.Find(name).GetComponent<PuertaGlobal>(); }

    [Fact]
    public void Intro_lands_the_player_and_walking_to_the_centre_shows_the_doors_and_opens_the_first()
    {
        NewGame();
        // One step after loading, the intro has begun: the camera is zoomed in to size 1 and
        // centred on the first child of the rhombus's Parte1.
        Host.Step();
        Assert.Equal(1f, Camera.main.orthographicSize);
        // The cast to Vector2 drops z, so only x and y must agree, within a thousandth of a unit.
        Transform central = Object.FindObjectOfType<LimboController>().rombo.Find("Parte1").GetChild(0);
        Assert.True(((Vector2)(central.position - Camera.main.transform.position)).magnitude < 1e-3f);
        // The intro runs for many seconds, so the wait allows 40. When it ends, the player stands
        // at limbo_y and the rhombus object is inactive.
        Assert.True(Host.RunUntil(Free, 40f));
        Assert.Equal(Scenes.limbo_y, Personaje.instance.transform.position.y, 3);
        Assert.False(Object.FindObjectOfType<LimboController>().rombo.gameObject.activeSelf);
        // Puerta1's first detail starts fully transparent. The same renderer must reach alpha 1
        // once the doors are revealed.
        SpriteRenderer detalle = Door("Puerta1").detalles[0].GetComponent<SpriteRenderer>();
        Assert.Equal(0f, detalle.color.a);
        // While holding right, the colour selector's scale reference must be .1, and after 1.5 s
        // the player must be right of x = -90.
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1.5f);
        Assert.Equal(.1f, SelectorColoresBase.instance.scale_reference, 3);
        Assert.True(Personaje.instance.transform.position.x > -90f);
        // Reaching the centre takes control away again. Input is released only after that, and the
        // second 40 s wait covers the reveal of the doors.
        Assert.True(Host.RunUntil(() => !Free(), 5f));
        Host.SetAxis("Horizontal", 0f);
        Assert.True(Host.RunUntil(Free, 40f));

        // After the reveal, the player sits at limbo_centro and only Puerta0 is focusable and
        // shows its back panel. Zone 0's wall is raised 4 units above the line while zone 1's
        // stays on it. All five doors are active, the selector scale doubles to .2, and the camera
        // widens to size 18.
        PuertaGlobal puerta0 = Door("Puerta0");
        Assert.Equal(Scenes.limbo_centro, Personaje.instance.transform.position.x, 3);
        Assert.True(puerta0.GetComponent<FocusController>().habilitado);
        Assert.True(puerta0.transform.Find("BackPuerta").gameObject.activeSelf);
        Assert.False(Door("Puerta1").transform.Find("BackPuerta").gameObject.activeSelf);
        Assert.True(puerta0.GetComponent<Tutorial>().enabled);
        Assert.Equal(Scenes.limbo_y + 4f, GameObject.Find("MuroZona0").transform.position.y, 3);
        Assert.Equal(Scenes.limbo_y, GameObject.Find("MuroZona1").transform.position.y, 3);
        Assert.All(new[] { "PuertaFinal", "Puerta0", "Puerta1", "Puerta2", "Puerta3" }, n => Assert.True(Door(n).activa));
        Assert.Equal(.2f, SelectorColoresBase.instance.scale_reference, 3);
        Assert.Equal(18f, Camera.main.orthographicSize, 3);
        Assert.Equal(1f, detalle.color.a);
        // Puerta1's moving part has settled at its own slot in limbo_puertas_x.
        Assert.Equal(Scenes.limbo_puertas_x[1], Door("Puerta1")._puerta.position.x, 3);

        // Walking right again reaches the first door, whose tutorial starts showing. After input
        // is released, one more second lets the tutorial panel fade fully in.
        Host.SetAxis("Horizontal", 1f);
        Assert.True(Host.RunUntil(() => puerta0.GetComponent<Tutorial>().is_showing, 5f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(1f);
        Assert.Equal(1f, GameObject.Find("Interface Tutorial").GetComponent<CanvasGroup>().alpha);

        // The limbo's pause menu: white on black.
        Host.Press("Cancel");
        // One step lets the Cancel press be handled before the interface state is read.
        Host.Step();
        Transform menu = InGameInterfaceController.instance.grupo_menu.transform;
        Assert.Equal(InGameInterfaceController.interface_state.menu, InGameInterfaceController.instance.current_state);
        // Both colours are compared in one tuple, so a failure prints them together. The Back
        // image is black with alpha 0.
        Assert.Equal((new Color(0f, 0f, 0f, 0f), Color.white), (menu.Find("Back").GetComponent<Image>().color, menu.Find("Return/Rectangulo").GetComponent<Image>().color));
        // Host.errors holds errors logged during the run, so an empty list means the whole
        // sequence logged none.
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Back_from_the_first_world_the_lines_are_drawn_its_rhombus_lights_and_the_next_door_and_zone_open()
    {
        // With world 0 done, Puerta0's zone draws its lines. The first wait sees a line counted as
        // showing. The second waits until the first line's renderer has all four positions, the
        // last one on the fourth point child.
        BackFromWorlds(1);
        LimboDoorZone zona = GameObject.Find("Puerta0").GetComponent<LimboDoorZone>();
        LineRenderer linea = zona.lines[0].GetComponent<LineRenderer>();
        Assert.True(Host.RunUntil(() => zona.cantidad_de_lineas_mostrando > 0, 5f));
        Assert.True(Host.RunUntil(() => linea.numPositions == 4 && linea.GetPosition(3) == zona.lines[0].transform.GetChild(0).GetChild(3).position, 10f));
        // Bloom intensity above 1.9 marks the rhombus lighting up. Each wait starts where the
        // previous one ended, so the limits add up along the sequence.
        Assert.True(Host.RunUntil(() => Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().intensity > 1.9f, 15f));
        Assert.True(Host.RunUntil(Free, 40f));

        // Once the player is free, the trigger master is off and the lines are hidden again, with
        // the count and renderer positions back to zero.
        Assert.False(GameObject.Find("TriggerMaestro").GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0, zona.cantidad_de_lineas_mostrando);
        Assert.Equal(0, linea.numPositions);
        Transform indicadores = GameObject.Find("PuertaFinal").transform.Find("DetallesPuertaFinal/Indicadores");
        // Only the first final-door indicator is at full scale; the second is still at zero. The
        // walls of zones 0 and 1 are raised while zone 2's stays on the line.
        Assert.Equal(Vector3.one, indicadores.GetChild(0).GetChild(0).GetChild(0).GetChild(0).localScale);
        Assert.Equal(Vector3.zero, indicadores.GetChild(1).GetChild(0).GetChild(0).GetChild(0).localScale);
        Assert.Equal(Scenes.limbo_y + 4f, GameObject.Find("MuroZona0").transform.position.y, 3);
        Assert.Equal(Scenes.limbo_y + 4f, GameObject.Find("MuroZona1").transform.position.y, 3);
        Assert.Equal(Scenes.limbo_y, GameObject.Find("MuroZona2").transform.position.y, 3);
        Assert.True(Door("Puerta1").GetComponent<FocusController>().habilitado);
        Assert.False(Door("Puerta2").GetComponent<FocusController>().habilitado);
        // Host.Played lists the clips sent to that source, and a clip named back_0 must be among
        // them.
        Assert.Contains(Host.Played(GameObject.Find("AudioBackClosingDoor").GetComponent<AudioSource>()), c => c.name == "back_0");
        // The player ends at the first door's slot in limbo_puertas_x.
        Assert.Equal(Scenes.limbo_puertas_x[0], Personaje.instance.transform.position.x, 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void After_the_last_world_the_final_door_opens_and_blocks_pop_up_around_the_corridor_that_recentres_as_the_player_runs()
    {
        // All four worlds are marked done, and this longer sequence is given up to 60 s to free
        // the player.
        BackFromWorlds(4);
        Assert.True(Host.RunUntil(Free, 60f));
        PuertaGlobal final = Door("PuertaFinal");
        Assert.True(final.GetComponent<FocusController>().habilitado);
        // Limites must no longer be findable, and RandomShapes' second child must be inactive.
        Assert.Null(GameObject.Find("Limites"));
        Assert.False(GameObject.Find("RandomShapes").transform.GetChild(1).gameObject.activeSelf);
        Transform indicadores = final.transform.Find("DetallesPuertaFinal/Indicadores");
        // All four indicators of the final door are at full scale, one per finished world.
        for (int i = 0; i < 4; i++) Assert.Equal(Vector3.one, indicadores.GetChild(i).GetChild(0).GetChild(0).GetChild(0).localScale);

        LimboController limbo = Object.FindObjectOfType<LimboController>();
        // Holding right for 20 s carries the player more than 100 units past limbo_centro. For
        // example, with limbo_centro = c, the door and particles must then be at c + 200.
        Host.SetAxis("Horizontal", 1f);
        Host.Run(20f);
        // Past 100 units right of the centre, the centre moves 200 units right: the door, the particles, the shapes and blocks.
        float centro = Scenes.limbo_centro + 200f;
        Assert.True(Personaje.instance.transform.position.x > Scenes.limbo_centro + 100f);
        Assert.Equal(centro, final.transform.position.x, 3);
        Assert.Equal(centro, GameObject.Find("BackgroundParticles").transform.position.x, 3);
        // RandomShapes follows the new centre with a fixed offset of 71 on x and sits at z = -10.
        Assert.Equal(new Vector3(centro + 71f, 0f, -10f), GameObject.Find("RandomShapes").transform.position);
        // current_block equal to blocks.Length means every block has been placed. Each one must be
        // active and between 8 and 40 units from the new centre on x.
        Assert.Equal(limbo.blocks.Length, limbo.current_block);
        Assert.All(limbo.blocks, b => Assert.True(b.gameObject.activeSelf && Mathf.Abs(b.position.x - centro) >= 8f && Mathf.Abs(b.position.x - centro) <= 40f));
        float cutoff;
        // The closing-door source's mixer exposes param_cutoff, which must read 5000 to one
        // decimal after the run.
        GameObject.Find("AudioBackClosingDoor").GetComponent<AudioSource>().outputAudioMixerGroup.audioMixer.GetFloat("param_cutoff", out cutoff);
        Assert.Equal(5000f, cutoff, 1);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_zone_line_is_shown_whole_hidden_drawn_reversed_and_drawn_without_halo()
    {
        // After a new game and one step, Puerta1's first line is driven directly through its own
        // methods.
        NewGame();
        Host.Step();
        DrawLineController line = GameObject.Find("Puerta1").GetComponent<LimboDoorZone>().lines[0];
        LineRenderer linea = line.GetComponent<LineRenderer>();
        Transform puntos = line.transform.GetChild(0);
        // The line's object is activated first, because Unity cannot run coroutines on an inactive
        // object.
        line.gameObject.SetActive(true);
        // Showing the line whole gives four positions, one per point child in order. The end
        // points are white and the second point is transparent white.
        line.MostrarLineaCompleta();
        Assert.Equal(4, linea.numPositions);
        for (int i = 0; i < 4; i++) Assert.Equal(puntos.GetChild(i).position, linea.GetPosition(i));
        Assert.Equal(Color.white, puntos.GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.white, puntos.GetChild(3).GetComponent<SpriteRenderer>().color);
        Assert.Equal(new Color(1f, 1f, 1f, 0f), puntos.GetChild(1).GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.white, linea.material.color);

        // The coroutines are started by name, so these strings must match methods of
        // DrawLineController. Hiding ends with the renderer holding no positions.
        line.StartCoroutine("OcultarIndicadorCompleto");
        Assert.True(Host.RunUntil(() => linea.numPositions == 0, 10f));
        // The reversed draw starts from the last point: position 0 equals point 3 and position 3
        // equals point 0.
        line.StartCoroutine("MostrarIndicadorCompletoInvertido");
        Assert.True(Host.RunUntil(() => linea.numPositions == 4 && linea.GetPosition(3) == puntos.GetChild(0).position, 10f));
        Assert.Equal(puntos.GetChild(3).position, linea.GetPosition(0));

        LimboDoorZone zona = GameObject.Find("Puerta2").GetComponent<LimboDoorZone>();
        // With point_halo cleared, the zone still draws. The count goes to 1, then back to 0,
        // while the renderer keeps its four positions.
        zona.lines[0].point_halo = null;
        zona.MostrarLineasZona(true);
        Assert.Equal(1, zona.cantidad_de_lineas_mostrando);
        Assert.True(Host.RunUntil(() => zona.cantidad_de_lineas_mostrando == 0, 10f));
        Assert.Equal(4, zona.lines[0].GetComponent<LineRenderer>().numPositions);
        Assert.Empty(Host.errors);
    }
}
