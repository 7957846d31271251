/*
 * Builds the arena and the pieces other scenes reuse. BuildGameManager comes first: it makes the
 * floor, the projectile pool, the machines and the player, then the game manager with its pause
 * buttons, labels and battle-log template. BuildArena then hangs the rules and the spawn spots
 * under the game manager and places three boons. AddArenaAi runs last because it clones the first
 * machine of the player already built. Every label is made by ALabel, and the fields of p_UIandCam
 * and g_GameManager are filled from the objects as they are created.
 */
using System.Linq;
using Assets.MultiAudioListener;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Scene `arena`: game manager, free-for-all rules, players. For reuse by other scenes:
// BuildGameManager(ground): player count, ground of that size, pool, machines, root "Player" (p_playerController, HUD,
// cameras) and root "GameManager" (Canvas with labels, pause menu, battle log; audio listener), the caller adds the rules
// (and a spawn manager) under it; BuildSpawnManager(parent, r, easy): four spots at r and four easy ones at easy around parent.
public static partial class Scenes
{
    static partial void BuildArena()
    {
        // 200 is the side of the square floor in units.
        var gm = BuildGameManager(200);
        Add<r_FreeForAll>(Obj("Rules", gm.transform));
        BuildSpawnManager(gm.transform, 30, 8);
        // Boons sit three units from the origin, half a unit up.
        foreach (var (n, x, z) in new[] { ("AmmoBoon", 3f, 0f), ("ArmorBoon", -3f, 0f), ("FuelBoon", 0f, 3f) })
            Object.Instantiate(K(n), new Vector3(x, 0.5f, z), Quaternion.identity);
        AddArenaAi();
    }

    /// <summary>
    /// With no text given, the label starts as null, which PrintTexts treats as empty.
    /// </summary>
    static Text ALabel(string name, Transform parent, string text = null)
    {
        var t = Add<Text>(Obj(name, parent));
        t.text = text;
        return t;
    }

    static p_playerController BuildPlayer(ControlledObj[] machines)
    {
        var pc = Add<p_playerController>(Obj("Player"));
        pc.machineWorks = machines;
        var ui = pc.UIandCam = Add<p_UIandCam>(Obj("UI", pc.transform));
        var u = ui.transform;
        ui.camarrayT = Obj("CamArray", u).transform;
        var cam = Add<Camera>(Obj("MainCam", ui.camarrayT));
        Add<CameraPreRender>(cam.gameObject);
        // The bars canvas sits one unit in front of the main camera.
        Add<Canvas>(Obj("Bars", cam.transform, Vector3.forward));
        Add<Camera>(Obj("OverlayCam", ui.camarrayT));
        // The UAV camera sits 50 units above the UI root and is pitched 90 degrees, so it looks
        // straight down.
        ui.uavcam = Add<Camera>(Obj("UAVCam", u, Vector3.up * 50));
        ui.uavcam.transform.localEulerAngles = new Vector3(90, 0, 0);
        // Four minimap render textures, Minimap1 to Minimap4.
        ui.minimaps = Enumerable.Range(1, 4).Select(i => new RenderTexture { name = "Minimap" + i }).ToArray();
        ui.mymapicon = Obj("MapIcon", u, Vector3.up * 10);

        var hud = Add<Canvas>(Obj("HUD", u)).transform;
        ui.scoreText = ALabel("Score", hud);
        ui.hullText = ALabel("Hull", hud);
        ui.ObjectiveText = ALabel("Objective", hud);
        pc.henshin = ALabel("Henshin", hud);
        ui.minimapimage = Add<RawImage>(Obj("Minimap", hud));
        ui.blindScreen = Add<Image>(Obj("BlindScreen", hud));
        ui.reticle = Obj("Reticle", hud);
        ui.crosshair = Add<Image>(Obj("Crosshair", ui.reticle.transform));
        var dmg = Obj("DamageOverlays", hud).transform;
        ui.dmg1 = Obj("Dmg1", dmg);
        ui.dmg2 = Obj("Dmg2", dmg);
        ui.dmg3 = Obj("Dmg3", dmg);
        var view = Obj("CockpitView", hud).transform;
        ui.cockpitGraphic = Obj("Graphic", view);
        ui.cockpitGraphicBroken = Obj("Broken", view);
        // Only the intact cockpit graphic is shown at first.
        ui.cockpitGraphicBroken.SetActive(false);
        var c = (ui.cockpitCanvas = Obj("Cockpit", hud)).transform;
        ui.weptext = ALabel("Weapon", c);
        ui.currspeedText = ALabel("Speed", c);
        ui.distToTarget = ALabel("Distance", c);
        ui.fuelText = ALabel("Fuel", c);
        ui.dashcount = ALabel("DashCount", c);
        ui.dashtoggle = Add<Toggle>(Obj("Dash", c));
        ui.chambered = Add<Toggle>(Obj("Chambered", c));

        // A live copy of the first machine goes under the player; machineWorks keeps the prefabs
        // themselves.
        Object.Instantiate(machines[0], pc.transform);
        return pc;
    }

