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
            // The level editor and the test tools' scenes (named by the Player: the code never loads LevelEditor).
            Engine.RegisterScene("LevelEditor", EditorSceneBuilder.Build);
            Engine.RegisterScene("TestScene", TestScenesBuilder.BuildTestScene);
            Engine.RegisterScene("TestEase", TestScenesBuilder.BuildTestEase);
            Engine.RegisterScene("TestColor", TestScenesBuilder.BuildTestColor);
        }
    }
}
