// Stand-in for UnityEngine.SceneManagement, written for this project: a scene is built again by
// the host's builder for its name at the end of the frame in which it was asked for.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
    }
}
