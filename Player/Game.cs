// The game's scenes, registered by name as the build settings list them.
using UnityEngine;
using Player.Scenes;

namespace Player
{
    public static class Game
    {
        public static void Register()
        {
            Engine.RegisterScene("FirstScene", FirstSceneBuilder.Build);
            foreach (string scene in new[] { "ProgMap", "ProgMapEvent1", "LoadingScene", "PlayScene" })
                Engine.RegisterScene(scene, () => Debug.Log("The scene " + scene + " is not there yet."));
        }
    }
}
