// The game's scenes and prefabs built in code, laid out as the game's scene files would (they are not part of the sources).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class Scenes
{
    // A fresh start of the player: the save folder (null keeps Unity's), the prefabs the scripts load, the build list.
    public static void Init(string data_path)
    {
        // Prefabs and mechanic clips are registered before the two scenes, whose build methods are
        // handed over as delegates for indices 0 and 1.
        Host.Reset();
        if (data_path != null) Host.persistentDataPath = data_path;
        Prefabs();
        MechanicClips();
        Host.AddScene(0, "Niveles/0 - Main", Menu);
        Host.AddScene(1, "Niveles/1 - Limbo", Limbo);
    }

    // A new object with a component, under a parent at its place; the component's serialized fields get Unity's defaults.
    public static T Make<T>(string name, Transform parent = null, int layer = 0) where T : Component
    {
        // The layer is set at creation; Player passes 10 and Solid passes 8.
        var go = new GameObject(name) { layer = layer };
        // Unity's bool conversion treats a destroyed parent as absent; a child is moved to the
        // parent's origin, while an unparented object stays at the world origin.
        if (parent)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
        }
        return Add<T>(go);
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        // Every GameObject already owns a Transform, so that one is returned instead of adding
        // another, and Serialized is skipped for it.
        if (typeof(T) == typeof(Transform)) return (T)(Component)go.transform;
        return Serialized(go.AddComponent<T>());
    }

    // As Unity loads a component: serialized arrays, lists and strings are never null.
    public static T Serialized<T>(T c)
    {
        // Only public instance fields are visited, and those already set or readonly are left
        // alone: a null int[] becomes an empty int[], a null string becomes "", a null List<T> a
        // new empty list; interface-typed fields stay null.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(c) != null || f.IsInitOnly) continue;
            if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.FieldType == typeof(string)) f.SetValue(c, "");
            else if (typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsInterface) f.SetValue(c, Activator.CreateInstance(f.FieldType));
        }
        return c;
    }

    public static AudioClip Clip(string name, float length = 1f)
    {
        // Mono, 44100 Hz, not streamed; the sample count is length times 44100, so the default one
        // second gives 44100 samples and 30 seconds gives 1323000.
        return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
    }

    static void Prefabs()
    {
        // Each prefab is registered under a Resources-style path together with a factory that
        // builds it.
        Host.AddPrefab("Prefabs/Detalles/Particulas", () =>
        {
            ParticleSystem p = Make<ParticleSystem>("Particulas");
            Add<ControlParticles>(p.gameObject);
            return p.gameObject;
        });
        Host.AddPrefab("Prefabs/Personaje/ControlIndicadores", () =>
        {
            ControlIndicadores c = Make<ControlIndicadores>("ControlIndicadores");
            foreach (string n in new[] { "indicador_superior", "indicador_inferior", "indicador_action" }) Make<SpriteRenderer>(n, c.transform);
            return c.gameObject;
        });
        Host.AddPrefab("Prefabs/Personaje/DetalleSalto", () => Make<SpriteRenderer>("DetalleSalto").gameObject);
        Host.AddPrefab("Prefabs/CollisionController", () => Make<CollisionController>("CollisionController").gameObject);
        Host.AddPrefab("Prefabs/General/KaliEffect", () =>
        {
            Camera c = Make<Camera>("KaliEffect");
            Add<Kino.Mirror>(c.gameObject);
            return c.gameObject;
        });
        Host.AddPrefab("Prefabs/Onda", () =>
        {
            LineRenderer l = Make<LineRenderer>("Onda");
            // The wave line gets four child points, Punto0 to Punto3.
            for (int i = 0; i < 4; i++) Make<Transform>("Punto" + i, l.transform);
            Add<OndaController>(l.gameObject);
            return l.gameObject;
        });
    }

    // The singletons every scene holds, in the order their Awake must run (jobs.md R1).
    public static void Rig(Initializer.type type)
    {
        AudioController audio = Make<AudioController>("AudioController");
        // Every public AudioMixerGroup field gets a group named after the field, every AudioClip a
        // one-second clip, and every AudioClip[] eight 30-second clips named after the field plus
        // an index from 0 to 7.
        foreach (FieldInfo f in typeof(AudioController).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType == typeof(AudioMixerGroup)) f.SetValue(audio, new AudioMixerGroup { name = f.Name });
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, Clip(f.Name));
            else if (f.FieldType == typeof(AudioClip[]))
            {
                var clips = new AudioClip[8];
                for (int i = 0; i < clips.Length; i++) clips[i] = Clip(f.Name + i, 30f);
                f.SetValue(audio, clips);
            }
        }

        ValoresGlobales valores = Make<ValoresGlobales>("ValoresGlobales");
        Color[] colores = { new Color(.9f, .3f, .3f), new Color(.3f, .6f, .9f), new Color(.4f, .8f, .4f) };
        // All six palettes share one three-colour array, so an edit to any element shows in every
        // palette.
        valores.paleta0 = valores.paleta1 = valores.paleta2 = valores.paleta3 = valores.paleta4 = valores.paleta5 = colores;

        Controlador controlador = Make<Controlador>("Controlador");
        controlador.shapes = new[] { new Sprite { name = "shape0" }, new Sprite { name = "shape1" } };

        // The MainCamera tag makes Camera.main return this camera; FollowCamera and
        // FollowTargetContinuous rely on Camera.main.
        Camera camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographicSize = 18f;
        camera.transform.position = new Vector3(0f, 0f, -15f);
        Add<CameraController>(camera.gameObject);
        Add<BloomOptimized>(camera.gameObject);
        Add<TiltShift>(camera.gameObject);
        Add<Antialiasing>(camera.gameObject);

        TransitionController transition = Make<TransitionController>("TransitionController");
        transition.transition_plane = Make<MeshRenderer>("TransitionPlane", transition.transform);

        // This object carries SelectorColoresBase; Solid parents blocks under it and ChangeColor
        // recolours those children.
        Make<SelectorColoresBase>("Solidos");
        Make<Initializer>("Initializer").current_type = type;
        // Options builds the "Opciones" object that Menu and Pause later fetch with
        // GameObject.Find.
        Options();
        Make<EventSystem>("EventSystem");
    }

    static void Options()
    {
        OptionsMenu options = Make<OptionsMenu>("Opciones");
        options.fullscreenToggle = Make<Toggle>("Fullscreen", options.transform);
        options.tiltToggle = Make<Toggle>("TiltShift", options.transform);
        options.antialiasingToggle = Make<Toggle>("Antialiasing", options.transform);
        options.volumeSlider = Make<Slider>("Volume", options.transform);
        options.resolutionSlider = Make<Slider>("Resolution", options.transform);
        options.qualitySlider = Make<Slider>("Quality", options.transform);
        // Slider values map to quality level indices: with six quality names the range is 0 to 5.
        options.qualitySlider.maxValue = QualitySettings.names.Length - 1;
        options.resolution_text = Make<Text>("ResolutionText", options.transform);
        options.quality_text = Make<Text>("QualityText", options.transform);
        options.volume_text = Make<Text>("VolumeText", options.transform);
    }

    // The opaque overlay of a scene (a UI Image), faded in when coming from the menu.
    public static FondoOpaco Overlay()
    {
        Image image = Make<Image>("FondoOpaco");
        image.color = Color.black;
        return Add<FondoOpaco>(image.gameObject);
    }

    // The player (jobs.md R2): tag Player, layer 10, its children by index; its sensor counts as the player for the triggers.
    public static Personaje Player(Vector3 position)
    {
        // Layer 10 is passed to Make; solido_mask 1 << 8 equals 256 and selects layer 8, the layer
        // Solid puts blocks on.
        Personaje p = Make<Personaje>("Personaje", null, 10);
        p.tag = "Player";
        p.transform.position = position;
        p.solido_mask = 1 << 8;
        Add<BoxCollider2D>(p.gameObject).size = new Vector2(.9f, .9f);
        Add<Rigidbody2D>(p.gameObject);
        Make<LineRenderer>("Linea", p.transform);
        ParticleSystem particulas = Make<ParticleSystem>("Particulas", p.transform);
        Add<ParticleSystemRenderer>(particulas.gameObject).sharedMaterial = new Material();
        Make<ParticleSystem>("ParticulasAccion", p.transform);
        // The sensor shares the Player tag and layer 10, so triggers testing col.tag == "Player",
        // as InterruptorCarga does, react to it too; its radius starts at 0.
        CircleCollider2D sensor = Make<CircleCollider2D>("Sensor", p.transform, 10);
        sensor.tag = "Player";
        sensor.isTrigger = true;
        sensor.radius = 0f;
        return p;
    }

    // A one-unit solid block on the solids layer, a child of the colour selector as in the game's scenes.
    public static SolidoGeneral Solid(Vector3 position, Vector3 scale, string name = "Solido")
    {
        // Blocks go under SelectorColoresBase.instance once its Awake has set it, else under the
        // object named "Solidos"; if neither exists, Find returns null and this line throws.
        SolidoGeneral s = Make<SolidoGeneral>(name, SelectorColoresBase.instance ? SelectorColoresBase.instance.transform : GameObject.Find("Solidos").transform, 8);
        s.transform.position = position;
        s.transform.localScale = scale;
        Add<BoxCollider2D>(s.gameObject);
        // The block's SpriteRenderer lives on a child named "renderer", not on the block itself.
        Make<SpriteRenderer>("renderer", s.transform);
        return s;
    }

    // A door: its moving leaf, the three details, the back, the focus point and its trigger.
    public static PuertaGlobal Door(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        // The parent is attached before the position is set, so position stays a world position.
        if (parent) go.transform.parent = parent;
        go.transform.position = position;
        Transform puerta = Make<Transform>("Puerta", go.transform);
        var detalles = new Transform[3];
        for (int i = 0; i < detalles.Length; i++) detalles[i] = Make<SpriteRenderer>("Detalle" + i, go.transform).transform;
        Make<SpriteRenderer>("BackPuerta", go.transform);
        Add<FocusController>(go);
        BoxCollider2D trigger = Add<BoxCollider2D>(go);
        trigger.isTrigger = true;
        trigger.size = new Vector2(2f, 2f);
        // The leaf's SpriteRenderer is added here, on the Puerta child, and handed to the door
        // with its three details.
        PuertaGlobal door = Add<PuertaGlobal>(go);
        door._puerta = puerta;
        door.sprite_puerta = Add<SpriteRenderer>(puerta.gameObject);
        door.detalles = detalles;
        return door;
    }
}
