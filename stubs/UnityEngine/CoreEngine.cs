// Stand-in for the Unity player loop (host API, never called by the game): scenes and prefabs registered by the host, frames run one by one, input fed in.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static bool s_InFrame, s_EndOfFrame;

        public static float FrameStep { get; set; } = 1f / 30f;

        static TextWriter s_Log;
        static bool s_LogSet;

        // Where Debug output goes (the current Console.Out unless set; null: nowhere); LogError and exceptions in messages or coroutines are also kept in Errors.
        public static TextWriter LogOutput
        {
            get => s_LogSet ? s_Log : Console.Out;
            set { s_Log = value; s_LogSet = true; }
        }
        public static List<string> Errors { get; } = new List<string>();

        internal static int NextFrameNumber => Time.frameCount + 1;
        internal static int EndOfFrameNumber => s_InFrame && !s_EndOfFrame ? Time.frameCount : Time.frameCount + 1;

        internal static void Write(string prefix, object message) => LogOutput?.WriteLine(prefix + message);

        internal static void Error(string message)
        {
            Errors.Add(message);
            LogOutput?.WriteLine("Error: " + message);
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders.RemoveAll(b => b.name == name);
            SceneManager.Builders.Add((name, build));
        }

        // A prefab template: in no scene, never gets messages, not found by FindObjectOfType, survives scene unloads.
        public static void MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, true);
            foreach (GameObject o in Lifecycle.Subtree(go))
            {
                o.m_Prefab = true;
                o.m_Scene = null;
            }
            Lifecycle.Refresh(go);
        }

        public static void RegisterPrefab(string path, GameObject go)
        {
            MakePrefab(go);
            Resources.Prefabs[path] = go;
        }

        public static void Step()
        {
            s_InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                Input.BeginFrame();
                SceneManager.Advance();
                Coroutines.Run(Coroutine.Wait.FixedUpdate);

                List<Behaviour> all = Lifecycle.Behaviours;
                int n = all.Count;
                for (int i = 0; i < n; i++)
                    if (all[i] is MonoBehaviour b && b.m_Live && !b.m_Started)
                    {
                        b.m_Started = true;
                        Messages.CallStart(b);
                    }
                for (int i = 0; i < n; i++)
                    if (all[i] is MonoBehaviour b && b.m_Live && b.m_Started && b.Msg.Update != null) Messages.Call(b, b.Msg.Update);

                Lifecycle.RunInvokes();
                Coroutines.Run(Coroutine.Wait.NextFrame);

                n = all.Count;
                for (int i = 0; i < n; i++)
                    if (all[i] is Animator a && a.m_Live) a.Advance(Time.deltaTime);
                for (int i = 0; i < n; i++)
                    if (all[i] is MonoBehaviour b && b.m_Live && b.m_Started && b.Msg.LateUpdate != null) Messages.Call(b, b.Msg.LateUpdate);

                s_EndOfFrame = true;
                Coroutines.Run(Coroutine.Wait.EndOfFrame);
                Lifecycle.RunDestroys();
                Lifecycle.Compact();
                Coroutines.Compact();
            }
            finally
            {
                s_InFrame = s_EndOfFrame = false;
            }
        }

        // Frames until that many seconds of unscaled time have passed (at least one frame).
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            for (int i = 0; i < frames; i++) Step();
        }

        // A fresh start (for tests): everything destroyed, time 0, no input, PlayerPrefs empty in a new temporary folder, no scenes or prefabs registered.
        public static void Reset()
        {
            Lifecycle.DestroyAll();
            SceneManager.Reset();
            Resources.Reset();
            Camera.Reset();
            EventSystem.current = null;
            Time.Reset(FrameStep);
            Input.Reset();
            string folder = Path.Combine(Path.GetTempPath(), "match3-prefs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
            PlayerPrefs.Reset();
            Random.InitState(0);
            Screen.width = 720;
            Screen.height = 1280;
            Errors.Clear();
        }

        public static void SetMouse(Vector3 screenPosition, bool buttonDown) => Input.SetMouse(screenPosition, 0, buttonDown);
        public static void SetMouse(Vector3 screenPosition, int button, bool buttonDown) => Input.SetMouse(screenPosition, button, buttonDown);
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        public static RuntimePlatform Platform { get => Application.platform; set => Application.platform = value; }
        public static string ResourcesRoot { get => Resources.Root; set => Resources.Root = value; }

        // The live objects of the loaded scenes (and DontDestroyOnLoad), active in the hierarchy, in creation order.
        public static List<GameObject> AllActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Lifecycle.Objects)
                if (!go.m_Destroyed && !go.m_Prefab && go.activeInHierarchy) list.Add(go);
            return list;
        }
    }
}
