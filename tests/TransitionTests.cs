/*
 * Tests the dissolve plane and the opaque overlay on a bare scene at build index 5, rigged with
 * type none plus an overlay. The constructor loads that scene and steps one frame before caching
 * the TransitionController, the FondoOpaco and the main camera's BloomOptimized, so every test
 * starts from a freshly started scene. Threshold reads the plane material's _Threshold, which the
 * tests compare with the .01 floor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// J03: the dissolve plane (TransitionController) and the opaque overlay with its bloom (FondoOpaco).
public class TransitionTests : GameTest
{
    readonly TransitionController transition;
    readonly FondoOpaco fondo;
    readonly BloomOptimized bloom;

    public TransitionTests()
    {
        Host.AddScene(5, "Niveles/5 - Escena", () => { Scenes.Rig(Initializer.type.none); Scenes.Overlay(); });
        Host.LoadScene(5);
        Host.Step();
        transition = TransitionController.instance;
        fondo = FondoOpaco.instance;
        bloom = Camera.main.GetComponent<BloomOptimized>();
    }

    float Threshold { get { return transition.transition_plane.material.GetFloat("_Threshold"); } }

    [Fact]
    public void Dissolve_plane_closes_and_opens_and_the_overlay_fades_in_and_out_with_its_bloom()
    {
        Assert.False(transition.transition_plane.enabled);
        transition.ChangeValueContinuous(0f, 1f, Ease.InCubic);
        Host.Run(.5f);
        Assert.True(transition.changing && transition.transition_plane.enabled);
        Assert.InRange(Threshold, .02f, .99f);
        // .5 + .62 = 1.12 seconds, past the one-second change, so it has finished and left the
        // threshold at the .01 floor.
        Host.Run(.62f);
        Assert.False(transition.changing);
        Assert.Equal(.01f, Threshold);
        transition.ChangeValueContinuous(1f, 2f, Ease.OutCubic);
        Host.Run(2.12f);
        Assert.Equal(1f, transition.dissolve_value);
        // The plane is disabled again once the dissolve value returns to 1.
        Assert.False(transition.transition_plane.enabled);

        fondo.ChangeAlpha(1f, 1f);
        Host.Run(1.02f);
        Assert.Equal(1f, fondo.GetComponent<Image>().color.a);
        Assert.Equal(1f, bloom.intensity);
        fondo.ChangeAlpha(0f, 1f);
        Host.Run(1.02f);
        Assert.Equal(0f, fondo.GetComponent<Image>().color.a);
        Assert.Equal(0f, bloom.intensity);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Values_below_001_are_clamped_and_ChangeAlpha_to_the_current_alpha_only_calls_back()
    {
        // 0 is clamped to .01, and the clamped value reaches the material at once.
        transition.ChangeValueDiscrete(0f);
        Assert.Equal(.01f, Threshold);
        transition.ChangeValueDiscrete(1f);
        // A change toward -1 over one second also ends at the .01 floor.
        transition.ChangeValueContinuous(-1f, 1f);
        Host.Run(1.12f);
        Assert.Equal(.01f, transition.dissolve_value);

        bool llamado = false;
        // The alpha is already 0, so the callback is expected to run at once; a second later the
        // bloom reads .75.
        fondo.ChangeAlpha(0f, 1f, () => llamado = true);
        Assert.True(llamado);
        Host.Run(1f);
        Assert.Equal(.75f, bloom.intensity);
    }

    [Fact]
    public void Shine_bloom_and_basic_transition_effects_go_up_and_back_and_colour_and_discrete_values_apply_at_once()
    {
        fondo.ShineEffect(1f);
        Host.Run(.3f);
        Assert.InRange(fondo.alpha, .8f, 1f);
        Host.Run(.92f);
        Assert.Equal(0f, fondo.alpha);
        Assert.Equal(0f, bloom.intensity);

        fondo.OpaqueToOne(3f); // a shine stops a fade still running
        Host.Run(.2f);
        fondo.ShineEffect(.5f);
        Host.Run(1f);
        Assert.Equal((0f, 0f), (fondo.alpha, bloom.intensity));

        fondo.OnlyBloomEffect();
        Host.Run(.6f);
        Assert.InRange(bloom.intensity, .9f, 1f);
        Host.Run(2.5f);
        Assert.Equal(0f, bloom.intensity);

        // The overlay is expected to reach alpha 1 within 1.4 seconds and 0 within 2.1, with
        // transition_done false until the end.
        fondo.TransicionBasica(new Vector2(1f, .5f));
        Assert.False(fondo.transition_done);
        Host.Run(1.4f);
        Assert.Equal(1f, fondo.alpha);
        Host.Run(.7f);
        Assert.Equal(0f, fondo.alpha);
        Assert.True(fondo.transition_done);

        fondo.SetColor(Color.red);
        fondo.ChangeAlphaDiscrete(.5f);
        Assert.Equal(.5f, bloom.intensity);
        Host.Step();
        Assert.Equal(new Color(1f, 0f, 0f, .5f), fondo.GetComponent<Image>().color);
        fondo.ChangeBloomValue(.2f);
        Assert.Equal(.2f, bloom.intensity);
        fondo.ChangeBloomValue(.8f, 1f);
        Host.Run(1.02f);
        Assert.Equal(.8f, bloom.intensity);
        Assert.Empty(Host.errors);
    }
}
