// Stand-in for the Unity engine's scripting API (UnityEngine.SceneManagement): loads the scenes the player registered with Host.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Inside a frame the load happens at that frame's end (as the engine loads on the next frame); outside, at once.
        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName); }
    }
}
