// Stand-in for Unity's Resources (UnityEngine): text assets read from Assets/Resources/<path>.*, prefabs the host registered, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();
        static string s_Root;

        // The Assets/Resources folder found upward from the current directory or from the program's folder (or set by the host).
        internal static string Root
        {
            get
            {
                if (s_Root == null)
                    foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                        for (DirectoryInfo d = new DirectoryInfo(start); d != null && s_Root == null; d = d.Parent)
                            if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                                s_Root = Path.Combine(d.FullName, "Assets", "Resources");
                return s_Root;
            }
            set => s_Root = value;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Prefabs.TryGetValue(path, out GameObject prefab) && !prefab.m_Destroyed && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                return prefab;
            if (systemTypeInstance == typeof(GameObject)) return null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null || systemTypeInstance == typeof(TextAsset)) return text;
            }
            // A component type yields null even when a prefab is registered under that path;
            // Unity's Resources.Load returns that component from the prefab's root object.
            if (systemTypeInstance == typeof(Object) || systemTypeInstance.IsAbstract || typeof(Component).IsAssignableFrom(systemTypeInstance))
                return null;
            // Any other concrete asset type gets a blank instance, even when nothing exists at
            // that path; Unity returns null for a path with no asset.
            if (!s_Placeholders.TryGetValue((path, systemTypeInstance), out Object asset) || asset.m_Destroyed)
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = Path.GetFileName(path);
                s_Placeholders[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            string root = Root;
            if (root == null) return null;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string found = null;
            foreach (string file in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(file);
                if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string stem = Path.GetFileNameWithoutExtension(fileName);
                if (stem == baseName) { found = file; break; }
                if (found == null && string.Equals(stem, baseName, StringComparison.OrdinalIgnoreCase)) found = file;
            }
            if (found == null) return null;
            return new TextAsset(File.ReadAllBytes(found)) { name = baseName };
        }

        /// <summary>
        /// Nothing is unloaded, and the returned operation is already done; Unity's version unloads
        /// unused assets over the frames that follow.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Completed();

        internal static void Reset()
        {
            Prefabs.Clear();
            s_Placeholders.Clear();
        }
    }
}
