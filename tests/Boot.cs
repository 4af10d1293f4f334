using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the game afresh as the Player does: empty PlayerPrefs, the game's scenes registered.
    public static class Boot
    {
        public static void Start(string scene = "FirstScene", System.Action registerMore = null)
        {
            Engine.LogOutput = null;
            Engine.Reset();
            Engine.ResourcesRoot = Path.Combine(Path.GetDirectoryName(Here()), "..", "Assets", "Resources");
            Refrigerator.Instance = null;
            Player.Game.Register();
            registerMore?.Invoke();
            SceneManager.LoadScene(scene);
            Engine.Step();
        }

        static string Here([CallerFilePath] string path = "")
        {
            return path;
        }
    }
}
