/*
 * Tests how each kind of scene starts. The constructor registers a menu scene at build index 0 and
 * a limbo scene at index 1. The static builders Level and Overworld register further scenes, which
 * a test adds before it loads them. Each test loads a scene through Host, steps frames, and checks
 * where the player and camera land, the transition and overlay values, and the ValoresGlobales
 * flags. FromMenu reproduces the state the menu leaves, so the return-from-menu paths can be
 * checked. Every test ends by requiring that Host recorded no errors.
 */
using UnityEngine;
using Xunit;

// J02: the start of each scene type (Initializer, Controlador).
public class SceneStartTests : GameTest
{
    /// <summary>
    /// Runs before every test, so scenes 0 and 1 are registered in each one; scene 0 is rigged as
    /// the menu type and scene 1 comes from Scenes.Limbo.
    /// </summary>
    public SceneStartTests()
    {
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.AddScene(1, "Niveles/1 - Limbo", Scenes.Limbo);
    }

    // A level (or the ending) whose exit is "PuertaInicial"; a level has two MasterTargets.
    internal static void Level(int index, System.Action extra = null, Initializer.type type = Initializer.type.level)
    {
        // The lambda runs when the scene is loaded, not when Level is called, so extra and type
        // are captured; extra runs after the rig and before the player, the door and the targets
        // are made.
        Host.AddScene(index, "Niveles/" + index + " - Nivel", () =>
        {
            Scenes.Rig(type);
            if (extra != null) extra();
            Scenes.Player(new Vector3(-10f, -10f, 0f));
            Scenes.Door("PuertaInicial", new Vector3(5f, 3f, 0f));
            // The type is part of the loop condition, so an ending gets no MasterTargets, while a
            // level gets two, at (20, 20) and (40, 20).
            for (int i = 0; type == Initializer.type.level && i < 2; i++)
            {
                MasterTarget master = Scenes.Make<MasterTarget>("MasterTarget" + i);
                master.transform.position = new Vector3(20f * (i + 1), 20f, 0f);
                master.target1 = Node("Target1", master.transform);
                master.target2 = Node("Target2", master.transform);
            }
        });
    }

    // A node of a MasterTarget: its sprite, "Front" and "Efecto" sprites as children 0 and 1.
    static Target Node(string name, Transform parent)
    {
        // The node's sprite and its children's sprites are left unset here; the first test expects
        // the scene start to fill all three.
        SpriteRenderer nodo = Scenes.Make<SpriteRenderer>(name, parent);
        nodo.transform.localPosition = Vector3.zero;
        Scenes.Make<SpriteRenderer>("Front", nodo.transform);
        Scenes.Make<SpriteRenderer>("Efecto", nodo.transform);
        Scenes.Add<BoxCollider2D>(nodo.gameObject).isTrigger = true;
        Target target = Scenes.Add<Target>(nodo.gameObject);
        target.highlight_on_start = false;
        return target;
    }

    // Overworld 1 (build index 2): PuertaInicial, the door of level 3, a solid whose position is saved.
    internal static void Overworld(bool overlay = true, int paleta = 0)
    {
        Host.AddScene(2, "Niveles/1 - Overworld", () =>
        {
            Scenes.Rig(Initializer.type.overworld);
            // Solidos is found by name, so Scenes.Rig must already have created it with a
            // SelectorColoresBase, or GetComponent is called on null.
            GameObject.Find("Solidos").GetComponent<SelectorColoresBase>().paleta_id = paleta;
            if (overlay) Scenes.Overlay();
            Scenes.Player(Vector3.zero);
            // SavePos0 starts at (0, -3); the return-from-menu test moves it to (3, -5) and
            // expects it to be back there after the reload.
            Scenes.Solid(new Vector3(0f, -3f, 0f), new Vector3(2f, 1f, 1f), "SavePos0").save_last_position = true;
            Transform puertas = new GameObject("Puertas").transform;
            // Both doors hang under Puertas: PuertaInicial is the first-visit exit, and Puerta0 is
            // the door the return test enters to reach the level.
            Scenes.Door("PuertaInicial", new Vector3(-8f, 0f, 0f), puertas);
            Scenes.Door("Puerta0", new Vector3(8f, 4f, 0f), puertas);
        });
    }

