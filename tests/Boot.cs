using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the game afresh as the Player does: empty PlayerPrefs, the game's scenes registered.
    public static class Boot
    {
        // The game's Assets/Resources with the tests' fixture levels (tests/levels) laid over it,
        // copied once a run into a temp folder.
        public static readonly string Resources = MakeResources();

        public static void Start(string scene = "FirstScene", System.Action registerMore = null)
        {
            Engine.LogOutput = null;
            Engine.Reset();
            Engine.ResourcesRoot = Resources;
            Refrigerator.Instance = null;
            Player.Game.Register();
            registerMore?.Invoke();
            SceneManager.LoadScene(scene);
            Engine.Step();
        }

        // Boots a player who has reached `level` and taps Play into the map (level 1 goes into the level).
        public static UIProgMap ToMap(int level, Action before = null)
        {
            Start("FirstScene", () => { PlayerPrefs.SetInt("CurrentLevel", level); before?.Invoke(); });
            Engine.Run(3f);
            Press(Object.FindObjectOfType<FirstScene>(), "PlayButton");
            Engine.Run(1f);
            return Object.FindObjectOfType<UIProgMap>();
        }

        // The Player's command lines; each must go through.
        public static void Run(params string[] lines)
        {
            StringWriter output = new StringWriter();
            Player.Commands commands = new Player.Commands(output);
            foreach (string line in lines)
                commands.Execute(line);
            Assert.Equal("", output.ToString());
        }

        // A tap on the panel's Close (its close sound, then UIPopup.Hide), as a player closes it.
        public static void Close(Component panel)
        {
            Run("tap UIPopup.Hide@" + panel.name, "wait 0.5");
            Assert.False(panel.gameObject.activeSelf);
        }

        // A tap on the button at `path` under `root`.
        public static void Press(Component root, string path)
        {
            root.transform.Find(path).GetComponent<UnityEngine.UI.Button>().Press();
            Engine.Step();
        }

        static string MakeResources()
        {
            string tests = Path.GetDirectoryName(Here());
            string root = Path.Combine(Path.GetTempPath(), "test-resources-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(tests, "..", "Assets", "Resources"), root);
            Copy(Path.Combine(tests, "levels"), root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(root, true);
            return root;
        }

        static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
        }

        static string Here([CallerFilePath] string path = "")
        {
            return path;
        }
    }
}
