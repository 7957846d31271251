/*
 * Plays the sandbox scene through keys, mouse and frames and checks its small components: player
 * motion, mouse look, the movement camera, the explosion, the crosshair, the frame-time readout,
 * the elevator, assorted helpers and contact sound. Each test loads the scene with its opening
 * input and reads objects back by name.
 */
using Assets.MultiAudioListener;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SandboxTests : TestHost
{
    /// <summary>
    /// Compares positions within 1 cm and names both vectors on failure.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");

    // J43: W moves the rigidbody forward at speed 10, D right; R picks a new colour.
    [Fact]
    public void PlayerMovesAndRecolours()
    {
        // At 20 ms a frame and speed 10, ten frames of W add 2 m along z and five frames of D add
        // 1 m along x.
        Load("sandbox", "key W\nrun 10\nup W\nkey D\nrun 5\nup D\nrun 1\ntap R");
        Transform p = Get("Player");
        Near(new Vector3(1, 1, 2), p.position);
        Assert.NotEqual(Color.white, p.GetComponent<Renderer>().sharedMaterial.color);
    }

    // J44: nothing turns until a left click locks; then mouse, keys and scroll; Escape unlocks.
    [Fact]
    public void MouseLookLocksTurnsAndZooms()
    {
        // Mouse movement before any click must leave the yaw at 0.
        Load("sandbox", "axis Mouse X 1\nrun 1");
        Transform look = Get("Looker");
        Assert.Equal(0, look.eulerAngles.y, 3);
        // The left click locks the cursor. After that, three frames of the key axis turn the view
        // to 30 degrees, and the wheel sets the field of view to 15.
        Run("tap Mouse0\naxis Mouse X 0\naxis AltHorizontal 5\naxis Mouse ScrollWheel 2\nrun 3\naxis AltHorizontal 0\naxis Mouse ScrollWheel 0");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(30, look.eulerAngles.y, 3);
        Assert.Equal(15, look.GetComponentInChildren<Camera>().fieldOfView);
        Run("tap Escape\naxis Mouse X 1\nrun 3\naxis Mouse X 0");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(30, look.eulerAngles.y, 3);
    }

    [Fact]
    public void MouseLookPitchIsClamped()
    {
        Load("sandbox", "tap Mouse0\naxis AltVertical 100\nrun 2\naxis AltVertical 0");
        Transform look = Get("Looker");
        // Pitch is held at 300, which is -60 in Unity's 0 to 360 Euler range. One strong downward
        // mouse frame then reaches only +60.
        Assert.Equal(300, look.localEulerAngles.x, 2);
        Run("axis Mouse Y -10\nrun 1\naxis Mouse Y 0");
        Assert.Equal(60, look.localEulerAngles.x, 2);
    }

    // J45: the four keys drive forward and turn at 30 degrees a second.
    [Fact]
    public void MovementCameraFollowsItsKeys()
    {
        Load("sandbox", "key UpArrow\nrun 50\nup UpArrow\nkey RightArrow\nrun 50\nup RightArrow\nkey DownArrow\nrun 50\nup DownArrow");
        Transform m = Get("Mover");
        Assert.Equal(30, m.eulerAngles.y, 2);
        // One second forward covers 10 m along z, and the right arrow only turns the heading to 30
        // degrees. One second back then moves 10 m along that heading: -5 in x and -5√3 in z.
        Near(new Vector3(-25, 0, 10 - 5 * System.MathF.Sqrt(3)), m.position);
    }

    // J46
    [Fact]
    public void ExplosionPlaysOnSpace()
    {
        Load("sandbox", "tap Space");
        Transform e = Get("Explosion");
        Assert.True(e.GetComponent<MultiAudioSource>().IsPlaying);
        Assert.True(e.GetComponent<ParticleSystem>().isPlaying);
    }

    // J47: right click steps through the sprites and wraps; the name follows; ChangeColor tints.
    [Fact]
    public void CrosshairCyclesAndTints()
    {
        string o = Load("sandbox", "run 1\nmouse 1 down\nrun 1\nmouse 1 up");
        Assert.Contains("Canvas/CrosshairName: Dot", o);
        Assert.Contains("Canvas/CrosshairName: Cross", o);
        // Two more clicks wrap the cycle back to Dot.
        Assert.Contains("Canvas/CrosshairName: Dot", Run("tap Mouse1\ntap Mouse1"));
        Image img = Get("Crosshair").GetComponent<Image>();
        Assert.Equal("Dot", img.sprite.name);
        // The argument is read as red, green and blue, so 1,0,0 gives pure red.
        Run("send Crosshair V_SMC_Handler ChangeColor 1,0,0");
        Assert.Equal(Color.red, img.color);
    }

    // J48: the smoothed frame time reaches 16.7 ms on the 17th frame of 20 ms, then settles at 50 fps.
    [Fact]
    public void FpsDisplayShowsTimeAndColour()
    {
        Assert.Contains("Canvas/FPS: 16.7 ms (60 fps)", Load("sandbox", "run 17"));
        Text t = Get("FPS").GetComponent<Text>();
        Assert.Equal(Color.green, t.color);
        // Settled at 20 ms a frame, the readout turns from green at 60 fps to yellow at 50.
        Assert.Contains("Canvas/FPS: 20.0 ms (50 fps)", Run("run 200"));
        Assert.Equal(Color.yellow, t.color);
    }

    [Fact]
    public void ElevatorPausesAtEachEnd()
    {
        Load("sandbox", "run 100");
        Transform e = Get("Elevator");
        // At frame 100 the elevator still waits at the bottom. By 240 it has risen at least 10, it
        // holds there through 350, and it is descending by 450.
        Assert.Equal(0, e.localPosition.y);
        Run("run 140");
        float top = e.localPosition.y;
        Assert.True(top >= 10);
        Run("run 110");
        Assert.Equal(top, e.localPosition.y);
        Run("run 100");
        Assert.True(e.localPosition.y < top);
    }

    // J49: the small helpers, one frame set each.
    [Fact]
    public void UtilityComponentsDoTheirPart()
    {
        Load("sandbox", "run 10");
        Assert.NotEqual(Quaternion.identity, Get("Spinner").rotation);
        Vector3 wobble = Get("Sight").localPosition;
        Assert.True(wobble != Vector3.zero && Mathf.Abs(wobble.x) <= 0.1f && wobble.z == 0);
        // Ten frames of gravity at 20 ms reach only -1.962 m/s, so the faller must be pushed down
        // more than 1 m/s beyond free fall.
        Assert.True(Get("Faller").GetComponent<Rigidbody>().velocity.y < -10 * 9.81f * 0.02f - 1);
        Transform a = Get("Attachment");
        Assert.Equal(Get("Mount"), a.parent);
        Near(new Vector3(30, 5, 0), a.position);
        Near(new Vector3(10, 1, 7.5f), Get("Marker").position);
        Assert.Equal("Wall", Get("Pointer").GetComponent<SetPosByRaycast>().hitObject.name);
        Assert.Equal(2, Get("SpawnGroup").GetComponent<EnemySpawnPoint>().spawnOptions.Count);
        // 1920 times 0.5 over 800 is 1.2.
        Assert.Equal(1920 * 0.5f / 800, Get("Canvas").GetComponent<Canvas>().scaleFactor, 3);
        // Debris appears within the next 30 frames and is gone 20 frames later.
        Run("run 30");
        Assert.True(Has("Debris"));
        Run("run 20");
        Assert.False(Has("Debris"));
    }

    // J50: a body entering the trigger plays its clip at the trigger.
    [Fact]
    public void SoundOnContactPlaysClip()
    {
        // Thirty frames of W carry the player into the trigger.
        Assert.Contains("audio: chime at ", Load("sandbox", "key W\nrun 30\nup W"));
    }
}