    // What the main menu leaves in ValoresGlobales before it loads the saved or the next scene (Menu.cs).
    internal static void FromMenu(Initializer.type type)
    {
        // The tests expect a start that uses this flag to clear it (the overworld with an overlay,
        // and limbo); the overworld without an overlay leaves it true.
        ValoresGlobales.instance.current_scene_type = type;
        ValoresGlobales.instance.coming_from_menu = true;
    }

    internal static bool Free(float seconds) { return Host.RunUntil(() => Personaje.instance.puede_moverse, seconds); }

    /// <summary>
    /// Keeps the object's x and y but replaces z, so a door's position can be compared with the
    /// player (z = -2) or with the camera (z = -15).
    /// </summary>
    static Vector3 At(string name, float z) { Vector3 p = GameObject.Find(name).transform.position; return new Vector3(p.x, p.y, z); }

    static void PlayerAndCameraAt(string door)
    {
        // Exact equality: the player and the camera must sit exactly on the door after the first
        // frame.
        Assert.Equal(At(door, -2f), Personaje.instance.transform.position);
        Assert.Equal(At(door, -15f), Camera.main.transform.position);
    }

    [Fact]
    public void Level_start_exits_PuertaInicial_and_gives_each_MasterTarget_its_shapes()
    {
        Level(3);
        Host.LoadScene(3);
        Host.Step();
        // One Step is enough for the level start to set the grey background, place the player and
        // camera, and leave the dissolve value at .01.
        Assert.Equal(new Color(.9f, .9f, .9f), Camera.main.backgroundColor);
        PlayerAndCameraAt("PuertaInicial");
        Assert.Equal(.01f, TransitionController.instance.dissolve_value);
        // Sprites are collected as node, Front, Efecto for each node, six per MasterTarget;
        // indexes 0–5 belong to the first MasterTarget found and 6–11 to the second.
        var sprites = new System.Collections.Generic.List<Sprite>();
        foreach (MasterTarget m in Object.FindObjectsOfType<MasterTarget>())
            foreach (Target t in new[] { m.target1, m.target2 })
                foreach (Transform r in new[] { t.transform, t.transform.GetChild(0), t.transform.GetChild(1) })
                    sprites.Add(r.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(sprites[0]);
        // Each MasterTarget uses one sprite for all six of its renderers, and the two
        // MasterTargets must use different sprites.
        Assert.All(sprites.GetRange(0, 6), s => Assert.Same(sprites[0], s));
        Assert.All(sprites.GetRange(6, 6), s => Assert.Same(sprites[6], s));
        Assert.NotSame(sprites[0], sprites[6]);

        Assert.True(Free(5f));
        // Once the player is free, one more second brings the dissolve value from .01 up to 1.
        Host.Run(1f);
        Assert.Equal(1f, TransitionController.instance.dissolve_value);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Ending_start_exits_PuertaInicial_under_a_kaleidoscope_camera_that_follows_the_main_camera()
    {
        Level(4, null, Initializer.type.ending);
        Host.LoadScene(4);
        Host.Step();
        PlayerAndCameraAt("PuertaInicial");
        // The follower on Kino.Mirror starts at speed 2.5; after two seconds it targets the main
        // camera and sits at the door's x = 5 and y = 3, to one decimal.
        FollowTargetContinuous kali = Kino.Mirror.instance.GetComponent<FollowTargetContinuous>();
        Assert.Equal(2.5f, kali.move_speed);
        Host.Run(2f);
        Assert.Same(Camera.main.transform, kali.target);
        Assert.Equal(5f, kali.transform.position.x, 1);
        Assert.Equal(3f, kali.transform.position.y, 1);
        Assert.True(Free(3f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Overworld_first_visit_exits_PuertaInicial_and_a_return_from_the_menu_exits_the_door_entered_with_its_moved_objects()
    {
        Overworld();
        Level(3);
        Host.LoadScene(2);
        Host.Step();
        PlayerAndCameraAt("PuertaInicial");
        Assert.True(Free(5f));

        GameObject.Find("SavePos0").transform.position = new Vector3(3f, -5f, 0f);
        // Switching to vertical before entering Puerta0 makes the later return expect the camera
        // turned 90 degrees about z.
        Personaje.instance.tipo_actual = Personaje.tipo_movimiento.vertical;
        GameObject.Find("Puerta0").GetComponent<PuertaGlobal>().Entrar();
        Assert.True(Host.RunUntil(() => ValoresGlobales.instance.current_scene_type == Initializer.type.level, 5f));
        Assert.True(Free(5f));

        FromMenu(Initializer.type.overworld);
        // The overlay is already fully opaque before the first frame of the reloaded overworld
        // runs.
        Host.LoadScene(2);
        Assert.Equal(1f, FondoOpaco.instance.alpha);
        Host.Step();
        PlayerAndCameraAt("Puerta0");
        Assert.Equal(90f, Camera.main.transform.eulerAngles.z, 3);
        Assert.Equal(new Vector3(3f, -5f, 0f), GameObject.Find("SavePos0").transform.position);
        Assert.False(ValoresGlobales.instance.coming_from_menu);
        // For two seconds after the return the player is still held; it is freed within four more,
        // and by then the overlay has faded to 0.
        Host.Run(2f);
        Assert.False(Personaje.instance.puede_moverse);
        Assert.True(Free(4f));
        Assert.Equal(0f, FondoOpaco.instance.alpha);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Overworld_from_the_menu_without_an_overlay_skips_the_fade_in()
    {
        Overworld(overlay: false);
        // Loading the menu first gives the overworld a previous scene; without an overlay
        // coming_from_menu stays set and the player is free within 2.5 seconds.
        Host.LoadScene(0);
        FromMenu(Initializer.type.overworld);
        Host.LoadScene(2);
        Host.Step();
        Assert.True(ValoresGlobales.instance.coming_from_menu);
        Assert.True(Free(2.5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Menu_start_frames_the_camera_and_a_first_limbo_visit_from_it_starts_the_intro_with_no_overlay()
    {
        Host.LoadScene(0);
        Host.Step();
        Assert.Equal(1f, SelectorColoresBase.instance.scale_reference);
        // The menu start frames the camera at (0, -2.5, -15) with an orthographic size of 7.
        Assert.Equal(new Vector3(0f, -2.5f, -15f), Camera.main.transform.position);
        Assert.Equal(7f, Camera.main.orthographicSize);

        FromMenu(Initializer.type.limbo);
        Host.LoadScene(1);
        // For a first limbo visit from the menu the overlay starts transparent, and the camera
        // opens on a black background at (-71, -60, -15) with size 1.
        Assert.Equal(0f, FondoOpaco.instance.alpha);
        Host.Step();
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        Assert.Equal(new Vector3(-71f, -60f, -15f), Camera.main.transform.position);
        Assert.Equal(1f, Camera.main.orthographicSize);
        Assert.False(ValoresGlobales.instance.coming_from_menu);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Limbo_after_the_first_world_exits_Puerta0_and_starts_the_limbo_particles()
    {
        Overworld();
        Host.LoadScene(2);
        Assert.True(Free(5f));
        // Entering the overworld's PuertaInicial leads to limbo, where the player comes out at
        // limbo's Puerta0.
        GameObject.Find("PuertaInicial").GetComponent<PuertaGlobal>().Entrar();
        Assert.True(Host.RunUntil(() => ValoresGlobales.instance.current_scene_type == Initializer.type.limbo, 5f));
        Host.Step();
        PlayerAndCameraAt("Puerta0");
        Assert.True(GameObject.Find("BackgroundParticles").GetComponent<ParticleSystem>().isPlaying);
        // BackPuerta is inactive on the first frame and active within half a second.
        GameObject back = GameObject.Find("Puerta0").transform.Find("BackPuerta").gameObject;
        Assert.False(back.activeSelf);
        Host.Run(.5f);
        Assert.True(back.activeSelf);
        Assert.Empty(Host.errors);
    }
}
