using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene `arena`: aiManager, an AI mech of its own faction with a health bar, colour schemes, terrain and skybox cycling.
public static partial class Scenes
{
    public static aiManager.AIRunner AiRunner = aiManager.AIRunner.fixedfrommanager;

    // Called at the end of BuildArena; the AI drives a clone of the players' first machine (its d_Materiel is on the machine's root).
    static void AddArenaAi()
    {
        var m = Add<aiManager>(Obj("AIManager"));
        m.aiRunner = AiRunner;
        m.detect = m.aim = m.move = m.shoot = m.aiScript = true;

        // Off the lines from the spawn spots to the centre, facing out: until it first aims, its shooter lines up on the origin.
        var ai = Obj("AI", null, new Vector3(40, 0, 40));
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

        var mech = Object.Instantiate(EngineLoop.All<p_playerController>().First().machineWorks[0], ai.transform);
        // Its view sits half a unit below the sight line, so aiming the view at a unit's feet puts the sight on its body.
        mech.GetComponent<c_Mech>().droneloc.localPosition = Vector3.down / 2;
        shoot.gun = (d_wep_Gun)mech.GetComponentInChildren<WeaponSelector>(true).wep[0];
        var detect = Add<aiB_Detect>(Obj("Detect", mech.transform, Vector3.up));
        detect.layerMask = ShotMask;
        detect.scanrange = 100;

        move.checkdirs = GBumpers(mech.transform, 1.5f, 2.5f);
        move.checkdirs.localPosition = Vector3.up;

        ai.transform.rotation = Quaternion.Euler(0, 45, 0); // turned once built, as Obj keeps world rotation

        var bar = Add<ObraRelHealthDisplay>(Obj("HealthBar", mech.transform));
        bar.healthDisplayMain = Add<Image>(Obj("Main", bar.transform));
        bar.healthDisplayDelayed = Add<Image>(Obj("Delayed", bar.transform));
        foreach (var c in EngineLoop.All<CameraPreRender>()) c.displayHealth = true;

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
