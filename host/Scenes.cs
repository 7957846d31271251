/*
 * Registers each scene's build method with EngineLoop under its name and holds the helpers the
 * scene files share. Each registered build first clears prefabs, so every scene makes its own
 * inactive prefab root.
 */
using UnityEngine;
using UnityEngine.UI;

// The scene files: each scene built from the project's own classes, registered in build order.
public static partial class Scenes
{
    public static void Register()
    {
        Reg("menu", BuildMenu);
        // The lambdas call the partial methods instead of naming them, since C# can't make a
        // delegate from a partial method with no implementing body.
        Reg("arena", () => BuildArena());
        Reg("mission", () => BuildMission());
        Reg("editor", () => BuildEditor());
        Reg("sandbox", () => BuildSandbox());
    }

    static void Reg(string name, System.Action build) => EngineLoop.RegisterScene(name, () => { prefabs = null; build(); });

    static partial void BuildArena();
    static partial void BuildMission();
    static partial void BuildEditor();
    static partial void BuildSandbox();

    // pos is local to parent.
    static GameObject Obj(string name, Transform parent = null, Vector3 pos = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = pos;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Transform prefabs;

    static Transform PrefabRoot()
    {
        if (!prefabs)
        {
            prefabs = Obj("Prefabs").transform;
            // The root is inactive, so everything placed under it is inactive in the hierarchy
            // too.
            prefabs.gameObject.SetActive(false);
        }
        return prefabs;
    }

    static void BuildMenu()
    {
        Add<g_CountOfPlayers>(Obj("CountOfPlayers")).playerCount = 1;
        var gui = Add<g_GUIroot>(Obj("GUIRoot"));
        gui.buttonText = new[] { "Arena", "Mission", "Editor" };
        gui.sceneName = new[] { "arena", "mission", "editor" };
        gui.buttonPosVert = new[] { -60, 0, 60 };
        gui.sliderpanel = Obj("SliderPanel", gui.transform);
        gui.slider = Add<Slider>(Obj("Slider", gui.sliderpanel.transform));
        gui.lpcText = Add<Text>(Obj("PlayerCountText", Obj("PlayerCountPanel", gui.transform).transform));
    }
}
