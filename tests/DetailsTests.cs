/*
 * Tests build decorative components in the builder each test passes to Level. They then walk the
 * player with the horizontal axis, or run Host's clock, and check transforms, renderers,
 * materials, mixer-free audio records and colours. Helpers create objects at world positions and
 * give a component's public Transform fields child objects through reflection. Others add solid
 * blocks, trigger pieces and a grass piece with its blade and tip. The last test loads an empty
 * scene to see which objects survive a load.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// J35–J37, J39, J40: decorative details, on a level started by the game (PuertaInicial frees the player).
public class DetailsTests : GameTest
{
    static Transform player { get { return Personaje.instance.transform; } }

    /// <summary>
    /// Creates T on a new object under parent and sets its world position to (x, y, 0), since the
    /// two-argument Vector3 sets z to 0.
    /// </summary>
    static T At<T>(string name, Transform parent, float x, float y) where T : Component
    {
        T c = Scenes.Make<T>(name, parent);
        c.transform.position = new Vector3(x, y);
        return c;
    }

    static Transform P(string name, Transform parent, float x, float y) { return At<Transform>(name, parent, x, y); }

    // A piece whose Transform fields are its children, one unit apart to the right.
    static T Parts<T>(Transform parent, float x, float y) where T : Component
    {
        T c = At<T>(typeof(T).Name, parent, x, y);
        int i = 0;
        // Each public Transform field of T gets a new child named after the field. The
        // pre-increment puts the first child one unit right of the piece, so a piece at x 0 with
        // two such fields gets children at x 1 and 2, all at height y.
        foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Transform))) f.SetValue(c, P(f.Name, c.transform, x + ++i, y));
        return c;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // Compares all three coordinates by distance. The default tolerance is 0.001 unit.
        Assert.True(Vector3.Distance(expected, actual) < tolerance);
    }

    static void WalkTo(float x)
    {
        // Sign gives 1 when the target is at or right of the player, and -1 otherwise. The walk
        // must come within 0.3 units in 5 s, or the assertion fails. The axis is then released and
        // 1 s more is run, so the player stops and the details can react.
        Host.SetAxis("Horizontal", Mathf.Sign(x - player.position.x));
        Assert.True(Host.RunUntil(() => Mathf.Abs(player.position.x - x) < .3f, 5f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(1f);
    }

    static SolidoGeneral Block(float x, float y)
    {
        // Blocks go under the level's "Solidos" object; if no object has that name, Find returns
        // null and reading its transform throws.
        SpriteRenderer r = At<SpriteRenderer>("Solido", GameObject.Find("Solidos").transform, x, y);
        r.gameObject.layer = 8;
        Scenes.Add<BoxCollider2D>(r.gameObject);
        return Scenes.Add<SolidoGeneral>(r.gameObject);
    }

    // J35
    [Fact]
    public void Machines_waves_and_glitches_animate_by_themselves_and_the_crack_opens_and_closes()
    {
        MachineOne uno = null; MachineFour cuatro = null; MachineFive cinco = null; LoopingWave ola = null; Mesh malla = null;
        DetalleRotarHexagonoEspecial hexagono = null; GradientEffect gradiente = null; GlitchyMovement glitch = null; CrackController grieta = null;
        Level(() =>
        {
            Transform maquinas = P("Maquinas", null, 0f, 20f);
            uno = Parts<MachineOne>(maquinas, 0f, 20f);
            cuatro = Parts<MachineFour>(maquinas, 10f, 20f);
            cinco = Parts<MachineFive>(maquinas, 20f, 20f);
            cinco.points_exterior = new[] { P("p0", cinco.transform, 25f, 20f), P("p1", cinco.transform, 20f, 22f) };
            Scenes.Add<Rectangulo>(cinco.onda.gameObject);
            for (int i = 0; i < 3; i++) P("v" + i, cinco.onda, i, 21f);
            (ola = Scenes.Make<LoopingWave>("LoopingWave")).velocidad_offset = .5f;
            Scenes.Add<MeshRenderer>(ola.gameObject);
            hexagono = Parts<DetalleRotarHexagonoEspecial>(P("Hexagono", null, 0f, 30f), 0f, 30f);
            MeshFilter filtro = Scenes.Make<MeshFilter>("Gradiente");
            (malla = filtro.mesh).vertices = new Vector3[4];
            Scenes.Add<MeshRenderer>(filtro.gameObject).enabled = false;
            (gradiente = Scenes.Add<GradientEffect>(filtro.gameObject)).start_on_awake = true;
            (glitch = Scenes.Make<GlitchyMovement>("Glitch", P("Fragmento", null, 15f, 30f))).play_on_awake = true;
            grieta = Parts<CrackController>(null, 20f, 30f);
            grieta._particulas = Scenes.Add<ParticleSystem>(grieta.gameObject);
        });
        // Start values are taken before the first step, so one step's change can be measured.
        float z = uno.transform.eulerAngles.z, x = ola.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex").x;
        Host.Step();
        Assert.NotEqual(z, uno.transform.eulerAngles.z);
        Near(uno.element2.position, uno.GetComponent<LineRenderer>().GetPosition(1));
        // The texture offset moves by the speed set above (0.5) times one frame's time, compared
        // to 4 decimal places.
        Assert.Equal(x + .5f * Host.frame_time, ola.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex").x, 4);
        Assert.NotEqual(Vector3.zero, glitch.transform.localPosition);
        Assert.True(gradiente.GetComponent<MeshRenderer>().enabled && GameObject.Find("Lights") && malla.colors[0] != default(Color));

        Assert.True(Host.RunUntil(() => hexagono.vertice1.localPosition == new Vector3(0f, .75f), 8f));
        Assert.NotEqual(0f, hexagono.transform.parent.eulerAngles.z);
        // The exterior piece must reach p1 and then p0, each within 0.06 units and 6 s, showing it
        // travels between the points in turn.
        Assert.True(Host.RunUntil(() => Vector2.Distance(cinco.exterior.position, cinco.points_exterior[1].position) < .06f, 6f));
        Assert.True(Host.RunUntil(() => Vector2.Distance(cinco.exterior.position, cinco.points_exterior[0].position) < .06f, 6f));
        Assert.True(cinco.onda.localScale.x > 1f);
        LineRenderer onda = cinco.onda.GetComponent<LineRenderer>();
        // The wave line is closed: its fourth point equals its first.
        Assert.True(onda.GetPosition(3) == onda.GetPosition(0) && onda.GetPosition(0).y > 15f);
        Near(cuatro.ref_point2.position, cuatro.element1.position, .5f);

        glitch.PausarEfecto();
        Vector3 quieto = glitch.transform.localPosition;
        gradiente.StopEffect();
        Host.Run(3f);
        Assert.Equal(quieto, glitch.transform.localPosition);
        // Stopping the gradient must leave every vertex colour near white after 3 s.
        Assert.True(malla.colors.All(c => c.r > .99f && c.g > .99f && c.b > .99f));
        glitch.TerminarEfecto();
        Host.Step();
        Assert.Equal(Vector3.zero, glitch.transform.localPosition);
        glitch.ActivarEfecto(); // a later change of distance or frequency replaces one still running
        glitch.ModificarDistancia(2f, 4f);
        glitch.ModificarFrecuencia(20f, 4f);
        Host.Run(.5f);
        glitch.ModificarDistancia(0f, .5f);
        Host.Run(1f);
        Assert.Equal(Vector3.zero, glitch.transform.localPosition);
        glitch.ModificarDistancia(1f, .1f);
        glitch.ModificarFrecuencia(0f, .5f);
        Host.Run(1f);
        // With frequency tweened to 0, the glitch offset holds still between two later samples 1 s
        // apart.
        quieto = glitch.transform.localPosition;
        Host.Run(1f);
        Assert.Equal(quieto, glitch.transform.localPosition);

        // The crack opens by itself within 10 s.
        Assert.True(Host.RunUntil(() => grieta._particulas.isPlaying, 10f));
        // x and the line's y scale are packed into one Vector2, so one assertion checks both: the
        // opened crack sits at x 21 with its line scaled to 9.
        Assert.Equal(new Vector2(21f, 9f), new Vector2(grieta.transform.position.x, grieta.line.localScale.y));
        grieta.CloseCrack();
        Host.Run(3.1f);
        // Closing must bring the crack back to x 20 and stop its particles within 3.1 s.
        Assert.True(grieta.transform.position.x == 20f && !grieta._particulas.isPlaying);
        Assert.Empty(Host.errors);
    }

    // J36
    [Fact]
    public void Backgrounds_follow_the_camera_the_corridor_colours_and_the_plane_refits_the_screen()
    {
        Transform fondo = null, escalar = null, plano = null; SpriteRenderer textura = null, auto = null;
        Level(() =>
        {
            fondo = Scenes.Make<BackGroundParallax>("Fondo").transform;
            // A parallax distance of 0.5 should keep the background at half the camera's x and y,
            // as checked below.
            fondo.GetComponent<BackGroundParallax>().distancia = .5f;
            (textura = Scenes.Make<SpriteRenderer>("Textura")).sharedMaterial = new Material();
            Scenes.Add<ParallaxTexture>(textura.gameObject);
            Scenes.Add<AutoScale>((auto = At<SpriteRenderer>("AutoScale", null, 3f, 2f)).gameObject);
            Scenes.Make<PasilloController>("Pasillo");
            (escalar = Scenes.Make<EscalarLerp>("Escalar").transform).localScale = Vector3.one * 2f;
            plano = Scenes.Make<PlaneController>("Plano").transform;
            Scenes.Make<ScreenSizeController>("ScreenSize");
        });
        WalkTo(6f);
        Vector3 camara = Camera.main.transform.position;
        Assert.True(camara.x > 1f);
        Near(new Vector3(camara.x, camara.y) * .5f, fondo.position);
        // The texture offset is expected to follow the camera's x and y scaled by 0.05.
        Near(new Vector2(camara.x, camara.y) * .05f, textura.sharedMaterial.GetTextureOffset("_MainTex"));
        Vector4 v = auto.material.GetVector("_Position");
        // The shader's _Position vector is expected to hold the AutoScale object's viewport point.
        Near(Camera.main.WorldToViewportPoint(auto.transform.position), new Vector3(v.x, v.y, v.z));
        // The corridor colour follows the player's x over 100. A player at x 6 gives t 0.06, so
        // the background is black moved 6% toward 0.9 grey, and the grayscale value is 0.94.
        float t = player.position.x / 100f;
        Assert.Equal(Color.Lerp(Color.black, new Color(.9f, .9f, .9f), t), Camera.main.backgroundColor);
        Assert.Equal(1f - t, SelectorColoresBase.instance.grayscale_value, 4);

        Camera.main.orthographicSize = 7f;
        Host.Step();
        // After one step at orthographic size 7, EscalarLerp has taken its scale from 2 back to 1.
        // The plane's width matches 4 times 1920 over 1080, about 7.111.
        Assert.Equal(Vector3.one, escalar.localScale);
        Assert.Equal(4f * 1920f / 1080f, plano.localScale.x, 3);
        Screen.SetResolution(1280, 1024, false);
        Host.Step();
        // After the resolution change and one step, the plane is refitted to (5, 1, 8).
        Near(new Vector3(5f, 1f, 8f), plano.localScale);
        Assert.Empty(Host.errors);
    }

    static T Trigger<T>(string name, float x, float size = 1f) where T : Component
    {
        // Makes a sprite at (x, 0) with a square trigger collider whose side is size, then adds T
        // to the same object.
        SpriteRenderer r = At<SpriteRenderer>(name, null, x, 0f);
        BoxCollider2D c = Scenes.Add<BoxCollider2D>(r.gameObject);
        c.isTrigger = true;
        c.size = new Vector2(size, size);
        return Scenes.Add<T>(r.gameObject);
    }

    // The grass prefab, away: its trigger, the blade (hidden until placed), the tip copying the solid's colour.
    static GrassController Grass()
    {
        // The grass is built at y -10, off the path. Its blade stays inactive until SetUpGrass
        // places it on a solid.
        GrassController g = At<GrassController>("Pasto", null, 0f, -10f);
        Scenes.Add<BoxCollider2D>(g.gameObject).isTrigger = true;
        SpriteRenderer hoja = Scenes.Make<SpriteRenderer>("Hoja", g.transform);
        Scenes.Add<CopyColor>(Scenes.Make<SpriteRenderer>("Punta", hoja.transform).gameObject);
        hoja.gameObject.SetActive(false);
        return g;
    }

    // J37
    [Fact]
    public void Details_grow_shrink_bend_and_hide_as_the_player_walks_through_them()
    {
        DetalleEscalarCuandoToca detalle = null; TriggerGrow grow = null; GrassController pasto = null, bloqueado = null;
        HideDoorRombo rombo = null; SolidoGeneral solido = null, encerrado = null;
        Level(() =>
        {
            Scenes.Make<SpriteRenderer>("Sprite", (detalle = Trigger<DetalleEscalarCuandoToca>("Detalle", 2f)).transform);
            Scenes.Make<SpriteRenderer>("Efecto", (grow = Trigger<TriggerGrow>("Grow", 4f, 2f)).transform).transform.localScale = Vector3.zero;
            solido = Block(6f, -1f);
            pasto = Grass();
            encerrado = Block(20f, 20f);
            // C# remainder keeps the sign, so i 0 to 3 give offsets (-1,0), (0,-1), (1,0) and
            // (0,1). That places solids at (19,20), (20,19), (21,20) and (20,21), closing the
            // block at (20,20) in on all four sides.
            for (int i = 0; i < 4; i++) Scenes.Solid(new Vector3(20f + (i - 1) % 2, 20f + (i - 2) % 2), Vector3.one);
            bloqueado = Grass();
            rombo = Trigger<HideDoorRombo>("HideDoorRombo", 8f);
            Scenes.Make<BoxCollider2D>("Bloqueo", rombo.transform);
            rombo.puerta_collider = Scenes.Make<BoxCollider2D>("PuertaCollider");
            rombo.rombos = new[] { Scenes.Make<Transform>("Rombo0"), Scenes.Make<Transform>("Rombo1") };
        });
        // Grass on the enclosed block must refuse to set up and return false.
        Assert.False(bloqueado.SetUpGrass(encerrado));
        // Seeding makes the random choices of the next set-up the same on every run.
        UnityEngine.Random.InitState(1);
        Assert.True(pasto.SetUpGrass(solido));

        WalkTo(2f);
        // Inside the detail's trigger, its sprite is at 1.75 scale; after the player moves on to
        // the grow trigger it is back at 1.
        Assert.Equal(1.75f, detalle.transform.GetChild(0).localScale.x, 2);
        WalkTo(4f);
        Assert.True(grow.activado && Personaje.instance.check_grow && grow.transform.GetChild(0).localScale == Vector3.zero);
        Assert.Equal(.25f, grow.transform.localScale.x, 3);
        Assert.Equal(1f, detalle.transform.GetChild(0).localScale.x, 3);
        // The target is taken just beside the block at x 6, on the side away from the grass, so
        // the grass ends up on a known side of the player. The blade then leans away: 270 degrees
        // or more when the grass is to the player's right, 90 or less when it is to the left.
        WalkTo(pasto.transform.position.x > 6f ? 5.8f : 6.2f);
        float z = pasto.GetSprite().transform.localEulerAngles.z;
        Assert.True(pasto.transform.position.x > player.position.x ? z >= 270f : z <= 90f, "bent to " + z);
        WalkTo(10f);
        Assert.Equal(0f, pasto.GetSprite().transform.localEulerAngles.z, 3);
        // Once the player has passed the rombo, its blocking child collider and the door collider
        // are off, and all rombos shrink to zero within 2 s.
        Assert.False(rombo.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled || rombo.puerta_collider.enabled);
        Assert.True(Host.RunUntil(() => rombo.rombos.All(r => r.localScale == Vector3.zero), 2f));
        rombo.rombos[0].localScale = Vector3.one;
        rombo.HideRombosDiscrete();
        Assert.Equal(Vector3.zero, rombo.rombos[0].localScale);
        solido.CambiarColorPorAgarrarTarget(Color.cyan, 0f);
        // A colour change with zero duration has reached the grass tip, through CopyColor, after
        // two steps.
        Host.Step(2);
        Assert.Equal(Color.cyan, pasto.GetSprite().transform.GetChild(0).GetComponent<SpriteRenderer>().color);
        pasto.UnAttach();
        Assert.Null(pasto.transform.parent);

        WalkTo(4f);
        Assert.Equal(Vector3.zero, grow.transform.GetChild(0).localScale);
        grow.Desactivar();
        Host.Run(1f);
        // Walking back into the grow trigger leaves its effect at zero scale. Desactivar then
        // switches it off, and 1 s later its scale is 0.75.
        Assert.True(!grow.activado && grow.transform.localScale.x == .75f);
        Assert.Empty(Host.errors);
    }

    // J39
    [Fact]
    public void Ripples_fade_and_go_a_call_wave_plays_one_at_a_time_and_flash_lines_open_and_close()
    {
        OndaIndicador llamada = null; DestelloConLineas destello = null;
        Level(() =>
        {
            (llamada = Scenes.Add<OndaIndicador>(Scenes.Make<SpriteRenderer>("OndaIndicador").gameObject)).ancho_max = 4f;
            destello = Scenes.Make<DestelloConLineas>("Destellos");
            for (int i = 0; i < 2; i++) Scenes.Make<LineRenderer>("Destello" + i, destello.transform).widthMultiplier = 0f;
        });
        // The ripple is instantiated from the Onda prefab in Resources, not built by hand, so it
        // carries the prefab's own LineRenderer.
        var onda = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Onda", typeof(GameObject)))).GetComponent<OndaController>();
        onda.EjecutarOnda(new Vector3(2f, 3f), Vector3.one, Vector3.one * 4f, 1f, Color.red);
        llamada.EjecutarUnaVez(false);
        destello.EjecutarEfecto(new Vector3(5f, 5f));
        Host.Run(.5f);
        LineRenderer linea = onda.GetComponent<LineRenderer>();
        Assert.True(onda.transform.localScale.x > 2f && linea.material.color.a < 1f && linea.material.color.r == 1f);
        // The line's fifth point sits at the ripple's centre, (2, 3).
        Near(new Vector3(2f, 3f), linea.GetPosition(4));
        llamada.EjecutarUnaVez(false);
        Host.Run(.6f);
        // Unity's bool test on a destroyed object gives false, so this checks that the ripple has
        // been destroyed 1.1 s after it started.
        Assert.True(!onda);
        // The second call came while the first call wave was still running, so it played no sound,
        // and only one clip is recorded.
        Assert.Single(Host.Played(llamada.GetComponent<AudioSource>()));
        llamada.Desactivar();
        llamada.EjecutarUnaVez();
        // After Desactivar, a call with no argument still plays its sound, and the object destroys
        // itself within 2 s.
        Assert.Equal(2, Host.Played(llamada.GetComponent<AudioSource>()).Count);
        Assert.True(Host.RunUntil(() => !llamada, 2f));

        Assert.True(destello.transform.position == new Vector3(5f, 5f) && destello.transform.eulerAngles.z != 0f);
        // Every flash line opens to width 1, and OcultarEfecto brings them all back to 0 within 1
        // s.
        Assert.All(destello.transform.Cast<Transform>(), l => Assert.Equal(1f, l.GetComponent<LineRenderer>().widthMultiplier));
        destello.OcultarEfecto();
        Host.Run(1f);
        Assert.All(destello.transform.Cast<Transform>(), l => Assert.Equal(0f, l.GetComponent<LineRenderer>().widthMultiplier));
        Assert.Empty(Host.errors);
    }

    // J40
    [Fact]
    public void Set_up_utilities_reparent_thin_out_survive_loads_copy_colours_and_pick_sprites()
    {
        NullParentAtAwake[] sueltos = null; RandomlyEnableOthers raleo = null; ContenedorSpritesSections formas = null;
        SpriteRenderer fuente = null, forma = null, copia = null, sin_ref = null;
        Level(() =>
        {
            Transform padre = P("Padre", null, 0f, 0f);
            P("Decoracion", null, 0f, 0f);
            sueltos = new[] { "", "Decoracion", "Nueva" }.Select(n =>
            {
                var c = Scenes.Make<NullParentAtAwake>("Suelto", padre);
                // An empty name turns reparenting off, so that piece should end with no parent.
                // The other two must end under a parent with the given name, whether or not it
                // existed before.
                c.change_to_parent = (c.new_parent_name = n) != "";
                return c;
            }).ToArray();
            (raleo = Scenes.Make<RandomlyEnableOthers>("Raleo")).enabled_function = true;
            for (int i = 0; i < 40; i++) Scenes.Make<Transform>("d" + i, raleo.transform);
            Scenes.Make<DontDestroy>("Persistente");
            (fuente = Scenes.Make<SpriteRenderer>("Fuente")).color = Color.red;
            fuente.sharedMaterial = new Material();
            Scenes.Add<CopyColor>((copia = Scenes.Make<SpriteRenderer>("Copia")).gameObject).ref_renderer = fuente;
            Scenes.Add<CopyColor>((sin_ref = Scenes.Make<SpriteRenderer>("SinRef")).gameObject);
            (formas = Scenes.Make<ContenedorSpritesSections>("Contenedor", P("Formas", null, 0f, 0f))).esquina_s2 = new[] { new Sprite() };
            SelectShape shape = Scenes.Add<SelectShape>((forma = Scenes.Make<SpriteRenderer>("Forma")).gameObject);
            shape.current_tipo = SelectShape.tipo.esquina;
            shape.section = 2;
            Scenes.Add<UpdateShapeUtility>(forma.gameObject);
        });
        Assert.True(sueltos[0].transform.parent == null && sueltos.Skip(1).All(n => n.transform.parent.name == n.new_parent_name));
        // Of the 40 children, the thinning leaves between 4 and 16 active.
        Assert.InRange(raleo.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf), 4, 16);
        Assert.Equal(-2.1f, formas.transform.parent.position.z, 3);
        // An esquina shape in section 2 takes its sprite from esquina_s2.
        Assert.Same(formas.esquina_s2[0], forma.sprite);
        // CopyColor with no ref_renderer leaves its sprite at the default white.
        Assert.True(copia.color == Color.red && copia.sharedMaterial == fuente.sharedMaterial && sin_ref.color == Color.white);
        Assert.Empty(Host.errors);

        Host.AddScene(4, "Niveles/4 - Vacio", () => { });
        Host.LoadScene(4);
        // After the empty scene loads, the DontDestroy object is still found and "Padre" is not.
        Assert.True(GameObject.Find("Persistente") && !GameObject.Find("Padre"));
    }
}
