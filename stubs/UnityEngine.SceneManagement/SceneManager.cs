// Stand-in for the Unity engine: SceneManager and Scene (scenes are built by the builders the host registers).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        // The load happens at the start of the next frame; the operation is done after it.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.Post(() =>
            {
                Engine.LoadScene(sceneName);
                op.isDone = true;
            });
            return op;
        }
    }
}
