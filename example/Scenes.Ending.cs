// The final level and the endings, built in code as the game's scene files would lay them out (jobs.md J29–J34):
// the final level (30, the limbo's PuertaFinal), the ending cinematic (31, after the final level), the end screen
// "BetaEnd", the beta level whose end leads to it, the trailer (the last of the build list), and the demo's thanks screen (8).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public const int final_level = 30, ending_scene = 31, beta_end = 32, beta_level = 33, trailer_scene = 34, demo_end = 8;
    // The final level's last area: the end trigger stands where the camera pans to (EndLevelController: x = -60).
    public static readonly Vector3 final_end_area = new Vector3(-60f, 100f, 0f);

    public static void Endings()
    {
        Host.AddScene(final_level, "Niveles/Final/Nivel Final", FinalLevel);
        Host.AddScene(ending_scene, "Niveles/Final/Ending", Ending);
        Host.AddScene(beta_end, "Niveles/BetaEnd", BetaEnd);
        Host.AddScene(beta_level, "Niveles/Beta Final", BetaLevel);
        Host.AddScene(trailer_scene, "Niveles/Final/Trailer", Trailer);
        Host.AddScene(demo_end, "Niveles/Demo End", DemoEnd);
    }

    // The player walks right from PuertaInicial (x = 0): the light at x = 4, the four palette triggers and the parallax one
    // further on, the slow-motion trigger, and the last area with its rhombi and the credits.
    public static void FinalLevel()
    {
        Rig(Initializer.type.ending);
        Overlay();
        Pause();
        Player(Vector3.zero);
        Door("PuertaInicial", Vector3.zero);

        ControlLuz luz = Light<ControlLuz>(new Vector3(0f, 0f, -1f), 10f);
        Transform circulo = luz.transform.GetChild(0);
        Make<SpriteRenderer>("destello", circulo).gameObject.SetActive(false);
        MeshRenderer oscuridad = Make<MeshRenderer>("Oscuridad", luz.transform);
        oscuridad.enabled = false;
        Add<DarknessController>(oscuridad.gameObject).referencia = circulo;
        luz.rombos_final = Make<Transform>("RombosFinales");
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer rombo = Make<SpriteRenderer>("RomboFinal" + i, luz.rombos_final);
            rombo.transform.localScale = Vector3.zero;
            Add<FollowTargetContinuous>(rombo.gameObject).move_speed = 2.5f;
            Add<TrailRenderer>(Make<SpriteRenderer>("Centro", rombo.transform).gameObject);
        }
        luz.rombos_final.gameObject.SetActive(false);
        luz.destellos = Make<Transform>("Destellos");
        for (int i = 0; i < 4; i++) Make<LineRenderer>("Destello" + i, luz.destellos).transform.localRotation = Quaternion.Euler(0f, 0f, 45f * i);
        luz.onda_circular = Host.AddPrefab("Prefabs/NivelFinal/OndaCircular", () =>
        {
            SpriteRenderer onda = Make<SpriteRenderer>("OndaCircular");
            Add<OndaIndicador>(onda.gameObject).ancho_max = 40f;
            return onda.gameObject;
        });
        luz.particulas_back = Make<ParticleSystem>("ParticulasBack");

        Trigger<TriggerActivarLuzFinal>("TriggerLuz", new Vector3(4f, 0f)).luz = luz;
        for (int i = 0; i < 4; i++) Trigger<TriggerChangeColor>("TriggerColor" + i, new Vector3(70f + 10f * i, 0f)).numero_paleta = i + 1;
        TriggerEnableParallaxFollow parallax = Trigger<TriggerEnableParallaxFollow>("TriggerParallax", new Vector3(110f, 0f));
        parallax.particulas = Make<ParticleSystem>("ParticulasParallax");
        BackGroundParallax fondo = Make<BackGroundParallax>("FondoParallax");
        fondo.distancia = .5f;
        fondo.enabled = false;
        parallax.parallax_objects = new[] { fondo };
        ControlParticulasFinal particulas = Trigger<ControlParticulasFinal>("ParticulasFinales", new Vector3(120f, 0f));
        Make<ParticleSystem>("Choque", particulas.transform);

        EndLevelController fin = Trigger<EndLevelController>("FinNivel", final_end_area);
        fin.circle = circulo;
        fin.rombos_final = luz.rombos_final;
        fin.onda = luz.onda;

        // The credits: a transparent group whose GetChild(0).GetChild(0).GetChild(0) is the scrolling text.
        CanvasGroup creditos = Make<CanvasGroup>("Interface Creditos");
        creditos.alpha = 0f;
        Make<Text>("Texto", Make<RectTransform>("Scroll", Make<RectTransform>("Mascara", Make<RectTransform>("Panel", creditos.transform))));
    }

    // The light: children 0–3 are the circles (renderers off until lit), scaled to escala; the four rhombi wait hidden.
    static T Light<T>(Vector3 position, float escala) where T : Component
    {
        var go = new GameObject("Luz");
        go.transform.position = position;
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer circulo = Make<SpriteRenderer>("Circulo" + (i + 1), go.transform);
            circulo.enabled = false;
            circulo.transform.localScale = Vector3.one * escala;
        }
        Transform rombos = Make<Transform>("Rombos");
        rombos.position = position;
        for (int i = 0; i < 4; i++) Make<SpriteRenderer>("Rombo" + i, rombos);
        rombos.gameObject.SetActive(false);
        T luz = Add<T>(go);
        typeof(T).GetField("rombos_parent").SetValue(luz, rombos);
        typeof(T).GetField("onda").SetValue(luz, Resources.Load("Prefabs/Onda", typeof(GameObject)));
        return luz;
    }

    // A level trigger: its sprite (hidden by the script), a box the player walks into, and its script.
    static T Trigger<T>(string name, Vector3 position, float ancho = 1f, float alto = 4f) where T : Component
    {
        SpriteRenderer sprite = Make<SpriteRenderer>(name);
        sprite.transform.position = position;
        BoxCollider2D box = Add<BoxCollider2D>(sprite.gameObject);
        box.isTrigger = true;
        box.size = new Vector2(ancho, alto);
        return Add<T>(sprite.gameObject);
    }

    // The ending cinematic: the rhombus of the limbo's intro (Parte1: the central rhombus with its glow, the glitching
    // shards) and the logo's group.
    public static void Ending()
    {
        Rig(Initializer.type.none);
        EndingController ending = Make<EndingController>("EndingController");
        ending.onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
        ending.rombo = Make<Transform>("Rombo");
        ending.rombo.position = new Vector3(-71f, -60f, 0f);
        RomboPartes(ending.rombo, 0f);
        ending.grupo_logo = Make<CanvasGroup>("Logo");
        ending.grupo_logo.alpha = 0f;
        Label("Titulo", ending.grupo_logo.transform, "ETHEREAL").color = Color.black;
    }

    // The trailer: a level whose light lights by itself around the player; the menu's logo waits for the end.
    public static void Trailer()
    {
        Rig(Initializer.type.level);
        Overlay();
        Player(Vector3.zero);
        Door("PuertaInicial", Vector3.zero);
        Light<ControlLuzTrailer>(new Vector3(0f, 0f, -1f), 1f);
        Add<EscalarLerp>(Make<SpriteRenderer>("Marco").gameObject).transform.localScale = Vector3.one * 4f;

        Transform otra_camara = Make<Camera>("OtraCamara").transform;
        LogoEthereal logo = Make<LogoEthereal>("Logo", Make<RectTransform>("Canvas"));
        logo.play_on_awake = false;
        logo.otra_camara = otra_camara;
        logo.title = Label("Titulo", logo.transform, "ETHEREAL");
        logo.linea = Make<RectTransform>("Linea", logo.transform);
        logo.rombo = Shape("Rombo", logo.transform);
        logo.onda_sup = Shape("OndaSup", logo.transform);
        logo.onda_cen = Shape("OndaCen", logo.transform);
        logo.onda_inf = Shape("OndaInf", logo.transform);
        logo.back = Make<Image>("Back", logo.transform);
    }

    // "BetaEnd": "The End" on its own, then the menu.
    public static void BetaEnd()
    {
        Rig(Initializer.type.none);
        Label("TheEnd", Make<RectTransform>("Canvas"), "THE END").color = Color.black;
        Make<EndScreen>("EndScreen").color = Color.white;
    }

    // The beta's last level: its end (GoEnd) fades an opaque image and leads to "BetaEnd".
    public static void BetaLevel()
    {
        Rig(Initializer.type.level);
        Player(Vector3.zero);
        Door("PuertaInicial", Vector3.zero);
        Image fondo = Make<Image>("fondo_opaco", Make<RectTransform>("Canvas"));
        fondo.color = new Color(0f, 0f, 0f, 0f);
        Trigger<GoEnd>("GoEnd", new Vector3(4f, 0f)).fondo_opaco = fondo;
    }

    // The demo's thanks screen: a white opaque image over two texts, which start transparent.
    public static void DemoEnd()
    {
        Rig(Initializer.type.none);
        Transform canvas = Make<RectTransform>("Canvas");
        Label("Gracias", canvas, "THANKS FOR PLAYING");
        Label("Pronto", canvas, "ETHEREAL - COMING SOON");
        Make<Image>("fondo_opaco", canvas);
        Make<ControlFinalDemo>("ControlFinalDemo");
    }
}
