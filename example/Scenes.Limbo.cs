// The limbo, scene 1 ("Niveles/1 - Limbo"), built in code as the game's scene file would lay it out.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The limbo's line: the player walks along y = -60; the final door is at the centre, x = -71 (LimboController.origen).
    public const float limbo_y = -60f, limbo_centro = -71f;
    // The four world doors' x (Puerta0..Puerta3) and the zone wall that closes the way to each one.
    public static readonly float[] limbo_puertas_x = { -38f, -111f, -23f, -126f };
    public static readonly float[] limbo_muros_x = { -46f, -104f, -30f, -119f };

    public static void Limbo()
    {
        // Clips whose length times the limbo's cinematics.
        Host.AddResource("Audio/Cinematicas/Limbo Completo/camera", Clip("camera", 2.5f));
        Host.AddResource("Audio/Cinematicas/Limbo Final Completo/hide", Clip("hide", 3f));
        Host.AddResource("Audio/Cinematicas/Limbo Final Completo/rotation", Clip("rotation", 4f));

        Rig(Initializer.type.limbo);
        Overlay();
        Player(new Vector3(-96f, 40f, 0f));

        CanvasGroup tutorial = Make<CanvasGroup>("Interface Tutorial");
        tutorial.alpha = 0f;
        Make<Text>("Texto", tutorial.transform).text = "PRESS SPACE";

        Transform solidos = GameObject.Find("Solidos").transform;
        Transform limites = Make<Transform>("Limites", solidos);
        foreach (float x in new[] { -136f, -6f }) Solid(new Vector3(x, limbo_y, 0f), new Vector3(1f, 40f, 1f), "Limite").transform.parent = limites;

        // The intro's rhombus: Parte1 holds the central rhombus (with its glow) and the shards that glitch.
        LimboController limbo = Make<LimboController>("LimboController");
        limbo.onda = Resources.Load("Prefabs/Onda", typeof(GameObject)) as GameObject;
        limbo.rombo = Make<Transform>("Rombo");
        limbo.rombo.position = new Vector3(limbo_centro, limbo_y, 0f);
        RomboPartes(limbo.rombo, 45f);
        limbo.reflejo_distancia = Make<Transform>("ReflejoDistancia");
        limbo.reflejo_distancia.position = new Vector3(-96f, 40f, 0f);
        for (int i = 0; i < 2; i++) Make<SpriteRenderer>("Reflejo" + i, limbo.reflejo_distancia).transform.localScale = Vector3.zero;
        limbo.particulas_iniciales = Make<ParticleSystem>("ParticulasIniciales", limbo.transform);
        limbo.particulas_generales = Make<ParticleSystem>("BackgroundParticles");
        limbo.particulas_generales.transform.position = new Vector3(limbo_centro, limbo_y, 0f);
        limbo.entra_limbo = Make<ParticleSystem>("EntraLimbo", limbo.transform);
        limbo.blocks_parent = Make<Transform>("Bloques");
        limbo.blocks = new Transform[8];
        for (int i = 0; i < limbo.blocks.Length; i++)
        {
            SolidoGeneral bloque = Solid(new Vector3(limbo_centro, limbo_y + 3f, 0f), Vector3.one, "Bloque" + i);
            bloque.transform.parent = limbo.blocks_parent;
            bloque.gameObject.SetActive(false);
            limbo.blocks[i] = bloque.transform;
        }
        Make<AudioSource>("AudioBackClosingDoor");

        // The far shapes, the flash lines and the final glow.
        Transform shapes = Make<Transform>("RandomShapes");
        shapes.position = new Vector3(0f, 0f, -10f);
        Make<SpriteRenderer>("Figuras", shapes);
        Make<SpriteRenderer>("FigurasLimbo", shapes);
        DestelloConLineas destellos = Make<DestelloConLineas>("Destellos");
        for (int i = 0; i < 4; i++)
        {
            LineRenderer linea = Make<LineRenderer>("Destello" + i, destellos.transform);
            linea.transform.localRotation = Quaternion.Euler(0f, 0f, 45f * i);
            linea.widthMultiplier = 0f;
        }
        Transform glow_final = Make<Transform>("GlowFinal");
        glow_final.position = new Vector3(limbo_centro, limbo_y + 4f, -1f);
        SpriteRenderer glow_final_rombo = Make<SpriteRenderer>("Rombo", glow_final);
        glow_final_rombo.transform.localScale = Vector3.zero;
        Make<SpriteRenderer>("Brillo", glow_final_rombo.transform);

        // The doors, hidden until the intro shows them (custom_initial_alpha 0).
        GameObject puertas = new GameObject("Puertas");
        limbo.puertas = puertas;
        PuertaGlobal final = FinalDoor(puertas.transform);
        var mundos = new PuertaGlobal[4];
        // The halo the zone lines carry along as they are drawn: a prefab the scene refers to.
        GameObject halo = Host.AddPrefab("Prefabs/Detalles/HaloLinea", () => Make<SpriteRenderer>("HaloLinea").gameObject);
        for (int k = 0; k < 4; k++) mundos[k] = WorldDoor(k, puertas.transform, final, halo);

        // The glowing centre that calls the player and reveals the doors.
        TriggerShowPuertaLimbo trigger = Make<TriggerShowPuertaLimbo>("TriggerMaestro");
        trigger.transform.position = new Vector3(limbo_centro, limbo_y, 0f);
        BoxCollider2D caja = Add<BoxCollider2D>(trigger.gameObject);
        caja.isTrigger = true;
        caja.size = new Vector2(6f, 6f);
        trigger.glow_centro = Make<Transform>("GlowCentro", trigger.transform);
        trigger.glow_centro.localRotation = Quaternion.Euler(0f, 0f, 45f);
        for (int i = 0; i < 4; i++) Make<SpriteRenderer>("Parte" + i, trigger.glow_centro).transform.localPosition = Quaternion.Euler(0f, 0f, 90f * i) * Vector3.right * .25f;
        Make<SpriteRenderer>("Centro", trigger.glow_centro).transform.localScale = Vector3.one * .2f;
        trigger.focus = Make<FocusController>("FocusCentro");
        trigger.focus.transform.position = trigger.transform.position;
        trigger.focus.habilitado = true;
        trigger.focus.radio = 10f;
        trigger.focus.gameObject.SetActive(false);
        trigger.puertas = new[] { final, mundos[3], mundos[2], mundos[1], mundos[0] };
        trigger.bloques_primera_puerta = mundos[0].GetComponent<LimboDoorZone>().objects_to_move;
        limbo.trigger_maestro = trigger.gameObject;

        // The pause menu and the keyboard pause list every gameplay scene holds.
        Pause();
        PauseList();
    }

    // A limbo door: the basic door, hidden until the intro shows it (custom_initial_alpha 0).
    static PuertaGlobal LimboDoor(string name, float x, Transform parent)
    {
        PuertaGlobal door = Door(name, new Vector3(x, limbo_y, 0f), parent);
        door.custom_initial_alpha = 0f;
        return door;
    }

    // "PuertaFinal": its glow goes first (the intro grows GetChild(0)); DetallesPuertaFinal holds the title and the
    // four indicators, each a bulb whose GetChild(0).GetChild(0) is the rhombus lit by one world, filled by its child.
    static PuertaGlobal FinalDoor(Transform parent)
    {
        PuertaGlobal door = LimboDoor("PuertaFinal", limbo_centro, parent);
        SpriteRenderer glow = Make<SpriteRenderer>("Glow", door.transform);
        Make<SpriteRenderer>("Brillo", glow.transform);
        foreach (Transform t in door.transform) if (t != glow.transform) { t.parent = null; t.parent = door.transform; }

        Transform detalles = Make<Transform>("DetallesPuertaFinal", door.transform);
        Make<SpriteRenderer>("Titulo", detalles).transform.localPosition = new Vector3(0f, -2f, 0f);
        Transform indicadores = Make<Transform>("Indicadores", detalles);
        indicadores.localPosition = new Vector3(0f, 4f, 0f);
        indicadores.localRotation = Quaternion.Euler(0f, 0f, 45f);
        for (int k = 0; k < 4; k++)
        {
            SpriteRenderer bombilla = Make<SpriteRenderer>("Indicador" + k, indicadores);
            bombilla.transform.localPosition = Quaternion.Euler(0f, 0f, 90f * k) * Vector3.right * 1.5f;
            Transform soporte = Make<Transform>("Soporte", bombilla.transform);
            SpriteRenderer rombo = Make<SpriteRenderer>("Rombo", soporte);
            Make<SpriteRenderer>("Relleno", rombo.transform).transform.localScale = Vector3.zero;
        }
        return door;
    }

    // "Puerta<k>": DetallesPuertaGlobal (frame, rays, centre), its zone (a wall that slides up) with the lines drawn
    // from the door to its rhombus on the final door, and on the first door its tutorial, enabled by the intro.
    static PuertaGlobal WorldDoor(int k, Transform parent, PuertaGlobal final, GameObject halo)
    {
        PuertaGlobal door = LimboDoor("Puerta" + k, limbo_puertas_x[k], parent);
        Transform detalles = Make<Transform>("DetallesPuertaGlobal", door.transform);
        Make<SpriteRenderer>("Marco", detalles);
        Transform rayos = Make<Transform>("Rayos", detalles);
        for (int i = 0; i < 6; i++)
        {
            SpriteRenderer rayo = Make<SpriteRenderer>("Rayo" + i, rayos);
            rayo.transform.localRotation = Quaternion.Euler(0f, 0f, 60f * i);
            Add<LineRenderer>(rayo.gameObject).widthMultiplier = 0f;
        }
        SpriteRenderer centro = Make<SpriteRenderer>("Centro", detalles);
        Make<SpriteRenderer>("Brillo", centro.transform);

        SolidoGeneral muro = Solid(new Vector3(limbo_muros_x[k], limbo_y, 0f), new Vector3(1f, 3f, 1f), "MuroZona" + k);
        Add<MoveOnCompletedZone>(muro.gameObject).desplazamiento = new Vector3(0f, 4f, 0f);

        LimboDoorZone zona = Add<LimboDoorZone>(door.gameObject);
        zona.objects_to_move = new[] { muro.GetComponent<MoveOnCompletedZone>() };
        Vector3 rombo = final.transform.position + new Vector3(0f, 4f, 0f) + Quaternion.Euler(0f, 0f, 45f + 90f * k) * Vector3.right * 1.5f;
        Vector3 inicio = door.transform.position + Vector3.up * 2f;
        float alto = limbo_y + 12f + k;
        zona.lines = new[] { ZoneLine("Linea" + k, door.transform, halo, inicio, new Vector3(inicio.x, alto, 0f), new Vector3(rombo.x, alto, 0f), rombo) };

        if (k == 0) Add<Tutorial>(door.gameObject).enabled = false;   // tuto_index 0: white text on the black limbo
        return door;
    }

    // A zone line (DrawLineController), hidden until drawn: its LineRenderer, the points under GetChild(0), the halo.
    static DrawLineController ZoneLine(string name, Transform parent, GameObject halo, params Vector3[] puntos)
    {
        LineRenderer linea = Make<LineRenderer>(name, parent);
        linea.transform.position = puntos[0];
        linea.numPositions = 0;
        Transform contenedor = Make<Transform>("Puntos", linea.transform);
        for (int i = 0; i < puntos.Length; i++)
        {
            SpriteRenderer punto = Make<SpriteRenderer>("Punto" + i, contenedor);
            punto.transform.position = puntos[i];
            punto.color = new Color(1f, 1f, 1f, 0f);
        }
        DrawLineController line = Add<DrawLineController>(linea.gameObject);
        line.point_halo = halo;
        line.gameObject.SetActive(false);
        return line;
    }

    // Parte1 of a rhombus: the central rhombus (with its glow) and the shards that glitch.
    static void RomboPartes(Transform rombo, float giro_central)
    {
        Transform partes = Make<Transform>("Parte1", rombo);
        SpriteRenderer central = Make<SpriteRenderer>("RomboCentral", partes);
        central.transform.localScale = Vector3.one * .5f;
        central.transform.localRotation = Quaternion.Euler(0f, 0f, giro_central);
        Make<SpriteRenderer>("Brillo", central.transform);
        for (int i = 0; i < 4; i++)
        {
            Transform fragmentos = Make<Transform>("Fragmentos" + i, partes);
            fragmentos.localPosition = Quaternion.Euler(0f, 0f, 90f * i) * Vector3.right * 1.5f;
            fragmentos.localScale = Vector3.one * .25f;
            for (int j = 0; j < 2; j++) Add<GlitchyMovement>(Make<SpriteRenderer>("Fragmento" + j, fragmentos).gameObject);
        }
    }
}
