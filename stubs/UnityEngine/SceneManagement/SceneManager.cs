// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager, written for this project: scenes are built
// by builders the host registers (Host.RegisterScene); a load replaces every object not kept with
// DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene on a later frame of the frame loop: progress reaches 0.9 a frame after the
        /// call, the next frame the old scene's objects are destroyed, the scene is built and isDone is true.
        /// An unknown scene name is an error and returns null, as in Unity.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestSceneLoad(sceneName);
        }
    }
}
