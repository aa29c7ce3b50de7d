using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class EndingTests : GameTest
{
    readonly ITestOutputHelper o;
    public EndingTests(ITestOutputHelper o) { this.o = o; Scenes.Endings(); }

    static bool Free() { return Personaje.instance && Personaje.instance.puede_moverse; }
    static int Scene() { return SceneManager.GetActiveScene().buildIndex; }
    static float Mixer(string p) { float v; AudioController.instance.mixer_layers.audioMixer.GetFloat(p, out v); return v; }

    [Fact]
    public void Explore_layers()
    {
        Host.LoadScene(Scenes.final_level);
        Assert.True(Host.RunUntil(Free, 5f));
        foreach (string n in new[] { "TriggerColor0", "TriggerColor1", "TriggerColor2", "TriggerColor3", "TriggerParallax" })
        {
            Personaje.instance.transform.position = GameObject.Find(n).transform.position;
            Host.Run(10.5f);
            o.WriteLine($"{n} cut={Mixer("param_cutoff_layers")} pal={SelectorColoresBase.instance.paleta_id} fondo={GameObject.Find("FondoParallax").GetComponent<BackGroundParallax>().enabled} {GameObject.Find("FondoParallax").transform.position}");
        }
        Personaje.instance.transform.position = GameObject.Find("ParticulasFinales").transform.position;
        Host.Step();
        o.WriteLine($"ts={Time.timeScale} free={Free()} n={Personaje.instance.amount_razones_bloqueo}");
        for (int i = 0; i < 12; i++) { Host.Run(2f); o.WriteLine($"ts={Time.timeScale} free={Free()} n={Personaje.instance.amount_razones_bloqueo} ortho={Camera.main.orthographicSize} col={Personaje.instance.transform.GetChild(1).GetComponent<ParticleSystemRenderer>().sharedMaterial.color}"); }
        foreach (var e in Host.errors) o.WriteLine(e);
    }
}
