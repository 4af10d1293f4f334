// Stand-in for Unity's Application, RuntimePlatform and QualitySettings (UnityEngine): no device, so OpenURL and Quit are only logged.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        static string s_DataPath;

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string identifier { get; internal set; } = "com.example.match3";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The path comes from the UNITY_PERSISTENT_DATA_PATH variable or a fixed folder under the
        /// user's home in this stub, unlike Unity, which builds it from the company and product
        /// names.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    s_DataPath = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "match3game");
                }
                Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            internal set => s_DataPath = value;
        }

        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
        public static void Quit() => Debug.Log("[Application] Quit");
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
