// Stand-in for Unity's scene management (UnityEngine.SceneManagement, AsyncOperation): scenes built by the builders the host registered, loaded and unloaded as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Activate;
        internal int m_Frames;
        bool m_Allow = true;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }

        public bool allowSceneActivation
        {
            get => m_Allow;
            set => m_Allow = value;
        }

        internal static AsyncOperation Completed() => new AsyncOperation { isDone = true, progress = 1f };
    }

    internal sealed class SceneData
    {
        public string name;
        public bool isLoaded;
        public bool unloaded;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.isLoaded && !m_Data.unloaded;

        public override bool Equals(object o) => o is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// Scenes are loaded only by name, and no sceneLoaded, sceneUnloaded or activeSceneChanged
    /// event is raised; Unity's SceneManager has build-index overloads and those events.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> Builders = new List<(string, Action)>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;

        internal static SceneData DontDestroyOnLoadScene => s_DontDestroy ??= new SceneData { name = "DontDestroyOnLoad", isLoaded = true };

        // Objects made outside a scene load go to the active scene; before any scene is loaded that is an empty "Untitled" one.
        internal static SceneData ActiveOrDefault()
        {
            if (s_Active == null)
            {
                s_Active = new SceneData { name = "Untitled", isLoaded = true };
                s_Scenes.Add(s_Active);
            }
            return s_Active;
        }

        public static Scene GetActiveScene() => new Scene(ActiveOrDefault());

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.m_Data == s_DontDestroy) return false;
            s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in s_Scenes)
                if (s.name == name) return new Scene(s);
            return default;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = Begin(sceneName, mode);
            if (op != null) op.m_Frames = 1;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Begin(sceneName, mode);


        static AsyncOperation Begin(string sceneName, LoadSceneMode mode)
        {
            int index = Builders.FindIndex(b => b.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no builder registered).");
                return null;
            }
            var data = new SceneData { name = sceneName };
            s_Scenes.Add(data);
            var op = new AsyncOperation { m_Frames = 2 };
            op.m_Activate = () => Build(data, Builders[index].build, mode);
            s_Ops.Add(op);
            return op;
        }

        // Unity's deprecated synchronous unload: the scene's objects are destroyed at once.
        public static bool UnloadScene(string sceneName)
        {
            SceneData s = Loaded(sceneName);
            if (s == null) return false;
            Unload(s);
            return true;
        }

        /// <summary>
        /// The last loaded scene can be unloaded here, which leaves no active scene; Unity refuses
        /// to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData s = Loaded(sceneName);
            if (s == null) return AsyncOperation.Completed();
            var op = new AsyncOperation { m_Frames = 1 };
            op.m_Activate = () => Unload(s);
            s_Ops.Add(op);
            return op;
        }

        static SceneData Loaded(string name)
        {
            foreach (SceneData s in s_Scenes)
                if (s.name == name && s.isLoaded && !s.unloaded) return s;
            return null;
        }

        static void Unload(SceneData s)
        {
            if (s.unloaded) return;
            s.unloaded = true;
            s.isLoaded = false;
            foreach (GameObject go in Lifecycle.Objects.ToArray())
                if (!go.m_Destroyed && go.m_Scene == s && go.transform.parent == null) Lifecycle.DestroyNow(go);
            s_Scenes.Remove(s);
            if (s_Active == s)
                s_Active = s_Scenes.Find(x => x.isLoaded);
        }

        static void Build(SceneData data, Action build, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData other in s_Scenes.ToArray())
                    if (other != data && other.isLoaded) Unload(other);
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Active.isLoaded) s_Active = data;
            SceneData outer = Lifecycle.BuildingScene;
            Lifecycle.BuildingScene = data;
            Lifecycle.BeginHold();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                Lifecycle.BuildingScene = outer;
                data.isLoaded = true;
                Lifecycle.EndHold();
            }
        }

        // Once a frame: loads advance (progress 0.9 and held there while allowSceneActivation is false), then activate; unloads happen.
        internal static void Advance()
        {
            if (s_Ops.Count == 0) return;
            foreach (AsyncOperation op in s_Ops.ToArray())
            {
                if (--op.m_Frames > 0)
                {
                    op.progress = 0.5f;
                    continue;
                }
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                s_Ops.Remove(op);
                op.m_Activate();
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void Reset()
        {
            Builders.Clear();
            s_Scenes.Clear();
            s_Ops.Clear();
            s_Active = null;
            s_DontDestroy = null;
        }
    }
}
