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
            Engine.RegisterScene("ProgMap", ProgMapBuilder.Build);
            Engine.RegisterScene("ProgMapEvent1", ProgMapBuilder.BuildEvent);
            Engine.RegisterScene("LoadingScene", LoadingSceneBuilder.Build);
            Engine.RegisterScene("PlayScene", PlaySceneBuilder.Build);
        }
    }
}
