// The menu and loading scenes, built in code with the objects and values their scripts read.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The scene contents are made entirely in code: each script is given its links and values
    /// here, before it reads them.
    /// </summary>
    public static class MenuScenes
    {
        public static void BuildMenu()
        {
            GameObject canvas = Ui.Canvas("CanvasMenu");
            Transform root = canvas.transform;

            CMainMenu menu = new GameObject("MAINMENU").AddComponent<CMainMenu>();
            // New game and load both target the game scene, and the loading scene is stored
            // separately as the step between them.
            menu.gameSceneNew = Scenes.Game;
            menu.gameSceneLoad = Scenes.Game;
            menu.gameSceneLoading = Scenes.Loading;

            // The plain new-game button passes false; the button inside the confirmation panel
            // passes true.
            Ui.Button(root, "ButtonNewGame", () => menu.StartNew(false), "Новая игра");
            menu.buttonLoading = Ui.Button(root, "ButtonLoad", menu.LoadSave, "Продолжить");
            Ui.Button(root, "ButtonRate", menu.RateApp, "Оценить");
            Ui.Button(root, "ButtonQuit", menu.CloseApp, "Выход");

            // The confirmation panel is created with false, and its yes button lives inside it.
            menu.areUSureButton = Ui.Panel(root, "AreYouSure", false);
            Ui.Text(menu.areUSureButton.transform, "AreYouSureText", "Начать новую игру? Сохранённая игра будет потеряна.");
            Ui.Button(menu.areUSureButton.transform, "ButtonNewGameSure", () => menu.StartNew(true), "Да");

            Transform settings = Ui.Panel(root, "Settings").transform;
            menu.sliderVolume = Ui.Slider(settings, "SliderVolume", 0, 100, 100);
            menu.sliderGraphics = Ui.Slider(settings, "SliderGraphics", 0, 5, 2);
            menu.toonFilter = Ui.Toggle(settings, "ToggleToonFilter", false);
            // The sliders and the toggle are linked into the menu, and the settings are read when
            // Apply calls SettingsChanged.
            Ui.Button(settings, "ButtonApplySettings", menu.SettingsChanged, "Применить");
        }

        public static void BuildLoading()
        {
            GameObject canvas = Ui.Canvas("CanvasLoading");
            // Three tooltips carry text only and no model; the text object is their shared target.
            CLoadingTooltipText tips = new GameObject("LOADING").AddComponent<CLoadingTooltipText>();
            tips.textObject = Ui.Text(canvas.transform, "TextTooltip");
            tips.tooltips = new List<CLoadingTooltipTextAndModel>
            {
                new CLoadingTooltipTextAndModel { toolTipText = "Руби деревья топором, чтобы добыть дерево." },
                new CLoadingTooltipTextAndModel { toolTipText = "Ночью зомби охотятся быстрее: строй стены и поддерживай огонь." },
                new CLoadingTooltipTextAndModel { toolTipText = "Игра сохраняется сама на рассвете." }
            };
        }
    }
}
