// Stand-in for the Unity engine's scene loading: a load destroys what DontDestroyOnLoad does not
// keep, then the host builds the scene from its table (SceneBuilder).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        /// <summary>Set by the host: builds the named scene's objects. The scene's build index
        /// names it when the code loads by index (SceneNames).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Set by the host: the scene name of each build index the code loads.</summary>
        public static Func<int, string> SceneNames = i => i.ToString();
        public static Func<string, int> BuildIndexOf = n => -1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static Scene s_Active;
        static string s_Pending;
        static AsyncOperation s_PendingOp;
        public static readonly List<string> LoadedScenes = new List<string>();

        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 100;
        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { s_Pending = sceneName; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(SceneNames(sceneBuildIndex)); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            bool done = false;
            var op = new AsyncOperation { m_IsDone = () => done };
            s_PendingOp = op;
            op.m_IsDone = () => done;
            s_DoneSetter = () => done = true;
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(SceneNames(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
        static Action s_DoneSetter;

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return new AsyncOperation(); }
        public static AsyncOperation UnloadSceneAsync(int index) { return new AsyncOperation(); }

        /// <summary>Loads at once: what the host does at its start.</summary>
        public static void LoadNow(string sceneName)
        {
            s_Pending = null;
            EngineLoop.UnloadScene();
            s_Active = new Scene { name = sceneName, buildIndex = BuildIndexOf(sceneName) };
            LoadedScenes.Add(sceneName);
            Time.LevelLoaded();
            using (EngineLoop.Suspend()) SceneBuilder?.Invoke(sceneName);
            EngineLoop.ActivateAll();
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }

        internal static void LoadPending()
        {
            if (s_Pending == null) return;
            string name = s_Pending;
            Action done = s_DoneSetter;
            AsyncOperation op = s_PendingOp;
            s_DoneSetter = null; s_PendingOp = null;
            LoadNow(name);
            done?.Invoke();
            op?.RaiseCompleted();
        }

        internal static void Reset() { s_Pending = null; s_PendingOp = null; s_DoneSetter = null; LoadedScenes.Clear(); s_Active = default(Scene); }
    }
}