    /// <summary>
    /// Adds a Button to a new child and wires a to its click, so the "click" command can reach it.
    /// </summary>
    static void AButton(Transform parent, string name, UnityAction a) => Add<Button>(Obj(name, parent)).onClick.AddListener(a);

    static g_GameManager BuildGameManager(float ground)
    {
        // The player count starts at 1.
        Add<g_CountOfPlayers>(Obj("CountOfPlayers")).playerCount = 1;
        // Centred half a unit down with height 1, so the top of the floor is at y = 0. A ground
        // value of 200 gives a floor 200 by 200.
        Add<BoxCollider>(Obj("Ground", null, new Vector3(0, -0.5f, 0))).size = new Vector3(ground, 1, ground);
        // BuildPool builds the shared kit through K, so the machines made next use the same round
        // prefabs as the pool.
        BuildPool();
        var player = BuildPlayer(BuildMachines());
        var gm = Add<g_GameManager>(Obj("GameManager"));
        // The game manager points at the player root, not at the p_playerController component.
        gm.origPlayerController = player.gameObject;
        gm.cursorOughtBeLocked = true;
        var canvas = Add<Canvas>(Obj("Canvas", gm.transform)).transform;
        var menu = (gm.gamemanagerUI = Obj("PauseMenu", canvas)).transform;
        AButton(menu, "BackToMain", gm.BackToMain);
        AButton(menu, "Restart", gm.RestartScene);
        AButton(menu, "ResetLog", gm.ResetBattleLog);

        var l = Obj("Labels", canvas).transform;
        gm.playerscountText = ALabel("Players", l);
        gm.timeScaleText = ALabel("TimeScale", l);
        gm.damagemodText = ALabel("Damage", l);
        gm.speedvalText = ALabel("Speed", l);
        gm.fueluseText = ALabel("FuelUse", l);
        gm.playerHullText = ALabel("PlayerHull", l);
        gm.nonplayerHulltext = ALabel("NonPlayerHull", l);
        gm.meleeinstakillText = ALabel("Melee", l);

        var log = Obj("BattleLog", canvas).transform;
        gm.scrollball = Add<Scrollbar>(Obj("Scrollbar", log));
        gm.scrollviewcontent = Obj("Content", log).transform;
        // The battle-log record template has four labels: Time, Damager, Damage and Target.
        gm.damagerecordObj = Add<RectTransform>(Obj("Record", gm.scrollviewcontent));
        foreach (var n in new[] { "Time", "Damager", "Damage", "Target" }) ALabel(n, gm.damagerecordObj);
        Add<MainMultiAudioListener>(Obj("AudioListener", gm.transform));
        return gm;
    }

    static void BuildSpawnManager(Transform parent, float r, float easy)
    {
        var s = Add<g_spawnManager>(Obj("SpawnManager", parent));
        s.centerspawnText = ALabel("SpawnText", s.transform);
        // Regular spots at r and easy spots at easy; the arena uses 30 and 8.
        s.spawnspots = ASpots(s.transform, "Spot", r);
        s.easyspawnspots = ASpots(s.transform, "EasySpot", easy);
    }

    // Four spots around parent at distance r, each facing the centre.
    static Transform[] ASpots(Transform parent, string name, float r) => Enumerable.Range(0, 4).Select(i =>
    {
        // With i = 0 the spot is at (0, 0, -r), and the unrotated spot faces +z, toward the
        // centre. Each next i turns position and facing 90 degrees further, so i = 1 lands at (-r,
        // 0, 0) facing +x.
        var q = Quaternion.Euler(0, 90 * i, 0);
        var t = Obj(name + i, parent, q * Vector3.back * r).transform;
        t.localRotation = q;
        return t;
    }).ToArray();
}
