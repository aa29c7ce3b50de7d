/*
 * Tests run AudioController inside scenes loaded by Host, on Host's game-time clock. Each test
 * finds the controller's AudioSources by the clip they hold or by whether they are playing. It
 * then checks which clips play, loop, fade or are recorded by Host.Played. Menu loads a menu-type
 * scene and steps once, so the menu music and ambience sources exist before a test reads them.
 * Each test ends by requiring that Host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J04: music per scene type, ambience, one-shots and loops (AudioController).
public class AudioTests : GameTest
{
    static AudioController Audio { get { return AudioController.instance; } }

    /// <summary>
    /// Returns the first of the controller's AudioSources that matches the predicate, or null if
    /// none does. Sources are matched by clip, so a lookup only succeeds after the clip it expects
    /// has been assigned; a null result makes the next member access fail the test.
    /// </summary>
    static AudioSource Source(System.Func<AudioSource, bool> which) { return Audio.GetComponents<AudioSource>().FirstOrDefault(which); }

    static void Menu()
    {
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        Host.Step();
    }

    [Fact]
    public void Overworld_music_plays_a_clip_of_the_palette_then_another_that_is_not_the_same()
    {
        // Palette 2 should make the music come from main_clips_2. Ambience should already be
        // playing and looping as soon as the scene loads, with no time run.
        SceneStartTests.Overworld(paleta: 2);
        Host.LoadScene(2);
        AudioSource ambiente = Source(s => s.isPlaying);
        Assert.Contains(ambiente.clip, Audio.ambient_clips);
        Assert.True(ambiente.loop);
        // The first music clip may wait up to 41 s of game time to start. The next one must be a
        // different clip from the same palette within 75 s more, with the source still playing.
        Assert.True(Host.RunUntil(() => Source(s => Audio.main_clips_2.Contains(s.clip)), 41f));
        AudioSource main = Source(s => Audio.main_clips_2.Contains(s.clip));
        AudioClip primero = main.clip;
        Assert.True(Host.RunUntil(() => main.clip != primero, 75f));
        Assert.Contains(main.clip, Audio.main_clips_2);
        Assert.True(main.isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Menu_music_starts_at_once_and_a_first_limbo_visit_plays_its_back_clip_on_the_limbo_mixer()
    {
        Menu();
        Assert.True(Source(s => s.clip == Audio.menu_clip).isPlaying);

        Host.AddScene(1, "Niveles/1 - Limbo", Scenes.Limbo);
        SceneStartTests.FromMenu(Initializer.type.limbo);
        Host.LoadScene(1);
        // Checked straight after the load, before any time passes: the player's own AudioSource
        // already routes to the limbo mixer group.
        Assert.Same(Audio.limbo_mixer, Personaje.instance.GetComponent<AudioSource>().outputAudioMixerGroup);
        Host.Run(1.6f);
        // The expected clip is fetched by its resource path and compared by reference with the
        // clips the sources hold, 1.6 s after the load.
        Object back = Resources.Load("Audio/Cinematicas/Limbo Inicio/back", typeof(AudioClip));
        Assert.True(Source(s => s.clip == back).isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void One_shots_and_random_picks_never_repeat_the_previous_clip()
    {
        Menu();
        // The effects source is the one with no clip assigned. One-shots play through it without
        // changing its clip, and Host.Played lists them in call order, so index 0 is the error
        // sound, 1 and 2 the completed-zone picks, and 3 the rombo line clip.
        AudioSource sfx = Source(s => !s.clip);
        Audio.PlayOneShot(Audio.error);
        Audio.PlayRandomCompletedZoneClip();
        Audio.PlayRandomCompletedZoneClip();
        Audio.PlayRomboLineaClip();
        var played = Host.Played(sfx);
        Assert.Same(Audio.error, played[0]);
        Assert.Contains(played[1], Audio.completed_zone_clips);
        Assert.Contains(played[2], Audio.completed_zone_clips);
        // Two completed-zone picks in a row must be different clips.
        Assert.NotSame(played[1], played[2]);
        Assert.Contains(played[3], Audio.rombo_linea_clips);

        AudioClip nodo = Audio.EjecutarSonidoNodo(1);
        Assert.Contains(nodo, Audio.take_first);
        // A second node sound for the same node must differ from the first.
        Assert.NotSame(nodo, Audio.EjecutarSonidoNodo(1));
        Assert.Contains(Audio.EjecutarSonidoNodo(2), Audio.take_second);
        Assert.Contains(Audio.RandomSelectSound(), Audio.select_clips);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Loops_fade_in_and_out_and_the_completed_loop_fades_out_the_playing_music_and_ambience()
    {
        Menu();
        AudioSource main = Source(s => s.clip == Audio.menu_clip);
        AudioSource ambiente = Source(s => Audio.ambient_clips.Contains(s.clip));
        Audio.PlayRandomLineaClip();
        AudioSource linea = Source(s => Audio.linea_clips.Contains(s.clip));
        // The run goes 0.02 s past 5 s, so the fade-in must be complete by then and the volume
        // exactly 1. The same margin is used after the fade-out and the other fades below.
        Host.Run(5.02f);
        Assert.Equal(1f, linea.volume);
        Audio.StopLineaClip();
        Host.Run(5.02f);
        Assert.False(linea.isPlaying);

        Audio.FadeOutMain(3f);
        Audio.ModificarVolumenAmbiente(-80f, 2f);
        Host.Run(3.02f);
        Assert.Equal(0f, main.volume);
        float volumen;
        // Ambience volume is read back from its mixer parameter by name, not from a source,
        // because ModificarVolumenAmbiente changes the mixer.
        Audio.ambiente_mixer.audioMixer.GetFloat("param_volume_ambiente", out volumen);
        Assert.Equal(-80f, volumen);

        Audio.PlayCompletedLoop();
        AudioSource loop = Source(s => s.clip == Audio.completed_level_loop);
        Assert.True(loop.loop);
        Host.Run(20.02f);
        Assert.Equal(1f, loop.volume);
        // Once the completed loop has faded in, neither the menu music nor the ambience may still
        // be playing.
        Assert.False(main.isPlaying || ambiente.isPlaying);
        // CambiarAmbiente must end the completed loop and bring the ambience source back to
        // playing within 20 s.
        Audio.CambiarAmbiente();
        Host.Run(20.02f);
        Assert.False(loop.isPlaying);
        Assert.True(ambiente.isPlaying);
        Assert.Empty(Host.errors);
    }
}
