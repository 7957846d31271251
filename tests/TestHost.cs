using System.Linq;
using UnityEngine;
using XboxCtrlrInput;

// What the test classes share: a scene loaded as a fresh session, lookups and pad taps.
public abstract class TestHost
{
    public static string Run(string commands) => Program.Run(commands);

    // Loads scene with one player, time running, seed 0, cursor free and pad 1 released, then runs commands.
    public static string Load(string scene, string commands = "")
    {
        Time.timeScale = 1;
        Random.InitState(0);
        Cursor.lockState = CursorLockMode.None;
        if (g_CountOfPlayers.playerCounter) g_CountOfPlayers.playerCounter.playerCount = 1;
        foreach (var x in System.Enum.GetValues<XboxAxis>()) XCI.SetAxis(1, x, 0);
        foreach (var b in System.Enum.GetValues<XboxButton>()) XCI.SetButton(1, b, false);
        return Run("load " + scene + "\n" + commands);
    }

    public static p_playerController P(int n) => g_GameManager.gm.playerControllers[n - 1];
    public static T One<T>() where T : Component => EngineLoop.All<T>().Last(c => c.gameObject.activeInHierarchy);
    public static Transform Get(string path) => Program.Find(path).transform;
    public static bool Has(string root) => EngineLoop.Roots().Any(r => r.name == root);
    public static string Tap(string button) => $"pad 1 {button}\nrun 1\npad 1 {button} up\n";

    // Battle log rows as "damager> damage >target".
    public static string[] Log()
    {
        var c = g_GameManager.gm.damagerecordObj.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => (t.text ?? "").Split('\n')).ToArray();
        return Enumerable.Range(0, c[0].Length - 1).Select(i => c[1][i] + " " + c[2][i] + " " + c[3][i]).ToArray();
    }

    // Puts player n's machine d metres in front of player 1's, facing it.
    public static void InFront(int n, float d)
    {
        Transform a = P(1).co.transform, b = P(n).co.transform;
        b.position = a.position + a.forward * d;
        b.rotation = a.rotation * Quaternion.Euler(0, 180, 0);
    }
}
