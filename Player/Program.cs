// The start: does the Unity player's part. Registers the game's scenes, loads FirstScene (or the
// scene or level given), runs frames and takes the player's commands, one a line, from standard
// input or from a file.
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
            TextReader input = Console.In;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene" && i + 1 < args.Length)
                    scene = args[++i];
                else
                    input = new StreamReader(args[i]);
            }

            Game.Register();
            SceneManager.LoadScene(scene);
            Engine.Step();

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
