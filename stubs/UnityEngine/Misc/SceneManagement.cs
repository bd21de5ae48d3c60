// Stand-in for the UnityEngine.SceneManagement namespace (Unity engine): the game only names the
// namespace in a `using` (the one scene is loaded by the start), so it holds the manager alone.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
