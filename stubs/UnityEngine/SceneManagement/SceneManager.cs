// Stand-in for UnityEngine.SceneManagement (Unity cannot be had here): loads the scene builders the host registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
    }
}
