// The scene names that CMainMenu's fields hold, and their builders.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Start
{
    public static class Scenes
    {
        public const string Menu = "Menu";
        public const string Loading = "Loading";
        public const string Game = "Game";

        // Resets the engine, registers every scene and loads the menu, as the player starts.
        public static void Boot()
        {
            EngineHost.Reset();
            CrossPlatformInputManager.ResetAll();
            EngineHost.RegisterScene(Menu, MenuScenes.BuildMenu);
            EngineHost.RegisterScene(Loading, MenuScenes.BuildLoading);
            EngineHost.RegisterScene(Game, GameScene.Build);
            EngineHost.BeforeUpdate += Pointer.SendMouseDown;
            EngineHost.LoadScene(Menu);
        }
    }
}
