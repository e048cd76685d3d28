// Stand-in for the Unity engine's scene manager: a load builds at once the scene that the host
// registered under that name (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName, mode == LoadSceneMode.Single);
            return new AsyncOperation();
        }
    }
}
