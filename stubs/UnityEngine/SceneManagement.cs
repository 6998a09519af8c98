// Stand-in for the Unity engine API: UnityEngine.SceneManagement. The app's start builds the one scene in code.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
