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
        Host.Run(.5f);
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
        Assert.Equal<Vector4>(Camera.main.WorldToViewportPoint(auto.transform.position), auto.material.GetVector("_Position"));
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
}
