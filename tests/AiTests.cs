using System.Linq;
using UnityEngine;
using Xunit;

// Scene `arena`: the AI mech and aiManager, health bars, colour schemes, terrain and skybox cycling.
public class AiTests : TestHost
{
    static aiManager M => aiManager.AImanager;

    static void Arena(aiManager.AIRunner mode = aiManager.AIRunner.fixedfrommanager)
    {
        Scenes.AiRunner = mode;
        Load("arena");
        Scenes.AiRunner = aiManager.AIRunner.fixedfrommanager;
        Place(One<aiB_Aim>().co, 0, 12, true);
    }

    // Puts a unit's machine at (x, 0, z) facing +z, or -z when back.
    static void Place(ControlledObj co, float x, float z, bool back = false)
    {
        co.transform.position = new Vector3(x, 0, z);
        co.transform.rotation = Quaternion.Euler(0, back ? 180 : 0, 0);
    }

    // J34: each runner mode drives the AI (fixedself by itself, the others through the manager); nullAI leaves it idle.
    [Fact]
    public void RunnerModesDriveTheAi()
    {
        foreach (aiManager.AIRunner mode in System.Enum.GetValues(typeof(aiManager.AIRunner)))
        {
            Arena(mode);
            Run("run 120");
            var d = One<aiB_Detect>();
            Assert.Equal(mode == aiManager.AIRunner.fixedself, d.runself);
            Assert.Equal(mode != aiManager.AIRunner.nullAI, d.targetedMateriel != null);
            Assert.Equal(mode != aiManager.AIRunner.nullAI, One<aiB_Shoot>().losPos != Vector3.zero);
            Assert.Equal(mode != aiManager.AIRunner.nullAI, One<aiB_Move>().disttomovetarget != 0);
        }
    }

    // J34: a disabled AI script leaves the manager's list and dictionary; enabled again it is back in its own list once.
    [Fact]
    public void ScriptsUnregisterAndRegisterAgain()
    {
        Arena();
        var lists = new[] { M.detectors, M.aiScripts, M.aimers, M.movers, M.helis, M.FCSs, M.shooters };
        foreach (var b in One<aiB_Aim>().GetComponentsInChildren<MonoBehaviour>().Where(b => b is IAIAddable).ToList())
        {
            var x = (IAIAddable)b;
            b.enabled = false;
            Assert.False(M.asatDictionary.ContainsKey(x) || M.allAIScripts.Contains(x) || lists.Any(l => l.Contains(x)));
            b.enabled = true;
            Assert.Equal(1, lists.Sum(l => l.Count(y => y == x)));
            Assert.Contains(x, M.asatDictionary[x]);
        }
        Assert.Equal(6, M.allAIScripts.Count);
    }

    // J35: a unit at its front-left trips that bumper; the AI finds player 1, fires on it (battle log), strafes, keeps
    // its shooter on the gun it switched to and respawns 5 s after its death.
    [Fact]
    public void AiMechFightsAndRespawns()
    {
        Arena();
        var s = One<aiB_Shoot>();
        Place(P(1).co, 1.5f, 9.5f);
        Run("run 2");
        Assert.Equal(new[] { true, false }, One<aiB_Move>().dirchecks.Take(2));
        Place(P(1).co, 0, -8);
        string o = Run("run 300");
        Assert.Contains("Record/Damager: AI>", o);
        Assert.Contains(">Player1", o);
        Assert.True(P(1).materiel.hull < 100);
        Assert.Same(P(1).materiel, s.targetedMateriel);
        Assert.NotEqual(12, s.co.transform.position.z, 0);
        Assert.Same(s.gun, s.co.GetComponentInChildren<WeaponSelector>().selectedWep);
        s.co.GetComponent<d_Materiel>().InstaKill();
        Run("run 240");
        Assert.True(s.co.dead);
        Run("run 20");
        Assert.False(s.co.dead);
    }

    // Detection takes the nearest unit of another faction; a nearer unit of its own faction is an ally.
    [Fact]
    public void DetectsNearestEnemyByFaction()
    {
        Arena(aiManager.AIRunner.nullAI);
        Run("key P\ntap Alpha2\nup P");
        Place(P(1).co, 0, -20);
        Place(P(2).co, 5, 5);
        Run("run 1");
        var d = One<aiB_Detect>();
        d.TargetAcquisitions(d.transform);
        Assert.Same(P(2).materiel, d.targetedMateriel);
        P(2).faction = "AI";
        d.TargetAcquisitions(d.transform);
        Assert.Same(P(1).materiel, d.targetedMateriel);
        Assert.Contains(P(2), d.allydd);
        // A decaying orbit draws the move target straight at the target.
        var s = One<aiB_StrafeTarget>();
        s.decayingorbit = s.tillos = true;
        s.spinrate = 0;
        Vector3 from = s.mover.moveTarget.position;
        s.FixedCall(0.02f);
        s.FixedCall(0.02f);
        Assert.Equal(0, Vector3.Angle(s.mover.moveTarget.position - from, d.targetedMateriel.transform.position - from), 1);
    }

    // Predictive aim leads a moving target by its last step times its distance, and gives that point to the shooter.
    [Fact]
    public void PredictiveAimLeads()
    {
        Arena(aiManager.AIRunner.nullAI);
        var a = One<aiB_Aim>();
        var t = a.aimTarget = new GameObject("Target").transform;
        t.position = new Vector3(0, 1, -18);
        a.FixedCall(0.02f);
        t.position += Vector3.right * 0.2f;
        a.FixedCall(0.02f);
        float lead = 0.2f * Vector3.Distance(t.position, a.subRotObj.position);
        Assert.Equal(0.2f + lead, One<aiB_Shoot>().losPos.x, 3);
        Assert.True(a.co.rsx < 0);
    }

