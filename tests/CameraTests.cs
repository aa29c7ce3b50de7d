/*
 * Tests drive CameraController, the FollowCamera objects and the kaleidoscope's Kali zones on a
 * loaded level. They set targets, offsets and tweens, step Host's clock, and compare exact
 * positions, angles and orthographic sizes. Level loads scene 3 and waits up to 5 s for the player
 * to be free. It then runs 2.1 s more, so each test starts from a settled camera. Every test ends
 * by requiring that Host logged no errors.
 */
using UnityEngine;
using Xunit;

// J11: the camera (CameraController); J38: the kaleidoscope camera and the Kali zones.
public class CameraTests : GameTest
{
    static CameraController Camara { get { return CameraController.instance; } }

    // A level whose exit is over: the camera follows the free player, the door's zoom back to 18 is done.
    static void Level(System.Action extra = null)
    {
        SceneStartTests.Level(3, extra);
        Host.LoadScene(3);
        Assert.True(SceneStartTests.Free(5f));
        Host.Run(2.1f);
    }

    [Fact]
    public void Camera_follows_the_player_and_turns_with_its_orientation()
    {
        Level();
        Transform camara = Camara.transform;
        Vector3 antes = camara.position;
        Personaje.instance.transform.position = new Vector3(25f, 3f, -2f);
        Host.Step();
        // In normal follow, one step moves x 2.5% of the way to the player's x, leaves y alone and
        // pins z at -15. For example, a camera at x 0 with the player at 25 ends the step at x
        // 0.625.
        Assert.Equal(new Vector3(antes.x + (25f - antes.x) * .025f, antes.y, -15f), camara.position);
        Camara.fast_follow = true;
        Camara.offset = new Vector3(0f, 2f, 0f);
        antes = camara.position;
        Host.Step();
        // With fast_follow on, one step covers 12.5% of the way to player plus offset on all axes,
        // aiming at (25, 5, -15) with the (0, 2, 0) offset.
        Assert.Equal(antes + (new Vector3(25f, 5f, -15f) - antes) * .125f, camara.position);

        Camara.PauseFollow();
        antes = camara.position;
        Host.Run(1f);
        Assert.Equal(antes, camara.position);
        Camara.ResumeFollow();
        Personaje.instance.tipo_actual = Personaje.tipo_movimiento.vertical;
        Host.Step();
        // After one step in vertical mode, the camera has turned only 1 to 2 degrees. After 10 s
        // it reaches 90 degrees to one decimal place, while following still keeps x on the player.
        Assert.InRange(camara.eulerAngles.z, 1f, 2f);
        Host.Run(10f);
        Assert.Equal(90f, camara.eulerAngles.z, 1);
        Assert.Equal(25f, camara.position.x, 2);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_zero_duration_teleports_the_camera_and_every_FollowCamera_a_longer_one_tweens_and_may_resume_following()
    {
        Host.AddScene(0, "Niveles/0 - Main", () => Scenes.Rig(Initializer.type.menu));
        Host.LoadScene(0);
        Transform fondo = null;
        Level(() => fondo = Scenes.Make<FollowCamera>("Fondo").transform);
        Transform punto = new GameObject("Punto").transform;
        punto.position = new Vector3(-30f, 12f, 0f);
        // A target change with the flag set puts the camera on the target at once, at z -15. The
        // FollowCamera background lands there in the same call, before any step.
        Camara.ChangeTarget(punto, true);
        Assert.Equal(new Vector3(-30f, 12f, -15f), Camara.transform.position);
        Assert.Equal(new Vector3(-30f, 12f, -15f), fondo.position);

        Camara.SetPositionDiscrete(4f, 5f);
        Camara.ChangePositionX(10f, 1f);
        Host.Run(.5f);
        // Halfway through a 1 s move, x must lie strictly between the start at 4 and the end at
        // 10.
        Assert.InRange(Camara.transform.position.x, 4.1f, 9.9f);
        Host.Run(1f);
        Assert.Equal(new Vector3(10f, 5f, -15f), Camara.transform.position);
        // The flag makes the camera resume following once the 1 s Y move ends. During the move x
        // stays at 10; afterwards x heads back toward the player and drops below 9.9.
        Camara.ChangePositionY(-5f, 1f, true);
        Host.Run(.5f);
        Assert.Equal(10f, Camara.transform.position.x);
        Host.Run(1f);
        Assert.InRange(Camara.transform.position.x, -29f, 9.9f);

        // The given z of 3 is ignored, and the camera keeps its z of -15.
        Camara.ContinueFollowingFromOtherPosition(new Vector3(0f, 50f, 3f));
        Assert.Equal(new Vector3(0f, 50f, -15f), Camara.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Zoom_starts_from_the_given_or_the_current_size_and_a_new_shake_replaces_the_previous()
    {
        Level();
        Camera camara = Controlador.instance.main_camera;
        // The explicit start size of 10 is applied at once, and the size reaches 20 within 1.02 s.
        // The next call gives no start size, so it starts from the current 20 and falls below it
        // after one step.
        Camara.ChangeOrthoSizeEase(2f, 1f, 10f);
        Assert.Equal(10f, camara.orthographicSize);
        Host.Run(1.02f);
        Assert.Equal(20f, camara.orthographicSize);
        Camara.ChangeOrthoSizeEase(-3f, 1f);
        Host.Step();
        Assert.InRange(camara.orthographicSize, 15.1f, 19.99f);

        // Following is paused, so only the shake changes the camera's rotation.
        Camara.PauseFollow();
        Camara.Shake(1f);
        Host.Run(.1f);
        Assert.NotEqual(0f, camara.transform.eulerAngles.z);
        // The 0.2 s shake replaces the 1 s one. By 0.3 s the rotation has stopped changing, which
        // could not happen if the first shake were still running.
        Camara.Shake(.2f);
        Host.Run(.3f);
        float z = camara.transform.eulerAngles.z;
        Host.Run(.2f);
        Assert.Equal(z, camara.transform.eulerAngles.z);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Touching_a_Kali_zone_moves_the_kaleidoscope_there_and_rearms_the_other_zones()
    {
        TriggerKaliZona a = null, b = null;
        Level(() => { a = Zone(-20f); b = Zone(20f); });
        Transform kali = Kino.Mirror.instance.transform;
        // The kaleidoscope starts with no FollowTargetContinuous, so it only moves when a zone
        // moves it.
        Assert.Null(kali.GetComponent<FollowTargetContinuous>());
        float z = kali.position.z;
        Assert.False(a.GetComponent<SpriteRenderer>().enabled);

        Personaje.instance.transform.position = new Vector3(-20f, 0f, -2f);
        Host.Run(2.5f);
        // The move toward a zone takes longer than 2.5 s and has finished by 5.1 s. The
        // kaleidoscope lands on the zone's x and y but keeps its own z.
        Assert.InRange(kali.position.x, -19.9f, -.1f);
        Host.Run(2.6f);
        Assert.Equal(new Vector3(-20f, 0f, z), kali.position);
        Assert.True(a.already_touched);

        Personaje.instance.transform.position = new Vector3(20f, 0f, -2f);
        Host.Run(5.1f);
        Assert.Equal(new Vector3(20f, 0f, z), kali.position);
        // Touching zone b clears zone a's already_touched, so a can fire again.
        Assert.False(a.already_touched);
        Assert.Empty(Host.errors);
    }

    /// <summary>
    /// Builds a 4 by 4 trigger zone at (x, 0) with a SpriteRenderer; the test above expects that
    /// sprite to be disabled once the level has loaded.
    /// </summary>
    static TriggerKaliZona Zone(float x)
    {
        SpriteRenderer zona = Scenes.Make<SpriteRenderer>("KaliZona");
        zona.transform.position = new Vector3(x, 0f, 0f);
        zona.transform.localScale = new Vector3(4f, 4f, 1f);
        Scenes.Add<BoxCollider2D>(zona.gameObject).isTrigger = true;
        return Scenes.Add<TriggerKaliZona>(zona.gameObject);
    }
}
