// Stands in for UnityEngine.SceneManagement and AsyncOperation: scenes by name or build index, loads through EngineLoop.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Only one scene is ever loaded, so the count is fixed at 1 and GetSceneAt ignores its
        /// index; Unity allows additive scenes.
        /// </summary>
        public static int sceneCount => 1;
        public static Scene GetSceneAt(int index) => GetActiveScene();
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.active };
        public static void LoadScene(string sceneName) => EngineLoop.pending = sceneName;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(EngineLoop.scenes[sceneBuildIndex].name);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineLoop.loading = new AsyncOperation { scene = sceneName };
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;
        int steps;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal void Step()
        {
            if (++steps < 4) { progress = steps * 0.225f; return; }
            EngineLoop.loading = null;
            EngineLoop.LoadScene(scene);
            progress = 1;
            isDone = true;
        }
    }
}