    // Burst: trigger held for mgburstdura, then released for mgburstdelay, each switch costing a tick.
    [Fact]
    public void BurstTiming()
    {
        Arena(aiManager.AIRunner.nullAI);
        var s = One<aiB_Shoot>();
        s.gun.currAmmo = 0;
        s.enemyinsights = true;
        string held = string.Concat(Enumerable.Range(0, 10).Select(i => { s.FixedCall(0.25f); return s.co.bumpR ? "T" : "F"; }));
        Assert.Equal("FTTTTFFFFT", held);
    }

    // A blinded shooter lets go of its trigger, fires nothing and turns its aimer off; after the blind and the recovery
    // the aimer is driven again.
    [Fact]
    public void BlindAndRecover()
    {
        Arena();
        var s = One<aiB_Shoot>();
        var a = One<aiB_Aim>();
        for (int i = 0; i < 300 && !s.co.bumpR; i++) Run("run 1");
        Assert.True(s.co.bumpR);
        var gun = s.gun;
        int ammo = gun.currAmmo;
        s.Blinded(0.5f);
        Assert.False(a.enabled);
        Assert.DoesNotContain(a, M.aimers);
        Run("run 20");
        Assert.True(s.blinded && !s.co.bumpR);
        Assert.Equal(ammo, gun.currAmmo);
        Run("run 10");
        Assert.True(s.recovering && !s.blinded && !a.enabled);
        Run("run 50");
        Assert.False(s.recovering);
        Assert.True(a.enabled);
        Assert.Contains(a, M.aimers);
    }

    // J31: player cameras show the AI's bar; the delayed bar drains toward the hull; select+Y hides the bars.
    [Fact]
    public void HealthBars()
    {
        Arena(aiManager.AIRunner.nullAI);
        Place(P(1).co, 0, -8);
        Run("run 2");
        var bar = P(1).GetComponentInChildren<CameraPreRender>().healthBars.Single();
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(4, EngineLoop.All<CameraPreRender>().Count(c => c.healthBars.Count == 1));
        One<aiB_Aim>().materiel.materielTakeDirectDamage(50);
        Run("run 50");
        Assert.Equal(0.5f, bar.healthDisplayMain.fillAmount, 3);
        Assert.Equal(0.95f, bar.healthDisplayDelayed.fillAmount, 3);
        Run("pad 1 Back\n" + Tap("Y") + "pad 1 Back up\nrun 1");
        Assert.False(bar.gameObject.activeSelf);
    }

    // A bar is hidden while its unit is off-screen or dead.
    [Fact]
    public void BarHiddenOffScreenAndWhenDead()
    {
        Arena(aiManager.AIRunner.nullAI);
        var bar = P(1).GetComponentInChildren<CameraPreRender>().healthBars.Single();
        Place(P(1).co, 0, -8, true);
        Run("run 2");
        Assert.False(bar.gameObject.activeSelf);
        Place(P(1).co, 0, -8);
        Run("run 2");
        Assert.True(bar.gameObject.activeSelf);
        One<aiB_Aim>().materiel.InstaKill();
        Run("run 2");
        Assert.False(bar.gameObject.activeSelf);
    }

    // J32: select+RB / select+LB step player 1's scheme; ColorSchemeSwitcher paints every machine; context menu re-reads the parts.
    [Fact]
    public void ColourSchemes()
    {
        Arena();
        var cs = P(1).colorSchema;
        Run("menu Player/Striker(Clone)/Paint ColorSchemes GetMeshRenders");
        Assert.Equal(3, cs.altschemes.Length);
        Assert.NotEmpty(cs.basecolor);
        Run("pad 1 Back\n" + Tap("RightBumper") + "run 1");
        Assert.Equal(1, cs.currcolor);
        Assert.Equal("RustBase", cs.basecolor[0].sharedMaterial.name);
        Run("pad 1 LeftBumper\nrun 2\npad 1 LeftBumper up\npad 1 Back up");
        Assert.Equal(2, cs.currcolor);
        Run("send TerrainManager ColorSchemeSwitcher SetMachineColors 1");
        Assert.All(P(1).machineWorks.Select(w => w.GetComponentInChildren<ColorSchemes>(true)), c => Assert.Equal("RustTrim", c.trimcolor[0].sharedMaterial.name));
    }

    // J42: Tab+T shows the next terrain and recolours the machines, Tab+S the next skybox; both wrap.
    [Fact]
    public void TerrainAndSkyboxCycle()
    {
        Arena();
        string o = Run("key Tab\ntap T\ntap S");
        Assert.Contains("TerrainManager/TerrainText: Desert", o);
        Assert.Contains("TerrainManager/SkyboxText: Night", o);
        Assert.Equal("Night", RenderSettings.skybox.name);
        o = Run("tap T\ntap S\nup Tab");
        Assert.Contains("TerrainManager/TerrainText: Snow", o);
        Assert.Contains("TerrainManager/SkyboxText: Day", o);
        var t = One<g_terrainManager>().terrains;
        Assert.Equal(new[] { false, false, true }, t.Select(g => g.activeSelf));
        Assert.Equal(1, P(1).machineWorks[0].GetComponentInChildren<ColorSchemes>(true).currcolor);
    }
}
