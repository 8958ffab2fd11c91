/*
 * Drives a new game through text commands to check touch movement and what the player can reach:
 * the move stick's axis, speed and on-screen size, the speed button's cycle, the following camera
 * and its raised view in the ruins, the pick button and world taps on a bush and its apples, the
 * inventory's lock on movement, and a pickup's showcase motion. Each test starts its own game,
 * acts through Commands.Run and the scene objects, then reads back positions, shown UI text and
 * component fields. All tests but the stick-size one end by asserting that the engine logged no
 * errors. The helpers place a prefab relative to the player, hold the stick for a time and return
 * the straight-line distance covered, and read a backpack slot.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    public class MovingTests : GameSceneTest
    {
        // A prefab's clone beside the player (dx, dz from it).
        static GameObject PlaceBeside(string prefab, float dx, float dz)
        {
            // The offset is from the player's position at the time of the call, with no height
            // change and no rotation, so a clone placed after the player moves lands beside the
            // player's new spot.
            return Object.Instantiate(Prefabs.Get(prefab), Player.position + new Vector3(dx, 0, dz), Quaternion.identity);
        }

        // Holds the move stick pushed by x, y for the given seconds: the distance walked.
        static float Walk(string x, string y, float seconds)
        {
            // The start is read before the push so the result covers the whole hold; being a plain
            // distance it loses direction, so tests that care about direction read Player.position
            // themselves.
            Vector3 from = Player.position;
            Commands.Run("stick StickMove " + x + " " + y);
            // The invariant culture keeps a dot as the decimal mark, so 0.5 goes into the command
            // as "0.5" and never as "0,5" under a comma-decimal locale.
            Commands.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Commands.Run("release StickMove");
            // At the walk speed of 4 a half-second hold gives about 4 * 0.52 = 2.08, the press
            // frame included; it is exactly 0 while movement is locked.
            return Vector3.Distance(from, Player.position);
        }

        static BIItem BackpackSlot(int slot)
        {
            // Indexes the content list directly, so the slot must exist; slot 0 holds the apple
            // stack in a new game.
            return Manager.playerInventory.inventoryBackpack.Content[slot];
        }

        [Fact]
        public void TheMoveStickWalksAtFullSpeedWhereItIsPushedAndStopsOnRelease()
        {
            NewGameWithControls();
            Vector3 start = Player.position;

            // Half a push west: the base and knob show at the touch, and the walk is at full speed (4).
            Commands.Run("stick StickMove -0.5 0");
            Assert.Contains("StickMoveKnob", Commands.Run("show StickMove"));
            // The raw axis carries the half push as given, yet the walk below still covers 4 units
            // a second, so the speed does not scale with how far the stick is pushed.
            Assert.Equal(-0.5f, CrossPlatformInputManager.GetAxisRaw("Horizontal"), 0.01f);
            Commands.Run("wait 1");
            Commands.Run("release StickMove");
            Assert.DoesNotContain("StickMoveKnob", Commands.Run("show StickMove"));
            Assert.Equal(0f, CrossPlatformInputManager.GetAxisRaw("Horizontal"));
            // One frame with the press, then a second.
            Assert.Equal(start.x - 4 * 1.02f, Player.position.x, 0.05f);
            Assert.Equal(start.z, Player.position.z, 0.001f);

            Vector3 stopped = Player.position;
            Commands.Run("wait 0.5");
            // Exact equality: any drift or slowing-down left after the release would fail here.
            Assert.Equal(stopped, Player.position);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheMoveSticksBaseIsItsSetSizeOnTheScreen()
        {
            NewGameWithControls();
            // The stick is pushed first because its base only shows at the touch.
            Commands.Run("stick StickMove -0.5 0");
            IOStick stick = Find<IOStick>("StickMove");
            // Its screen pixels at the screen's dots per inch: 35 mm.
            float pixels = stick.stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stick.stickBaseTransform.lossyScale.x;
            // Pixels over dpi give inches and times 25.4 give millimetres; for example, at 160 dpi
            // a 35 mm base needs about 220 pixels.
            Assert.Equal(stick.stickBaseRealSize, pixels / Screen.dpi * 25.4f, 0.01f);
        }

        [Fact]
        public void TheSpeedButtonCyclesRunCrouchAndWalk()
        {
            NewGameWithControls();
            // A new game starts on walk, so three taps go run, crouch and back to walk.
            Assert.Contains("ButtonWalk sprite=button_walk", Commands.Run("show ButtonWalk"));

            Commands.Run("tap ButtonWalk");
            Assert.Contains("sprite=button_run", Commands.Run("show ButtonWalk"));
            // Run is twice the walk speed: 8 * 0.52 = 4.16 units for a half-second hold plus the
            // press frame.
            Assert.Equal(8 * 0.52f, Walk("-1", "0", 0.5f), 0.05f);

            Commands.Run("tap ButtonWalk");
            Assert.Contains("sprite=button_crouch", Commands.Run("show ButtonWalk"));
            // Crouch is half the walk speed: 2 * 0.52 = 1.04 units.
            Assert.Equal(2 * 0.52f, Walk("-1", "0", 0.5f), 0.05f);

            Commands.Run("tap ButtonWalk");
            Assert.Contains("sprite=button_walk", Commands.Run("show ButtonWalk"));
            // This walk goes east, back toward where the two westward ones ended; only the
            // distance is checked.
            Assert.Equal(4 * 0.52f, Walk("1", "0", 0.5f), 0.05f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheCameraFollowsThePlayer()
        {
            NewGameWithControls();
            CameraSmoothFollow follow = Manager.smoothCamera;
            Walk("-1", "0", 1);

            // Still on its way a moment later, then over the player at its normal shift.
            Vector3 behind = Camera.main.transform.position;
            // Right after a one-second walk west the camera is still over a unit east of the
            // player, so it eases toward its target and does not jump there.
            Assert.True(behind.x > Player.position.x + 1);
            Commands.Run("wait 3");
            Vector3 camera = Camera.main.transform.position;
            Assert.Equal(Player.position.x + follow.shiftNormal.x, camera.x, 0.2f);
            Assert.Equal(Player.position.y + follow.shiftNormal.y, camera.y, 0.2f);
            Assert.Equal(Player.position.z + follow.shiftNormal.z, camera.z, 0.2f);
            // The near command prints the camera's position in Vector3's own text form, so a
            // string built from the same value must match.
            Assert.Contains("camera at " + camera, Commands.Run("near 1"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheCameraRisesInsideTheRuinsAndComesBackOnLeaving()
        {
            NewGameWithControls();
            CameraSmoothFollow follow = Manager.smoothCamera;
            // Takes whichever ruins clone the scene listing yields first; any ruins will do for
            // this check.
            Transform ruins = EngineHost.SceneObjects().First(g => g.name == "Ruins(Clone)").transform;

            // In the middle of the ruins once the world has shown them.
            Player.position = ruins.position;
            Commands.Run("wait 3");
            // Inside the ruins isHigh is set, and the camera height follows shiftHigh within half
            // a unit.
            Assert.True(follow.isHigh);
            Assert.Equal(Player.position.y + follow.shiftHigh.y, Camera.main.transform.position.y, 0.5f);

            // Three cells south of the ruins' centre counts as outside; the offset is in
            // GameScene.CellSize, so it follows the grid size.
            Player.position = ruins.position + new Vector3(0, 0, -3 * GameScene.CellSize);
            Commands.Run("wait 3");
            Assert.False(follow.isHigh);
            Assert.Equal(Player.position.y + follow.shiftNormal.y, Camera.main.transform.position.y, 0.5f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ThePickButtonUsesABushInReachThenCollectsItsApples()
        {
            NewGameWithControls();
            // Away from the sign by the start, with nothing else in reach.
            Player.position += new Vector3(0, 0, -6);
            Commands.Run("wait 1");
            Assert.DoesNotContain("ButtonPick", Commands.Run("show PlayerControls"));
            GameObject bush = PlaceBeside("Bush", -2, 0.5f);
            // The short wait lets the controls notice the new bush before ButtonPick is looked
            // for.
            Commands.Run("wait 0.4");
            Assert.Contains("ButtonPick", Commands.Run("show PlayerControls"));

            // No item in reach: the nearest clickable, the bush, gives its two apples.
            Commands.Run("tap ButtonPick");
            // Health 0 means the bush has been used up; it drops its apples as two Apple clones.
            Assert.Equal(0f, bush.GetComponent<CGatherableObjectSimple>().parameters.health);
            Assert.Equal(2, EngineHost.SceneObjects().Count(g => g.name == "Apple(Clone)"));

            // The apples lie in reach: they fly to the player and go into the backpack.
            Commands.Run("tap ButtonPick");
            // One tap gathers both apples, and a single floating text gives their count.
            Assert.Contains("FloatingText(Clone) \"+ 2 Яблоко\"", Commands.Run("show"));
            Commands.Run("wait 1.1");
            Assert.DoesNotContain("Apple(Clone)", Commands.Run("near 5"));
            Assert.Equal(Catalogue.Apple, BackpackSlot(0).id);
            // 4 is the 2 apples a new game already has in slot 0 plus the 2 picked here; compare
            // the 3 after a single apple in the next test.
            Assert.Equal(4, BackpackSlot(0).count);

            // Nothing usable is left in reach.
            Commands.Run("wait 0.4");
            Assert.DoesNotContain("ButtonPick", Commands.Run("show PlayerControls"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TappingAWorldObjectInReachMakesItReactAndOneOutOfReachDoesNot()
        {
            NewGameWithControls();
            GameObject far = PlaceBeside("Bush", -7, 0.5f);
            Commands.Run("tap " + far.name);
            // At 7 units the bush is out of reach, so the tap leaves its health at 1.
            Assert.Equal(1f, far.GetComponent<CGatherableObjectSimple>().parameters.health);

            GameObject bush = PlaceBeside("Bush", -3, 0.5f);
            // Both clones come out with the same name, so this one is renamed for the tap command
            // to find it and not the far bush.
            bush.name = "BushInReach";
            Commands.Run("tap BushInReach");
            Assert.Equal(0f, bush.GetComponent<CGatherableObjectSimple>().parameters.health);

            // A tapped apple flies in without a floating text.
            Commands.Run("wait 1");
            // Tapping by name collects one of the two apples: 1 is left in the scene and slot 0
            // goes from 2 to 3.
            Commands.Run("tap Apple(Clone)");
            Assert.DoesNotContain("FloatingText", Commands.Run("show"));
            Commands.Run("wait 1.1");
            Assert.Equal(1, EngineHost.SceneObjects().Count(g => g.name == "Apple(Clone)"));
            Assert.Equal(3, BackpackSlot(0).count);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AWorldTapWhileTheStickIsHeldDoesNothing()
        {
            NewGameWithControls();
            GameObject bush = PlaceBeside("Bush", -3, 0.5f);
            // While the attack stick is held, a tap on the world is ignored, so the bush keeps a
            // health of 1.
            Commands.Run("stick StickAttack 0 1");
            Commands.Run("tap " + bush.name);
            Commands.Run("release StickAttack");
            Assert.Equal(1f, bush.GetComponent<CGatherableObjectSimple>().parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void WhileTheInventoryLocksActionsTheStickDoesNotMoveThePlayer()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonInventory");
            // With the inventory open, actions are locked and a half-second push moves the player
            // exactly 0.
            Assert.Equal(0f, Walk("-1", "0", 0.5f));

            Commands.Run("tap ButtonCloseInventory");
            // Once the inventory is closed, the same push covers the usual 4 * 0.52.
            Assert.Equal(4 * 0.52f, Walk("-1", "0", 0.5f), 0.05f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void APickupSpinsAndBobsOnItsStandUntilPickedUp()
        {
            NewGameWithControls();
            GameObject wood = PlaceBeside("Wood", -2, 0.5f);
            Transform model = wood.transform.Find("WoodModel");
            Commands.Run("wait 0.5");
            // After half a second the model has turned 7.5 degrees, which is 15 degrees a second
            // if it starts at 0; it sits about 0.15 above its root and is scaled near 1.05.
            Assert.Equal(7.5f, model.eulerAngles.y, 0.01f);
            Assert.Equal(0.15f, model.position.y - wood.transform.position.y, 0.05f);
            Assert.Equal(1.05f, model.localScale.x, 0.05f);

            Commands.Run("tap Wood(Clone)");
            // Picking the wood up turns its showcase rotation off.
            Assert.False(wood.GetComponent<ItemShowcaseRotation>().enabled);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
