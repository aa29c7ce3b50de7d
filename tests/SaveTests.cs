/*
 * Checks how ValoresGlobales reads, writes, sizes and clears the binary save file as scenes of
 * each rig type load. Files are written and read directly with BinaryFormatter through the
 * internal Write and Read helpers, which PauseTests also uses to seed a save. Calling Scenes.Init
 * on data_path and then re-adding and reloading a scene begins a second start over the same
 * folder. What that start finds therefore comes from the file, not from memory.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void Menu_start_writes_the_save_a_second_start_loads_it_and_delete_removes_it()
    {
        // On the first start the menu creates the save within one step.
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        Host.Step();
        Assert.True(File.Exists(SaveFile));
        Assert.Empty(Host.errors);

        Scenes.Init(data_path);
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        // The second start loads four global states and volume 1; DeleteData removes the file and
        // resets the last level to -1.
        Assert.True(ValoresGlobales.instance.Load());
        Assert.Equal(4, ValoresGlobales.instance.global_estado.Length);
        Assert.Equal(1f, ValoresGlobales.instance.configuracion_actual.nuevo_volumen);

        ValoresGlobales.instance.DeleteData();
        Assert.False(File.Exists(SaveFile));
        Assert.Equal(-1, ValoresGlobales.instance.last_saved_level);
    }

    // A save file as an earlier run of the game left it.
    internal static void Write(string file, int version, int last_saved_level, params int[] global_estado)
    {
        var data = new GameSavedData { version = version, last_saved_level = last_saved_level, global_estado = global_estado, tutoriales_estado = new int[2] };
        data.configuracion_guardada = new GameSavedData.configuracion { nueva_calidad = 2, nuevo_volumen = 1f, nuevo_tilt = true, nuevo_antialiasing = true };
        using (FileStream f = File.Create(file)) new BinaryFormatter().Serialize(f, data);
    }

    internal static GameSavedData Read(string file)
    {
        // Deserialises the whole file; the cast fails if the stored object is not a GameSavedData.
        using (FileStream f = File.OpenRead(file)) return (GameSavedData)new BinaryFormatter().Deserialize(f);
    }

    static void Limbo() { Scenes.Rig(Initializer.type.limbo); }

    // The game starts on the menu (the rig of scene 0), with a stand-in of the limbo as scene 1.
    static void StartOnMenu()
    {
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.AddScene(1, "Niveles/1 - Limbo", Limbo);
        Host.LoadScene(0);
    }

    // An overworld: its doors, a moved block (SavePos0), a rotation point (RotPoint0) and a block that is not kept; with the
    // mechanics, also a door key, two zones, a switch and a negative zone, laid out as their Awake and Show look them up.
    static void Overworld(bool mechanics)
    {
        Scenes.Rig(Initializer.type.overworld);
        Scenes.Player(new Vector3(0f, 0f, -2f));
        Scenes.Door("PuertaInicial", Vector3.zero);
        Scenes.Door("Puerta0", new Vector3(10f, 0f, 0f));
        Scenes.Door("Puerta1", new Vector3(20f, 0f, 0f));
        Scenes.Solid(new Vector3(5f, 5f, 0f), Vector3.one, "SavePos0").save_last_position = true;
        Scenes.Solid(new Vector3(5f, -5f, 0f), Vector3.one);
        ObjetosQueRotan rot = Scenes.Make<ObjetosQueRotan>("RotPoint0");
        rot.transform.position = new Vector3(-5f, 0f, 0f);
        rot.objects_to_rotate = new[] { Scenes.Solid(new Vector3(-5f, 2f, 0f), new Vector3(1f, 3f, 1f), "Rotado").transform };
        rot.cross_sprite = Scenes.Make<SpriteRenderer>("Cruz", rot.transform);
        // Without the mechanics, the scene holds only the doors, the blocks and the rotation
        // point.
        if (!mechanics) return;
        Scenes.Make<PuertaTrigger>("PuertaTrigger0");
        Scenes.Make<ControlZona>("Zona0");
        Scenes.Make<ControlZona>("Zona1");
        Interruptor interruptor = Mechanic<Interruptor>("Interruptor_0", "outline_right");
        // The switch's circles go under its inside child; its other outlines sit beside the right
        // one under the switch itself.
        foreach (string n in new[] { "right_circle", "left_circle" }) Scenes.Make<Transform>(n, interruptor._inside);
        foreach (string n in new[] { "outline_left", "outline_center" }) Scenes.Make<SpriteRenderer>(n, interruptor.transform);
        BloqueNegativo nega = Mechanic<BloqueNegativo>("BloqueNegativo0", "outline");
        Scenes.Make<Transform>("objective_shape", nega.transform);
        nega.objective_area = Scenes.Make<BoxCollider2D>("objective_area", nega.transform).transform;
    }

    /// <summary>
    /// Creates a named mechanic, gives it an inside child and an outline sprite child, and stores
    /// both in its fields.
    /// </summary>
    static T Mechanic<T>(string name, string outline) where T : MecanicaGeneral
    {
        T m = Scenes.Make<T>(name);
        m._inside = Scenes.Make<Transform>("inside", m.transform);
        m._outline = Scenes.Make<SpriteRenderer>(outline, m.transform).transform;
        return m;
    }

    [Fact]
    public void A_save_of_another_version_is_deleted_and_the_menu_offers_a_new_game()
    {
        // A version 2 save at level 5 is replaced by a fresh version 1 save at -1 with zeroed
        // globals. The menu then offers NEW GAME, with the new-game button inactive.
        Write(SaveFile, 2, 5, 1, 1, 1, 0);
        Host.AddScene(0, "Niveles/0 - Main", Scenes.Menu);
        Host.LoadScene(0);
        Host.Step();
        GameSavedData data = Read(SaveFile);
        Assert.Equal((1, -1), (data.version, data.last_saved_level));
        Assert.Equal(new int[4], data.global_estado);
        Menu menu = Object.FindObjectOfType<Menu>();
        Assert.Equal("NEW GAME", menu.comenzar_option.text);
        Assert.False(menu.nueva_partida_boton.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Each_scene_load_chooses_by_scene_type_and_save_state()
    {
        Host.AddScene(1, "Niveles/1 - Limbo", Limbo);
        Host.AddScene(3, "Niveles/3 - Nivel", () => Scenes.Rig(Initializer.type.level));
        // A level loaded with no save writes one whose last level is -1.
        Host.LoadScene(3);
        ValoresGlobales v = ValoresGlobales.instance;
        Assert.Equal(4, v.global_estado.Length);
        Assert.Equal(-1, Read(SaveFile).last_saved_level);

        // The first limbo load sets the initial situation, saves level 1 and leaves the door
        // states null.
        Host.LoadScene(1);
        Assert.Equal(ValoresGlobales.situacion.inicial, v.current_situacion);
        Assert.Equal(1, Read(SaveFile).last_saved_level);
        Assert.Null(v.puertas_estado);

        Host.LoadScene(3);
        Assert.Equal(ValoresGlobales.situacion.inicial, v.current_situacion);
        Assert.Equal(1, v.last_saved_level);

        // The second limbo load switches the situation to comenzado.
        Host.LoadScene(1);
        Assert.Equal(ValoresGlobales.situacion.comenzado, v.current_situacion);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_new_overworld_sizes_the_saved_arrays_from_its_objects_and_shows_its_mechanics()
    {
        StartOnMenu();
        Host.AddScene(2, "Niveles/1 - Mundo", () => Overworld(true));
        Host.LoadScene(1);
        Host.LoadScene(2);
        GameSavedData data = Read(SaveFile);
        Assert.Equal((2, -1), (data.last_saved_level, data.id_puerta));
        // Door arrays have two entries, one for each of Puerta0 and Puerta1. The moved-object,
        // rotation, switch and negative-zone arrays have one entry each.
        Assert.Equal((2, 2, 2, 2), (data.puertas_estado.Length, data.puertas_ya_visitadas.Length, data.triggers_estado.Length, data.zonas_estado.Length));
        Assert.Equal((1, 1, 1, 1), (data.objetos_trasladados.Length, data.pos_objeto_rotado.Length, data.interruptores_estado.Length, data.zonas_negativas_estado.Length));
        Assert.True(Object.FindObjectOfType<Interruptor>().showing);
        Assert.True(Object.FindObjectOfType<BloqueNegativo>().showing);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_overworld_keeps_the_moved_objects_and_the_next_start_puts_them_back()
    {
        Host.AddScene(2, "Niveles/1 - Mundo", () => Overworld(false));
        Host.AddScene(3, "Niveles/3 - Nivel", () => Scenes.Rig(Initializer.type.level));
        Host.LoadScene(2);
        Host.Step();
        Transform bloque = GameObject.Find("SavePos0").transform;
        Assert.Equal(new Vector3(5f, 5f, 0f), bloque.position);

        // Moves and stretches the kept block and moves the rotation point, then saves before
        // leaving to scene 3.
        bloque.position = new Vector3(8f, 1f, 0f);
        bloque.localScale = new Vector3(2f, 1f, 1f);
        GameObject.Find("RotPoint0").transform.position = new Vector3(-3f, 4f, 0f);
        ValoresGlobales.instance.SaveOverworldCurrentState();
        Host.LoadScene(3);

        Scenes.Init(data_path);
        Host.AddScene(2, "Niveles/1 - Mundo", () => Overworld(false));
        Host.LoadScene(2);
        Host.Step();
        bloque = GameObject.Find("SavePos0").transform;
        Assert.Equal((new Vector3(8f, 1f, 0f), new Vector3(2f, 1f, 1f)), (bloque.position, bloque.localScale));
        Vector3 rot = GameObject.Find("RotPoint0").transform.position;
        // Only x and y of the rotation point are compared.
        Assert.Equal((-3f, 4f), (rot.x, rot.y));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_completed_door_is_marked_only_where_doors_are_kept_and_finishing_the_game_clears_the_progress()
    {
        StartOnMenu();
        Host.AddScene(2, "Niveles/1 - Mundo", () => Overworld(false));
        Host.LoadScene(1);
        ValoresGlobales v = ValoresGlobales.instance;
        // In the limbo no door array exists, so marking a door leaves it null.
        v.ChangeStateDoor();
        Assert.Null(v.puertas_estado);

        Host.LoadScene(2);
        v.id_puerta = 1;
        // In the overworld, door id 1 sets entry 1 of the door states.
        v.ChangeStateDoor();
        Assert.Equal(new[] { 0, 1 }, v.puertas_estado);

        v.global_estado[0] = 1;
        // Finishing resets the save: last level -1, door id 0, and doors and globals all zero.
        v.FinishGame();
        GameSavedData data = Read(SaveFile);
        Assert.Equal((-1, 0), (data.last_saved_level, data.id_puerta));
        Assert.Equal(new int[2], data.puertas_estado);
        Assert.Equal(new int[4], data.global_estado);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void The_demo_never_writes_a_save()
    {
        Host.AddScene(0, "Niveles/0 - Main", () =>
        {
            Scenes.Rig(Initializer.type.menu);
            Object.FindObjectOfType<ValoresGlobales>().is_demo = true;
        });
        Host.AddScene(1, "Niveles/1 - Limbo", Limbo);
        Host.LoadScene(0);
        Host.LoadScene(1);
        // The level advances in memory to 1, but no file is ever created.
        Assert.Equal(1, ValoresGlobales.instance.last_saved_level);
        Assert.False(File.Exists(SaveFile));
        Assert.Empty(Host.errors);
    }
}
