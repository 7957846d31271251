using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 6 in scene `arena`: the AI mech and aiManager, health bars, colour schemes, terrain and skybox cycling.
public class AiTests
{
    static T One<T>() where T : Component => EngineLoop.All<T>().First(c => c.gameObject.activeInHierarchy);
    static p_playerController P(int n) => EngineLoop.All<p_playerController>().First(p => p.myint == n);
    static aiManager M => aiManager.AImanager;

    static string Load(aiManager.AIRunner mode = aiManager.AIRunner.fixedfrommanager)
    {
        Scenes.AiRunner = mode;
        try { return Program.Run("load arena"); }
        finally { Scenes.AiRunner = aiManager.AIRunner.fixedfrommanager; }
    }

    // Puts a unit's machine at x, z facing +z.
    static void Place(ControlledObj co, float x, float z)
    {
        co.transform.position = new Vector3(x, 0, z);
        co.transform.rotation = Quaternion.identity;
    }

    // J34: each runner mode drives the AI (fixedself by itself, the others through the manager), nullAI leaves it idle.
    [Fact]
    public void RunnerModesDriveTheAi()
    {
        foreach (aiManager.AIRunner mode in System.Enum.GetValues(typeof(aiManager.AIRunner)))
        {
            Load(mode);
            var d = One<aiB_Detect>();
            Program.Run("run 120");
            Assert.Equal(mode == aiManager.AIRunner.fixedself, d.runself);
            Assert.Equal(mode != aiManager.AIRunner.nullAI, d.targetedMateriel == P(1).materiel);
            Assert.Equal(mode != aiManager.AIRunner.nullAI, One<aiB_Aim>().co.rsx != 0);
        }
    }
}
