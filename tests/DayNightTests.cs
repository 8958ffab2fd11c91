using System.IO;
using Start;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    public class DayNightTests : GameSceneTest
    {
        static CDayNightCycle Cycle
        {
            get { return Manager.dayNightCycle; }
        }

        static float Vignette
        {
            get { return Manager.playerCamera.GetComponent<VignetteAndChromaticAberration>().intensity; }
        }

        [Fact]
        public void TheClockRunsShowsTheTimeAndTurnsTheDial()
        {
            NewGameWithControls();
            Assert.Equal("10:37 \n День 1", Find<Text>("TextClock").text);
            // 0.01 hours a tick, ten ticks a second: an hour in ten seconds.
            Commands.Run("wait 10");
            Assert.Equal("11:37 \n День 1", Find<Text>("TextClock").text);

            // The dial: night on segments 11 and 0, evening on 10, day on 1 to 9; the hand at 15° an hour.
            CClock clock = Manager.clock;
            Assert.Equal("clock_night", clock.timeSegmetRenderers[0].sharedMaterial.name);
            Assert.Equal("clock_night", clock.timeSegmetRenderers[11].sharedMaterial.name);
            Assert.Equal("clock_evening", clock.timeSegmetRenderers[10].sharedMaterial.name);
            Assert.Equal("clock_day", clock.timeSegmetRenderers[1].sharedMaterial.name);
            Assert.Equal(15 * (Cycle.currentDayTime - 0.01f) - 15, clock.clockTimeRotator.transform.rotation.eulerAngles.z, 1);

            // Past midnight the time starts again from 0.
            Cycle.currentDayTime = 23.95f;
            Commands.Run("wait 1");
            Assert.StartsWith("0:0", Find<Text>("TextClock").text);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void NightDarkensAndALightSourceBrightensTheVignette()
        {
            NewGameWithControls();

            // Evening, as a save would set it: the light and sky fade over 4 s, then the vignette darkens.
            Cycle.currentDayTime = 17.95f;
            Commands.Run("wait 5");
            Assert.InRange(Cycle.directionalLight.intensity, 0.1f, 0.11f);
            Assert.Equal(Cycle.nightAmbientSkyColor.b, RenderSettings.ambientSkyColor.b, 2);
            Assert.InRange(Vignette, 0.58f, 0.6f);

            // A campfire beside the player (its light on the Light layer) brightens it at the next check.
            GameObject at = new GameObject("CampfirePlace");
            at.transform.position = Player.position + new Vector3(GameScene.CellSize, 0, 0);
            World.CreateObject(Prefabs.Get("Campfire"), at.transform, true);
            Commands.Run("wait 4");
            Assert.InRange(Vignette, 0.3f, 0.31f);
            Assert.True(Cycle.lightNearby);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void RainStartsWithItsStrengthIsSavedAndStops()
        {
            NewGameWithControls();
            ParticleSystem rain = Manager.weather.rainParticleSystem;
            Assert.False(rain.isPlaying);

            // The weather changer's pick: rain of strength 1 to 9 darkens the sky over 4 s.
            Cycle.weatherCurrent = EWeatherStates.rain;
            Cycle.WeatherChanged();
            Assert.True(rain.isPlaying);
            Assert.InRange(rain.emission.rateOverTime.constant, 15, 135);
            Commands.Run("wait 4.1");
            Assert.Equal(Cycle.dayAmbientSkyColor.r - 0.5f, RenderSettings.ambientSkyColor.r, 2);

            // It is saved and rains again in the continued game.
            World.QuickSave();
            Boot();
            Commands.Run("tap ButtonLoad");
            Commands.Run("wait 1.6");
            Assert.Equal(EWeatherStates.rain, Cycle.weatherCurrent);
            rain = Manager.weather.rainParticleSystem;
            Assert.True(rain.isPlaying);

            Cycle.weatherCurrent = EWeatherStates.normal;
            Cycle.WeatherChanged();
            Assert.False(rain.isPlaying);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void DawnSavesAndContinueGoesOnFromIt()
        {
            NewGameWithControls();
            // Just before dawn, as a save would set it.
            Cycle.currentDayTime = 5.95f;
            Commands.Run("wait 1");
            Assert.Equal(2, Cycle.currentDay);
            Assert.Contains("TextSaving \"Сохранение...\"", Commands.Run("show"));
            Assert.True(File.Exists(SavePath));
            Commands.Run("wait 2");
            Assert.DoesNotContain("SavingMessage", Commands.Run("show"));

            Boot();
            Commands.Run("tap ButtonLoad");
            Commands.Run("wait 2.8");
            Assert.Equal(2, Cycle.currentDay);
            Assert.Equal("6:07 \n День 2", Find<Text>("TextClock").text);

            // Dawn after dawn, each from the last Continue: the save stops growing at the engine's
            // depth limit (CWorldGameObject holds its own type) and still loads.
            long[] sizes = new long[10];
            for (int round = 0; round < sizes.Length; round++)
            {
                Cycle.currentDayTime = 5.95f;
                Commands.Run("wait 1");
                sizes[round] = new FileInfo(SavePath).Length;
                Boot();
                Commands.Run("tap ButtonLoad");
                Commands.Run("wait 2.8");
            }
            Assert.InRange(sizes[9] - sizes[8], -8, 8);
            Assert.Equal("6:07 \n День 12", Find<Text>("TextClock").text);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheMenusToonFilterSettingTurnsTheEdgeFilterOn()
        {
            Commands.Run("set ToggleToonFilter true");
            Commands.Run("tap ButtonApplySettings");
            NewGame();
            Assert.True(Manager.playerCamera.GetComponent<EdgeDetection>().enabled);
        }

        [Fact]
        public void SpottedEnemiesRaiseTheMusicIntensityAndItFallsBackToZero()
        {
            NewGame();
            // As the AI reports a spotted enemy: about one more over 3 s.
            Cycle.EnemySpotted();
            Commands.Run("wait 3.2");
            Assert.InRange(Cycle.spottedEnemies, 0.95f, 1.05f);
            Cycle.EnemyDespotted();
            Cycle.EnemyDespotted();
            Commands.Run("wait 3.2");
            Assert.Equal(0f, Cycle.spottedEnemies);
        }
    }
}
