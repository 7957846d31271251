using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene `arena`, issue 6: aiManager, an AI mech of its own faction with a health bar, colour schemes, terrain and skybox cycling.
public static partial class Scenes
{
    public static aiManager.AIRunner AiRunner = aiManager.AIRunner.fixedfrommanager;

    // Called at the end of BuildArena; reuses the players' machine prefabs.
    static void AddArenaAi()
    {
        var m = Add<aiManager>(Obj("AIManager"));
        m.aiRunner = AiRunner;
        m.detect = m.aim = m.move = m.shoot = m.aiScript = true;

        var ai = Obj("AI", null, new Vector3(0, 0, 12));
        ai.transform.rotation = Quaternion.Euler(0, 180, 0);
        var aim = Add<aiB_Aim>(ai);
        aim.faction = "AI";
        aim.predictive = true;
        var shoot = Add<aiB_Shoot>(ai);
        shoot.usewep = true;
        shoot.function = aiB_Shoot.Function.burst;
        shoot.layerMask = ShotMask;
        Add<aiB_MechWepSwitcher>(ai);
        var move = Add<aiB_Move>(ai);
        move.moveTarget = Obj("MoveTarget", ai.transform).transform;
        Add<aiB_StrafeTarget>(ai).prefdist = 25;
        var detect = Add<aiB_Detect>(Obj("Detect", ai.transform));
        detect.layerMask = ShotMask;

        ControlledObj mech = Object.Instantiate(EngineLoop.All<p_playerController>().First().machineWorks
            .First(w => w.GetComponentInChildren<WeaponSelector>(true).wep[0] is d_wep_Gun), ai.transform);
        mech.transform.localPosition = Vector3.zero;
        mech.transform.localRotation = Quaternion.identity;
        // Its view sits a unit below the sight line, so aiming the view at a unit's feet puts the sight on its body.
        mech.GetComponent<c_Mech>().droneloc.localPosition = Vector3.down;
        shoot.gun = (d_wep_Gun)mech.GetComponentInChildren<WeaponSelector>(true).wep[0];

        // Bumpers front-left, front-right, back-left, back-right, left, right; layer 2 keeps them out of the AI's own scans.
        move.checkdirs = Obj("CheckDirs", mech.transform).transform;
        foreach (var p in new[] { new Vector3(-1.5f, 1, 2.5f), new Vector3(1.5f, 1, 2.5f), new Vector3(-1.5f, 1, -2.5f),
            new Vector3(1.5f, 1, -2.5f), new Vector3(-2.5f, 1, 0), new Vector3(2.5f, 1, 0) })
        {
            var b = Obj("Bumper", move.checkdirs, p);
            b.layer = 2;
            var c = Add<SphereCollider>(b);
            c.isTrigger = true;
            c.radius = 0.5f;
            Add<ai_bumbercheck>(b);
        }

        var bar = Add<ObraRelHealthDisplay>(Obj("HealthBar", mech.GetComponentInChildren<d_Materiel>(true).transform));
        bar.healthDisplayMain = Add<Image>(Obj("Main", bar.transform));
        bar.healthDisplayDelayed = Add<Image>(Obj("Delayed", bar.transform));

        var tm = Obj("TerrainManager");
        Add<ColorSchemeSwitcher>(tm).schemeSource = PrefabRoot();
        var t = Add<g_terrainManager>(tm);
        t.terrains = new[] { "Hills", "Desert", "Snow" }.Select(n => Add<Terrain>(Obj(n, tm.transform)).gameObject).ToArray();
        t.terrains[1].SetActive(false);
        t.terrains[2].SetActive(false);
        t.skyboxes = new[] { new Material { name = "Day" }, new Material { name = "Night" } };
        RenderSettings.skybox = t.skyboxes[0];
        t.terrainText = Add<Text>(Obj("TerrainText", tm.transform));
        t.terrainText.text = "Hills";
        t.skyboxText = Add<Text>(Obj("SkyboxText", tm.transform));
        t.skyboxText.text = "Day";
    }
}
