// Stand-in for Unity's scene management: the scenes are the build actions registered with the host,
// in build order. Loading one destroys all but DontDestroyOnLoad objects and runs its build.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        internal Scene(string name)
        {
            this.name = name;
        }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Host.SceneCount;

        public static Scene GetActiveScene()
        {
            return Host.ActiveScene;
        }

        // Called outside a frame it loads at once; inside one, at the end of that frame.
        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(Host.SceneIndex(sceneName));
        }

        // Reaches 0.9 at the end of this frame and loads at the end of the next.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.LoadSceneAsync(Host.SceneIndex(sceneName));
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        internal int frame;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
