// Stand-in for the Unity engine (UnityEngine.SceneManagement): the active scene and loading by build index.
namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static partial class SceneManager
    {
        internal static int activeIndex;

        public static Scene GetActiveScene() { return new Scene { buildIndex = activeIndex }; }

        // The old scene goes (objects kept on load stay), then the host builds scene i (Engine.SceneBuilder).
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
