/*
 * Tests what the world shows depending on where the player is: the lake-shore banner, which shows
 * at most once a minute and hides on a timer; a speech line in a camera-facing bubble; the ruins'
 * walls, stand and glowing lockpick; and the water scroll, the waypoint sign, the frame time and
 * the version text. GoToRuins places the player just outside the ruins nearest the start, and
 * StandShown builds on it by moving inside and waiting for the stand. Timing rests on waits in
 * seconds at 50 frames a second, so many checks look just before and just after a timer ends.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ZonesTests : GameSceneTest
    {
        /// <summary>
        /// The same line is compared with both the bubble's shown text and its Text component.
        /// </summary>
        const string ShoreLine = "ТОЛЬКО ПЕСОК И ВОДА. ДО ТЕМНОТЫ НУЖЕН ОГОНЬ...";

        // The ruins nearest the start, with the player put 4 units south of their centre (off
        // their zone) as a loaded save would; CWorld shows them within half a second.
        static Transform GoToRuins()
        {
            NewGameWithControls();
            Transform ruins = EngineHost.SceneObjects().Where(g => g.name == "Ruins(Clone)")
                .OrderBy(g => Vector3.Distance(g.transform.position, Player.position)).First().transform;
            Player.position = ruins.position + new Vector3(0, 0, -4);
            return ruins;
        }

        // Inside the ruins' zone, until the stand has shown with the lockpick.
        static Transform StandShown()
        {
            Transform ruins = GoToRuins();
            // 2 units south of the centre is inside the zone, unlike the 4 used by GoToRuins, and
            // 1.7 s covers the one-second delay before the stand shows.
            Player.position = ruins.position + new Vector3(0, 0, -2);
            Commands.Run("wait 1.7");
            return ruins.Find("RuinsStand").Find("RuinsLockpick");
        }

        static void WalkWest(float seconds)
        {
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait " + seconds);
            Commands.Run("release StickMove");
        }

        [Fact]
        public void WalkingOntoTheShoreShowsItsNameNotAgainWithinAMinute()
        {
            NewGameWithControls();
            // A two-second walk west from the start reaches the shore's zone.
            WalkWest(2);
            Assert.Contains("TextTerritory \"Берег озера\"", Commands.Run("show"));

            // Out and back in once the banner has gone.
            Commands.Run("wait 3.5");
            // (132, 0, 132) is the start and (123, 0, 132) is on the shore; leaving and coming
            // back within the minute shows no banner.
            Player.position = new Vector3(132, 0, 132);
            Commands.Run("wait 0.1");
            Player.position = new Vector3(123, 0, 132);
            Commands.Run("wait 0.1");
            Assert.DoesNotContain("TerritoryBanner", Commands.Run("show"));

            // A minute after the first time it shows again.
            Player.position = new Vector3(132, 0, 132);
            // Adding the 2 s walk, 3.5, 0.1, 0.1, this 56.5 and the 0.1 below gives 62.3 s since
            // the start, so more than a minute has passed since the first banner.
            Commands.Run("wait 56.5");
            Player.position = new Vector3(123, 0, 132);
            Commands.Run("wait 0.1");
            Assert.Contains("TextTerritory \"Берег озера\"", Commands.Run("show"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheBannerHidesAfterItsTimer()
        {
            NewGameWithControls();
            Player.position = new Vector3(123, 0, 132);
            // The banner is still there at 2.9 s and gone by 3.1 s, so it lasts about three
            // seconds.
            Commands.Run("wait 2.9");
            Assert.Contains("TerritoryBanner", Commands.Run("show"));
            Commands.Run("wait 0.2");
            Assert.DoesNotContain("TerritoryBanner", Commands.Run("show"));
        }

        [Fact]
        public void WalkingIntoTheSpeechZoneMakesThePlayerSayItsLine()
        {
            NewGameWithControls();
            // A short walk west is enough to enter the speech zone.
            WalkWest(0.6f);
            Assert.Contains("SpeechText \"" + ShoreLine + "\"", Commands.Run("show SpeechBubble"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheSpeechBubbleFacesTheCameraInItsSizeAndHidesAfterThreeSeconds()
        {
            NewGameWithControls();
            Player.position = new Vector3(128, 0, 132);
            Commands.Run("wait 0.1");
            Text text = Find<Text>("SpeechText");
            Assert.Equal(ShoreLine, text.text);
            // 44 characters or more.
            Assert.Equal(20, text.fontSize);
            // The bubble is turned to within half a degree of the camera's rotation, so it faces
            // the camera.
            Assert.True(Quaternion.Angle(Find<Transform>("SpeechBubble").rotation, Manager.playerCamera.transform.rotation) < 0.5f);
            // The cloud is still there at 2.8 s and gone by 3.0 s.
            Commands.Run("wait 2.8");
            Assert.Contains("SpeechCloud", Commands.Run("show SpeechBubble"));
            Commands.Run("wait 0.2");
            Assert.DoesNotContain("SpeechCloud", Commands.Run("show SpeechBubble"));
        }

        [Fact]
        public void TheRuinsWallsRiseOneByOneAndGoAtOnceOnTheirOwnFloor()
        {
            Transform ruins = GoToRuins();
            GameObject[] walls = { ruins.Find("RuinsWall1").gameObject, ruins.Find("RuinsWall2").gameObject, ruins.Find("RuinsWall3").gameObject };
            // Steps one frame at a time, at most 50, until the first wall shows; after that each
            // single frame raises the next wall.
            for (int frame = 0; frame < 50 && !walls[0].activeSelf; frame++)
            {
                EngineHost.Step();
            }
            Assert.True(walls[0].activeSelf);
            Assert.False(walls[1].activeSelf);
            EngineHost.Step();
            Assert.True(walls[1].activeSelf);
            Assert.False(walls[2].activeSelf);
            EngineHost.Step();
            Assert.True(walls[2].activeSelf);
            // The floor takes one of two materials.
            Assert.Contains(ruins.Find("RuinsFloor").GetComponent<Renderer>().sharedMaterial.name, new[] { "ruins_floor_moss", "ruins_floor_stone" });

            // Parked when the player is back at the start.
            Player.position = new Vector3(132, 0, 132);
            // 0.6 s back at the start is enough for all three walls to be hidden together.
            Commands.Run("wait 0.6");
            Assert.DoesNotContain(walls, w => w.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SteppingIntoTheRuinsShowsTheStandASecondLater()
        {
            Transform ruins = GoToRuins();
            // The wait lets the ruins show before the player walks north into them; the stand then
            // stays hidden for about a second.
            Commands.Run("wait 0.6");
            Commands.Run("stick StickMove 0 1");
            Commands.Run("wait 0.4");
            Commands.Run("release StickMove");
            GameObject stand = ruins.Find("RuinsStand").gameObject;
            Assert.False(stand.activeSelf);
            Commands.Run("wait 1");
            Assert.True(stand.activeSelf);
            Assert.Contains("RuinsLockpick", Commands.Run("near 4"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheLockpickGlowsWhileThePlayerIsNear()
        {
            Transform relic = StandShown();
            CItemGlowNearPlayer glow = relic.GetComponent<CItemGlowNearPlayer>();
            Material material = relic.GetComponent<CPickableItem>().graphicObject.GetComponent<Renderer>().material;
            Assert.Equal(glow.nearPlayerXRayColor, material.GetColor("_XRayColor"));
            Player.position = relic.position + new Vector3(0, -1, -6);
            Commands.Run("wait 2");
            // 6 units south and 1 down is out of range, and within 2 s the colour goes back to
            // awayFromPlayerXRayColor.
            Assert.Equal(glow.awayFromPlayerXRayColor, material.GetColor("_XRayColor"));
        }

        [Fact]
        public void PickingTheLockpickShowsAFloatingTextForItsClip()
        {
            StandShown();
            Commands.Run("tap ButtonPick");
            // The text is still there at 0.9 s and gone by 1.1 s.
            Commands.Run("wait 0.9");
            Assert.Contains("FloatingText(Clone) \"+ 1 Отмычка\"", Commands.Run("show CanvasPlayer"));
            Commands.Run("wait 0.2");
            Assert.DoesNotContain("FloatingText", Commands.Run("show CanvasPlayer"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ATakenLockpickStaysTakenWhenTheRuinsShowAgain()
        {
            Transform relic = StandShown();
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.2");
            // Far enough away for the ruins to be put away, and back.
            Vector3 inside = Player.position;
            // 60 units south is far enough for the ruins to be put away; back inside, one second
            // lets them show again.
            Player.position = inside + new Vector3(0, 0, -60);
            Commands.Run("wait 1");
            Player.position = inside;
            Commands.Run("wait 1");
            CPickableItem pickable = relic.GetComponent<CPickableItem>();
            Assert.False(pickable.graphicObject.activeSelf);
            // The pickable has no item and its model stays hidden, so the taken lockpick does not
            // come back.
            Assert.Null(pickable.GetItem());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheWaterScrollsAndTheWaypointSignFacesTheCamera()
        {
            NewGame();
            Material water = GameObject.Find("Water").GetComponent<Renderer>().material;
            Vector2 offset = water.GetTextureOffset("_MainTex");
            Commands.Run("wait 1");
            // The main texture's x offset grows by 0.05 in one second, checked to three decimals.
            Assert.Equal(0.05f, water.GetTextureOffset("_MainTex").x - offset.x, 3);

            Transform sign = GameObject.Find("WaypointSign").transform;
            // A dot product over 0.9999 means the sign's forward points at the camera within about
            // 0.8 degrees.
            Assert.True(Vector3.Dot(sign.forward, (Manager.playerCamera.transform.position - sign.position).normalized) > 0.9999f);
        }

        [Fact]
        public void TheFrameTimeAndTheVersionShow()
        {
            NewGame();
            Commands.Run("wait 2");
            string hud = Commands.Run("show");
            // 50 frames a second.
            Assert.Contains("OnGUI \"20.0 ms (50 fps)\"", hud);
            // The version text is "v." followed by Application.version.
            Assert.Contains("TextVersion \"v." + Application.version + "\"", hud);
        }
    }
}
