// The start: does the Unity player's part. Registers the game's scenes, loads FirstScene (or the
// scene given by --scene, or goes straight into the level given by --level), runs frames and takes
// the player's commands, one a line, from standard input or from a file.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "FirstScene";
            int level = 0;
            TextReader input = Console.In;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length)
                    scene = args[++i];
                else if (args[i] == "--facebook" && i + 1 < args.Length)
                    Facebook.Unity.FB.DataFile = args[++i];
                else if (args[i] == "--level" && i + 1 < args.Length)
                    level = int.Parse(args[++i]);
                else
                    input = new StreamReader(args[i]);
            }

            Game.Register();
            if (level > 0)
            {
                Scenes.PlaySceneBuilder.Enter(level);
            }
            else
            {
                SceneManager.LoadScene(scene);
                Engine.Step();
            }

            Commands commands = new Commands(Console.Out);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!commands.Execute(line))
                    break;
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
