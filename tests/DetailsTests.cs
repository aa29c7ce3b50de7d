using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// J35–J37, J39, J40: the decorative details of a level, on a level started by the game itself (PuertaInicial frees the player).
public class DetailsTests : GameTest
{
    static void Level(Action pieces)
    {
        Host.AddScene(3, "Niveles/3 - Nivel", () =>
        {
            Scenes.Rig(Initializer.type.level);
            Scenes.Overlay();
            Scenes.Player(Vector3.zero);
            Scenes.Door("PuertaInicial", Vector3.zero);
            pieces();
        });
        Host.LoadScene(3);
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
    }

    static Transform player { get { return Personaje.instance.transform; } }

    static T At<T>(string name, Transform parent, float x, float y) where T : Component
    {
        T c = Scenes.Make<T>(name, parent);
        c.transform.position = new Vector3(x, y);
        return c;
    }

    static Transform P(string name, Transform parent, float x, float y) { return At<Transform>(name, parent, x, y); }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "was " + actual.x + ", " + actual.y + ", " + actual.z);
    }

    static void WalkTo(float x)
    {
        Host.SetAxis("Horizontal", Mathf.Sign(x - player.position.x));
        Assert.True(Host.RunUntil(() => Mathf.Abs(player.position.x - x) < .3f, 5f));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(1f);
    }

    // J35
    [Fact]
    public void Machines_lines_waves_and_glitches_animate_by_themselves_and_the_crack_opens_and_closes_on_call()
    {
        MachineOne uno = null; MachineTwo dos = null; MachineFour cuatro = null; MachineFive cinco = null;
        LoopingWave ola = null; DetalleRotarHexagonoEspecial hexagono = null; GradientEffect gradiente = null;
        GlitchyMovement glitch = null; CrackController grieta = null;
        Level(() =>
        {
            Transform maquinas = P("Maquinas", null, 0f, 20f);
            uno = At<MachineOne>("MachineOne", maquinas, 0f, 20f);
            uno.element1 = P("e1", uno.transform, 0f, 21f); uno.element2 = P("e2", uno.transform, 2f, 20f);
            uno.ref_point1 = P("r1", maquinas, 2f, 20f); uno.ref_point2 = P("r2", maquinas, 0f, 22f); uno.ref_point3 = P("r3", maquinas, 0f, 21f);
            dos = At<MachineTwo>("MachineTwo", maquinas, 5f, 20f);
            dos.circle1 = dos.element1 = P("c1", dos.transform, 6f, 20f); dos.circle2 = dos.element2 = P("c2", dos.transform, 4f, 20f);
            dos.element11 = P("e11", dos.circle1, 6f, 21f); dos.element22 = P("e22", dos.circle2, 4f, 21f);
            cuatro = At<MachineFour>("MachineFour", maquinas, 10f, 20f);
            cuatro.element1 = P("e1", cuatro.transform, 10f, 20f); cuatro.element2 = P("e2", cuatro.transform, 10f, 21f);
            cuatro.ref_point1 = P("r1", cuatro.transform, 10f, 20f); cuatro.ref_point2 = P("r2", cuatro.transform, 12f, 20f);
            cinco = At<MachineFive>("MachineFive", maquinas, 20f, 20f);
            cinco.interior = P("Interior", cinco.transform, 20f, 20f); cinco.corazon = P("Corazon", cinco.transform, 20f, 20f);
            cinco.exterior = P("Exterior", cinco.transform, 20f, 20f);
            cinco.points_exterior = new[] { P("p0", cinco.transform, 22f, 20f), P("p1", cinco.transform, 20f, 22f) };
            cinco.onda = At<Rectangulo>("Onda", cinco.transform, 20f, 20f).transform;
            for (int i = 0; i < 4; i++) P("v" + i, cinco.onda, 20f + i % 2, 20f + i / 2);
            ola = At<LoopingWave>("LoopingWave", null, 0f, 30f); Scenes.Add<MeshRenderer>(ola.gameObject);
            ola.velocidad_offset = .5f;
            hexagono = At<DetalleRotarHexagonoEspecial>("Detalle", P("Hexagono", null, 5f, 30f), 5f, 30f);
            hexagono.vertice1 = P("v1", hexagono.transform, 5f, 30f); hexagono.vertice2 = P("v2", hexagono.transform, 5f, 30f); hexagono.vertice3 = P("v3", hexagono.transform, 5f, 30f);
            MeshFilter malla = At<MeshFilter>("Gradiente", null, 10f, 30f);
            malla.mesh.vertices = new Vector3[4];
            Scenes.Add<MeshRenderer>(malla.gameObject).enabled = false;
            gradiente = Scenes.Add<GradientEffect>(malla.gameObject);
            gradiente.start_on_awake = true;
            glitch = Scenes.Make<GlitchyMovement>("Glitch", P("Fragmento", null, 15f, 30f));
            glitch.play_on_awake = true;
            grieta = At<CrackController>("Grieta", null, 20f, 30f);
            grieta._particulas = Scenes.Make<ParticleSystem>("Particulas", grieta.transform);
            grieta.line = Scenes.Make<Transform>("Linea", grieta.transform);
        });
        float z = uno.transform.eulerAngles.z;
        Vector2 offset = ola.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex");
        Host.Step();
        Assert.NotEqual(z, uno.transform.eulerAngles.z);
        LineRenderer linea = uno.GetComponent<LineRenderer>();
        Near(uno.element2.position, linea.GetPosition(1));
        Assert.Equal(.5f * Host.frame_time, ola.GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex").x - offset.x, 4);
        Near(Vector3.up, dos.element11.position - dos.circle1.position);
        Assert.Equal(cuatro.color_line, cuatro.GetComponent<LineRenderer>().material.color);
        Assert.NotEqual(Vector3.zero, glitch.transform.localPosition);
        Assert.True(gradiente.GetComponent<MeshRenderer>().enabled && GameObject.Find("Lights"));

        Assert.True(Host.RunUntil(() => hexagono.vertice1.localPosition == new Vector3(0f, .75f), 8f));
        Assert.True(Host.RunUntil(() => hexagono.vertice1.localPosition == Vector3.zero, 8f));
        // The fifth machine goes round its points and back to the first, sending a wave at each.
        Assert.True(Host.RunUntil(() => Vector2.Distance(cinco.exterior.position, cinco.points_exterior[1].position) < .06f, 6f));
        Assert.True(Host.RunUntil(() => Vector2.Distance(cinco.exterior.position, cinco.points_exterior[0].position) < .06f, 6f));
        Assert.True(cinco.onda.localScale.x > 1f);
        Near(cinco.onda.GetChild(3).position, cinco.onda.GetComponent<LineRenderer>().GetPosition(3));
        Assert.NotEqual(0f, hexagono.transform.parent.eulerAngles.z);
        Near(cuatro.ref_point2.position, cuatro.element1.position, .5f);
        Assert.NotEqual(default(Color), gradiente.GetComponent<MeshFilter>().mesh.colors[0]);

        glitch.PausarEfecto();
        Vector3 quieto = glitch.transform.localPosition;
        gradiente.StopEffect();
        Host.Run(3f);
        Assert.Equal(quieto, glitch.transform.localPosition);
        Assert.True(gradiente.GetComponent<MeshFilter>().mesh.colors.All(c => c.r > .99f && c.g > .99f && c.b > .99f));
        glitch.TerminarEfecto();
        Host.Step();
        Assert.Equal(Vector3.zero, glitch.transform.localPosition);

        // The crack opens by itself within 10 s: a shake, the line grows, it slides one unit, then its particles.
        Assert.True(Host.RunUntil(() => grieta._particulas.isPlaying, 10f));
        Assert.Equal(21f, grieta.transform.position.x, 3);
        Assert.Equal(9f, grieta.line.localScale.y, 3);
        grieta.CloseCrack();
        Host.Run(3.1f);
        Assert.Equal(20f, grieta.transform.position.x, 3);
        Assert.False(grieta._particulas.isPlaying);
        Assert.Empty(Host.errors);
    }

    // J36
    [Fact]
    public void Backgrounds_follow_and_scroll_with_the_camera_the_corridor_colours_as_the_player_walks_and_the_plane_refits_the_screen()
    {
        BackGroundParallax fondo = null; SpriteRenderer textura = null, auto = null; EscalarLerp escalar = null; PlaneController plano = null;
        Level(() =>
        {
            fondo = At<BackGroundParallax>("Fondo", null, 0f, 0f);
            fondo.distancia = .5f;
            textura = At<SpriteRenderer>("Textura", null, 0f, 0f);
            textura.sharedMaterial = new Material();
            Scenes.Add<ParallaxTexture>(textura.gameObject);
            auto = At<SpriteRenderer>("AutoScale", null, 3f, 2f);
            Scenes.Add<AutoScale>(auto.gameObject);
            Scenes.Make<PasilloController>("Pasillo");
            escalar = Scenes.Make<EscalarLerp>("Escalar");
            escalar.transform.localScale = Vector3.one * 2f;
            plano = Scenes.Make<PlaneController>("Plano");
            Scenes.Make<ScreenSizeController>("ScreenSize");
        });
        WalkTo(6f);
        Transform camara = Camera.main.transform;
        Assert.True(camara.position.x > 1f);
        Near(new Vector3(camara.position.x * .5f, camara.position.y * .5f), fondo.transform.position);
        Near(new Vector2(camara.position.x, camara.position.y) * .05f, textura.sharedMaterial.GetTextureOffset("_MainTex"));
        Vector4 v = auto.material.GetVector("_Position");
        Near(Camera.main.WorldToViewportPoint(auto.transform.position), new Vector3(v.x, v.y, v.z));
        float t = player.position.x / 100f;
        Assert.Equal(Color.Lerp(Color.black, new Color(.9f, .9f, .9f), t), Camera.main.backgroundColor);
        Assert.Equal(1f - t, SelectorColoresBase.instance.grayscale_value, 4);

        Camera.main.orthographicSize = 7f;
        Host.Step();
        Assert.Equal(Vector3.one, escalar.transform.localScale);
        Assert.Equal(4f * 1920f / 1080f, plano.transform.localScale.x, 3);
        Screen.SetResolution(1280, 1024, false);
        Host.Step();
        Assert.Equal(5f, plano.transform.localScale.x, 3);
        Assert.Equal(8f, plano.transform.localScale.z, 3);
        Assert.Empty(Host.errors);
    }

    static T Trigger<T>(string name, float x, float size = 1f) where T : Component
    {
        SpriteRenderer r = At<SpriteRenderer>(name, null, x, 0f);
        BoxCollider2D c = Scenes.Add<BoxCollider2D>(r.gameObject);
        c.isTrigger = true;
        c.size = new Vector2(size, size);
        return Scenes.Add<T>(r.gameObject);
    }

    static SolidoGeneral Block(float x, float y)
    {
        SpriteRenderer r = At<SpriteRenderer>("Solido", GameObject.Find("Solidos").transform, x, y);
        r.gameObject.layer = 8;
        Scenes.Add<BoxCollider2D>(r.gameObject);
        return Scenes.Add<SolidoGeneral>(r.gameObject);
    }

    // The grass prefab: its trigger, the blade (inactive until placed) and the blade's tip that copies the solid's colour.
    static GrassController Grass()
    {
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
            detalle = Trigger<DetalleEscalarCuandoToca>("Detalle", 2f);
            Scenes.Make<SpriteRenderer>("Sprite", detalle.transform);
            grow = Trigger<TriggerGrow>("Grow", 4f, 2f);
            Scenes.Make<SpriteRenderer>("Efecto", grow.transform).transform.localScale = Vector3.zero;
            solido = Block(6f, -1f);
            pasto = Grass();
            encerrado = Block(20f, 20f);
            for (int i = 0; i < 4; i++) Scenes.Solid(new Vector3(20f + (i - 1) % 2, 20f + (i - 2) % 2), Vector3.one);
            bloqueado = Grass();
            rombo = Trigger<HideDoorRombo>("HideDoorRombo", 8f);
            Scenes.Add<BoxCollider2D>(Scenes.Make<Transform>("Bloqueo", rombo.transform).gameObject);
            rombo.puerta_collider = Scenes.Add<BoxCollider2D>(Scenes.Make<Transform>("PuertaCollider").gameObject);
            rombo.rombos = new[] { Scenes.Make<Transform>("Rombo0"), Scenes.Make<Transform>("Rombo1") };
        });
        Assert.False(bloqueado.SetUpGrass(encerrado));
        UnityEngine.Random.InitState(1);
        Assert.True(pasto.SetUpGrass(solido));
        Assert.Same(solido.transform, pasto.transform.parent);
        Assert.Equal(0f, pasto.transform.position.y, 3);
        Assert.Same(pasto.transform.GetChild(0).GetComponent<SpriteRenderer>(), pasto.GetSprite());
        Assert.False(detalle.GetComponent<SpriteRenderer>().enabled);

        WalkTo(2f);
        Assert.Equal(1.75f, detalle.transform.GetChild(0).localScale.x, 2);
        WalkTo(4f);
        Assert.True(grow.activado && Personaje.instance.check_grow);
        Assert.Equal(.25f, grow.transform.localScale.x, 3);
        Assert.Equal(Vector3.zero, grow.transform.GetChild(0).localScale);
        Assert.Equal(1f, detalle.transform.GetChild(0).localScale.x, 3);
        WalkTo(pasto.transform.position.x > 6f ? 5.8f : 6.2f);
        float z = pasto.GetSprite().transform.localEulerAngles.z;
        Assert.True(pasto.transform.position.x > player.position.x ? z >= 270f : z <= 90f, "bent to " + z);
        WalkTo(10f);
        Assert.Equal(0f, pasto.GetSprite().transform.localEulerAngles.z, 3);
        Assert.False(rombo.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled || rombo.puerta_collider.enabled);
        Assert.True(Host.RunUntil(() => rombo.rombos.All(r => r.localScale == Vector3.zero), 2f));

        // Touched again while activated it does nothing; Desactivar re-arms it.
        WalkTo(4f);
        Assert.Equal(Vector3.zero, grow.transform.GetChild(0).localScale);
        grow.Desactivar();
        Host.Run(1f);
        Assert.False(grow.activado);
        Assert.Equal(.75f, grow.transform.localScale.x, 3);
        Assert.Empty(Host.errors);
    }

    // J39
    [Fact]
    public void A_ripple_fades_out_and_removes_itself_a_call_wave_plays_once_at_a_time_and_the_flash_lines_open_and_close()
    {
        OndaIndicador llamada = null; DestelloConLineas destello = null;
        Level(() =>
        {
            llamada = Scenes.Add<OndaIndicador>(Scenes.Make<SpriteRenderer>("OndaIndicador").gameObject);
            llamada.ancho_max = 4f;
            destello = Scenes.Make<DestelloConLineas>("Destellos");
            for (int i = 0; i < 2; i++) Scenes.Make<LineRenderer>("Destello" + i, destello.transform).widthMultiplier = 0f;
        });
        var onda = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Onda", typeof(GameObject)))).GetComponent<OndaController>();
        onda.EjecutarOnda(new Vector3(2f, 3f), Vector3.one, Vector3.one * 4f, 1f, Color.red);
        llamada.EjecutarUnaVez(false);
        destello.EjecutarEfecto(new Vector3(5f, 5f));
        Host.Run(.5f);
        LineRenderer linea = onda.GetComponent<LineRenderer>();
        Assert.True(onda.transform.localScale.x > 2f && linea.material.color.a < 1f && linea.material.color.r == 1f);
        Near(new Vector3(2f, 3f), linea.GetPosition(4));
        llamada.EjecutarUnaVez(false);
        Host.Run(.6f);
        Assert.True(!onda);
        Assert.Single(Host.Played(llamada.GetComponent<AudioSource>()));
        llamada.Desactivar();
        llamada.EjecutarUnaVez();
        Assert.Equal(2, Host.Played(llamada.GetComponent<AudioSource>()).Count);
        Assert.True(Host.RunUntil(() => !llamada, 2f));

        Assert.Equal(new Vector3(5f, 5f), destello.transform.position);
        Assert.All(destello.transform.Cast<Transform>(), l => Assert.Equal(1f, l.GetComponent<LineRenderer>().widthMultiplier));
        destello.OcultarEfecto();
        Host.Run(1f);
        Assert.All(destello.transform.Cast<Transform>(), l => Assert.Equal(0f, l.GetComponent<LineRenderer>().widthMultiplier));
        Assert.NotEqual(0f, destello.transform.eulerAngles.z);
        Assert.Empty(Host.errors);
    }

    // J40
    [Fact]
    public void Set_up_utilities_reparent_thin_out_survive_loads_copy_colours_and_pick_a_section_sprite()
    {
        NullParentAtAwake suelto = null, movido = null, nuevo = null; RandomlyEnableOthers raleo = null; ContenedorSpritesSections formas = null;
        SpriteRenderer fuente = null, copia = null, sin_ref = null, de_solido = null, forma = null; SolidoGeneral solido = null;
        Level(() =>
        {
            Transform padre = P("Padre", null, 0f, 0f);
            P("Decoracion", null, 0f, 0f);
            suelto = Scenes.Make<NullParentAtAwake>("Suelto", padre);
            movido = Scenes.Make<NullParentAtAwake>("Movido", padre);
            nuevo = Scenes.Make<NullParentAtAwake>("Nuevo", padre);
            movido.change_to_parent = nuevo.change_to_parent = true;
            movido.new_parent_name = "Decoracion";
            nuevo.new_parent_name = "Nueva";
            raleo = Scenes.Make<RandomlyEnableOthers>("Raleo");
            raleo.enabled_function = true;
            for (int i = 0; i < 40; i++) Scenes.Make<Transform>("d" + i, raleo.transform);
            Scenes.Make<DontDestroy>("Persistente");
            fuente = Scenes.Make<SpriteRenderer>("Fuente");
            fuente.color = Color.red;
            fuente.sharedMaterial = new Material();
            solido = Block(10f, 10f);
            foreach (string n in new[] { "Copia", "SinRef", "DeSolido" }) Scenes.Add<CopyColor>(Scenes.Make<SpriteRenderer>(n).gameObject);
            copia = GameObject.Find("Copia").GetComponent<SpriteRenderer>();
            sin_ref = GameObject.Find("SinRef").GetComponent<SpriteRenderer>();
            de_solido = GameObject.Find("DeSolido").GetComponent<SpriteRenderer>();
            copia.GetComponent<CopyColor>().ref_renderer = fuente;
            de_solido.GetComponent<CopyColor>().ref_renderer = solido.GetComponent<SpriteRenderer>();
            formas = Scenes.Make<ContenedorSpritesSections>("Contenedor", P("Formas", null, 0f, 0f));
            formas.esquina_s2 = new[] { new Sprite() };
            forma = Scenes.Make<SpriteRenderer>("Forma");
            SelectShape shape = Scenes.Add<SelectShape>(forma.gameObject);
            shape.current_tipo = SelectShape.tipo.esquina;
            shape.section = 2;
            Scenes.Add<UpdateShapeUtility>(forma.gameObject);
        });
        Assert.Null(suelto.transform.parent);
        Assert.Equal("Decoracion", movido.transform.parent.name);
        Assert.Equal("Nueva", nuevo.transform.parent.name);
        Assert.InRange(raleo.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf), 4, 16);
        Assert.Equal(-2.1f, formas.transform.parent.position.z, 3);
        Assert.Same(formas.esquina_s2[0], forma.sprite);
        Assert.Equal(Color.red, copia.color);
        Assert.Same(fuente.sharedMaterial, copia.sharedMaterial);
        Assert.Equal(Color.white, sin_ref.color);
        solido.CambiarColorPorAgarrarTarget(Color.cyan, .1f);
        Host.Run(.2f);
        Assert.Equal(Color.cyan, de_solido.color);
        Assert.Empty(Host.errors);

        Host.AddScene(4, "Niveles/4 - Vacio", () => { });
        Host.LoadScene(4);
        Assert.True(GameObject.Find("Persistente") && !GameObject.Find("Padre"));
    }
}
