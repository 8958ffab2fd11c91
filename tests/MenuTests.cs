/*
 * Checks the main menu and the loading scene. It covers starting or loading a game through the
 * loading scene, the question asked when a quick save already exists, settings kept across a
 * reboot, the rate and quit buttons, and that only one MAINMENU object remains when the menu scene
 * loads again. A save is made by writing "{}" to SavePath and then calling Boot, since the load
 * button's state is only read at boot.
 */
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        // The game scene switches the menu off once it has read it, so Find no longer sees it.
        static CMainMenu Menu()
        {
            // Single fails if both the kept menu and a new one exist.
            return EngineHost.SceneObjects().Single(g => g.name == "MAINMENU").GetComponent<CMainMenu>();
        }

        [Fact]
        public void NewGameShowsTheLoadingSceneThenLoadsTheGame()
        {
            Commands.Run("tap ButtonNewGame");
            Assert.Equal(Scenes.Loading, EngineHost.ActiveScene);
            // A new game reaches the game scene within 1.1 s. Loading a save is given 1.6 s.
            Commands.Run("wait 1.1");
            Assert.Equal(Scenes.Game, EngineHost.ActiveScene);
            // The flag is false for a new game and true after Load.
            Assert.False(Menu().isLoadSaveNeeded);

            // The menu scene again: its new menu gives way to the one kept from the first.
            EngineHost.LoadScene(Scenes.Menu);
            EngineHost.Step();
            Assert.Single(EngineHost.SceneObjects(), g => g.name == "MAINMENU");
        }

        [Fact]
        public void NewGameOverASaveAsksFirst()
        {
            // Only the file's existence matters here, so "{}" is enough.
            File.WriteAllText(SavePath, "{}");
            Boot();
            Commands.Run("tap ButtonNewGame");
            Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
            Assert.Contains("AreYouSure", Commands.Run("show"));
            Commands.Run("tap ButtonNewGameSure");
            Assert.Equal(Scenes.Loading, EngineHost.ActiveScene);
        }

        [Fact]
        public void LoadNeedsASaveAndThenLoadsIt()
        {
            Assert.Contains("ButtonLoad (not interactable)", Commands.Run("show"));
            // Tapping a button that is not interactable returns this message and does nothing.
            Assert.Equal("ButtonLoad is not interactable", Commands.Run("tap ButtonLoad"));
            File.WriteAllText(SavePath, "{}");
            Boot();
            Commands.Run("tap ButtonLoad");
            Assert.Equal(Scenes.Loading, EngineHost.ActiveScene);
            Commands.Run("wait 1.6");
            Assert.Equal(Scenes.Game, EngineHost.ActiveScene);
            Assert.True(Menu().isLoadSaveNeeded);
        }

        [Fact]
        public void SettingsAreStoredAndShownAtTheNextStart()
        {
            Commands.Run("set SliderVolume 40");
            Commands.Run("set SliderGraphics 4");
            Commands.Run("set ToggleToonFilter true");
            Commands.Run("tap ButtonApplySettings");
            // Volume 40 on the slider becomes 0.4, checked to 3 decimal places. Graphics level 4
            // gives texture limit 1 and medium shadows.
            Assert.Equal(0.4f, AudioListener.volume, 3);
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.Equal(ShadowResolution.Medium, QualitySettings.shadowResolution);

            // The second boot has to show the stored values on the controls.
            Boot();
            Assert.Equal(40f, Find<Slider>("SliderVolume").value);
            Assert.Equal(4f, Find<Slider>("SliderGraphics").value);
            Assert.True(Find<Toggle>("ToggleToonFilter").isOn);
        }

        [Fact]
        public void QuitEndsTheProgramAndRatePrintsTheStoreAddress()
        {
            Commands.Run("tap ButtonRate");
            // The rate button's URL is written to the captured log.
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=" + Application.identifier, log.ToString());
            Assert.Contains("application quit", Commands.Run("tap ButtonQuit"));
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void TheLoadingSceneShowsATooltip()
        {
            Commands.Run("tap ButtonNewGame");
            string tip = Find<Text>("TextTooltip").text;
            // The tooltip must be one of these three texts.
            Assert.Contains(tip, new[]
            {
                "Руби деревья топором, чтобы добыть дерево.",
                "Ночью зомби охотятся быстрее: строй стены и поддерживай огонь.",
                "Игра сохраняется сама на рассвете."
            });
        }

        [Fact]
        public void ASecondMenuDestroysItself()
        {
            // This loads the menu scene again without leaving it. After one step, a single
            // MAINMENU is left.
            EngineHost.LoadScene(Scenes.Menu);
            EngineHost.Step();
            Assert.Single(EngineHost.SceneObjects(), g => g.name == "MAINMENU");
        }
    }
}
