// The menu and loading scenes, built in code with the objects and values their scripts read.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class MenuScenes
    {
        public static void BuildMenu()
        {
            GameObject canvas = Ui.Canvas("CanvasMenu");
            Transform root = canvas.transform;

            GameObject menuObject = new GameObject("MAINMENU");
            CMainMenu menu = menuObject.AddComponent<CMainMenu>();
            menu.gameSceneNew = Scenes.Game;
            menu.gameSceneLoad = Scenes.Game;
            menu.gameSceneLoading = Scenes.Loading;

            Ui.Button(root, "ButtonNewGame", () => menu.StartNew(false), "New game");
            menu.buttonLoading = Ui.Button(root, "ButtonLoad", menu.LoadSave, "Continue");
            Ui.Button(root, "ButtonRate", menu.RateApp, "Rate");
            Ui.Button(root, "ButtonQuit", menu.CloseApp, "Quit");

            menu.areUSureButton = Ui.Panel(root, "AreYouSure", false);
            Ui.Text(menu.areUSureButton.transform, "AreYouSureText", "Start a new game? The saved game is lost.");
            Ui.Button(menu.areUSureButton.transform, "ButtonNewGameSure", () => menu.StartNew(true), "Yes");

            Transform settings = Ui.Panel(root, "Settings").transform;
            menu.sliderVolume = Ui.Slider(settings, "SliderVolume", 0, 100, 100);
            menu.sliderGraphics = Ui.Slider(settings, "SliderGraphics", 0, 5, 2);
            menu.toonFilter = Ui.Toggle(settings, "ToggleToonFilter", false);
            Ui.Button(settings, "ButtonApplySettings", menu.SettingsChanged, "Apply");
        }

        public static void BuildLoading()
        {
            GameObject canvas = Ui.Canvas("CanvasLoading");
            GameObject tipObject = new GameObject("LOADING");
            CLoadingTooltipText tips = tipObject.AddComponent<CLoadingTooltipText>();
            tips.textObject = Ui.Text(canvas.transform, "TextTooltip");
            tips.tooltips = new List<CLoadingTooltipTextAndModel>
            {
                new CLoadingTooltipTextAndModel { toolTipText = "Chop trees with an axe to get wood." },
                new CLoadingTooltipTextAndModel { toolTipText = "Zombies hunt faster at night: build walls and keep a fire." },
                new CLoadingTooltipTextAndModel { toolTipText = "The game saves itself at dawn." }
            };
        }
    }
}
