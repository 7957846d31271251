/*
 * Builds the sandbox: a floating player, a trigger pad with a chime, a mouse-look camera on the
 * left half of the screen with a canvas drawn through it, and single instances of the other
 * helpers, most at separate spots along x.
 */
using Assets.MultiAudioListener;
using UnityEngine;
using UnityEngine.UI;

// Scene `sandbox`: the small test and utility components, each on its own object.
public static partial class Scenes
{
    static partial void BuildSandbox()
    {
        var player = Obj("Player", null, new Vector3(0, 1, 0));
        Add<Player>(player);
        // Gravity is off, so the player does not fall from its start one unit up.
        Add<Rigidbody>(player).useGravity = false;
        Add<MeshRenderer>(player).sharedMaterial = new Material { name = "PlayerMat" };
        Add<SphereCollider>(player);

        var pad = Obj("SoundPad", null, new Vector3(0, 1, 5));
        var chime = Add<SphereCollider>(pad);
        // The pad's sphere is a trigger, so bodies pass through it instead of colliding.
        chime.isTrigger = true;
        Add<MultiAudioSource>(pad).AudioClip = new AudioClip { name = "chime" };
        Add<soundOnContact>(pad);

        var look = Add<MouseLook>(Obj("Looker", null, new Vector3(0, 2, -10)));
        var cam = Add<Camera>(Obj("LookCam", look.transform));
        // The viewport rect covers the left half of the screen, from x 0 to 0.5 at full height.
        cam.rect = new Rect(0, 0, 0.5f, 1);

        var mover = Add<MovementCamera>(Obj("Mover", null, new Vector3(-20, 0, 0)));
        (mover.Left, mover.Right, mover.Forward, mover.Backward) = (KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow);

        var boom = Obj("Explosion", null, new Vector3(0, 0, 30));
        var ex = Add<Explosion>(boom);
        ex.AudioSource = Add<MultiAudioSource>(boom);
        ex.AudioSource.AudioClip = new AudioClip { name = "boom" };
        ex.Particles = Add<ParticleSystem>(boom);

        var canvas = Obj("Canvas");
        var c = Add<Canvas>(canvas);
        c.renderMode = RenderMode.ScreenSpaceCamera;
        // In ScreenSpaceCamera mode the canvas is rendered by LookCam, so it follows that camera's
        // half-screen viewport.
        c.worldCamera = cam;
        Add<CameraCanvasScaler>(canvas).uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        var hair = Obj("Crosshair", canvas.transform);
        Add<Image>(hair);
        Add<V_SMC_Handler>(hair).crossHairs = new[] { new Sprite { name = "Dot" }, new Sprite { name = "Cross" }, new Sprite { name = "Circle" } };
        Add<V_Text>(hair).crosshairNameText = Add<Text>(Obj("CrosshairName", canvas.transform));
        var fps = Obj("FPS", canvas.transform);
        Add<Text>(fps);
        Add<FPSDisplay>(fps);

        Add<Elevator>(Obj("Elevator", null, new Vector3(-10, 0, 0)));
        Add<Rotator>(Obj("Spinner", null, new Vector3(-30, 0, 0)));
        var sight = Add<innacurizer>(Obj("Sight", Obj("Gun", null, new Vector3(40, 0, 0)).transform));
        sight.vertacc = sight.horiacc = 2;
        sight.movehori = sight.movevert = 0.1f;

        var faller = Obj("Faller", null, new Vector3(20, 50, 0));
        Add<Rigidbody>(faller);
        Add<FixedGravity>(faller);

        var mount = Obj("Mount", null, new Vector3(30, 5, 0));
        mount.transform.localEulerAngles = new Vector3(0, 90, 0);
        var attach = Add<SetParentTransform>(Obj("Attachment", null, new Vector3(30, 0, 0)));
        attach.parent = mount.transform;
        attach.resetTransform = true;

        var pointer = Add<SetPosByRaycast>(Obj("Pointer", null, new Vector3(10, 1, 0)));
        pointer.range = 20;
        Obj("Marker", pointer.transform);
        // The wall is a 4×4×1 box whose near face is at z 7.5, at the same x and height as the
        // pointer and within its range of 20.
        Add<BoxCollider>(Obj("Wall", null, new Vector3(10, 1, 8))).size = new Vector3(4, 4, 1);

        Add<DestructTimer>(Obj("Debris", null, new Vector3(50, 0, 0))).destructTimer = 1;

        var spawns = Add<EnemySpawnPoint>(Obj("SpawnGroup", null, new Vector3(60, 0, 0)));
        spawns.spawnpoint = false;
        Obj("SpawnA", spawns.transform);
        // The two spawn children sit at the group's origin and 5 units along x from it.
        Obj("SpawnB", spawns.transform, new Vector3(5, 0, 0));
    }
}
