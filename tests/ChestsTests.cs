/*
 * Checks chests in the game scene: the open or pick-lock button that appears near each chest,
 * moving items between the chest grid, backpack and quickbar, and the lock-picking game. Tests
 * steer the player with the move stick or set its position directly, and read results from
 * listings of the screen and of nearby objects, from container contents and from the lock's pin
 * state. The pin helpers work the pick one pin at a time: stick up raises the pin under it, stick
 * right moves it to the next pin, and the attack tap tries the pin.
 */
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ChestsTests : GameSceneTest
    {
        static CPlayerInventory Inventory
        {
            get { return Manager.playerInventory; }
        }

        static BITemContainer Backpack
        {
            get { return Inventory.inventoryBackpack; }
        }

        /// <summary>
        /// Takes the store as a parameter so the same helper can fill the backpack or another
        /// container.
        /// </summary>
        static void Put(BITemContainer store, int id, int count = 1)
        {
            store.PutItem(new BIItem(Manager.objectsCollection.GetItemById(id)) { count = count });
        }

        // Walks with the move stick, then stands still so world taps count.
        static void Walk(string x, string y, float seconds)
        {
            Commands.Run("stick StickMove " + x + " " + y);
            Commands.Run("wait " + seconds);
            Commands.Run("release StickMove");
            Commands.Run("wait 0.5");
        }

        // Beside the locked chest (once the camera has followed), its pick-lock open and its input
        // lock over.
        static void PickLockedChest()
        {
            Player.position = SceneChests.LockedChest + new Vector3(-1.5f, 0, 0);
            Commands.Run("wait 1");
            Commands.Run("tap picklockChest");
            Commands.Run("wait 1.1");
        }

        static CLockerSlider Pin(int index)
        {
            // The lock's pins by index; the tests use four, 0 to 3, with the pick starting under
            // pin 0.
            return Inventory.locker.sliders[index];
        }

        static string Counter
        {
            get { return Commands.Run("show TextLockpicks"); }
        }

        // Raises the pin under the pick and tries it as it falls through its sweet spot.
        static void SetPin(int index)
        {
            Commands.Run("stick StickMove 0 1");
            Commands.Run("release StickMove");
            // Polls in 0.02-second steps until the pin is sliding down and its local height is
            // 0.65 or below, then taps attack at that moment.
            while (!Pin(index).slideDown || Pin(index).sliderObject.transform.localPosition.y > 0.65f)
            {
                Commands.Run("wait 0.02");
            }
            Commands.Run("tap StickAttack");
        }

        static void PickRight()
        {
            // Moves the pick one pin to the right and gives it 0.2 seconds to get there.
            Commands.Run("stick StickMove 1 0");
            Commands.Run("release StickMove");
            Commands.Run("wait 0.2");
        }

        [Fact]
        public void WalkingUpToAChestShowsItsButtonAndWalkingAwayHidesIt()
        {
            WalkToShoreChest();
            // Once the walk ends, the shore chest's open button is within 4 units.
            Assert.Contains("openChest (125.00, 2.00, 127.00)", Commands.Run("near 4"));

            // On to the locked chest: its pick-lock button instead.
            Walk("-0.9", "-0.43", 3.15f);
            string near = Commands.Run("near 4");
            Assert.Contains("picklockChest (113.00, 2.00, 122.00)", near);
            Assert.DoesNotContain("openChest", near);

            // Walking with the stick up for 1.5 seconds puts both buttons outside a 10-unit
            // listing.
            Walk("0", "1", 1.5f);
            near = Commands.Run("near 10");
            Assert.DoesNotContain("picklockChest", near);
            Assert.DoesNotContain("openChest", near);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void OpeningTheChestShowsItsContentsBesideTheBackpackAndWhatIsLeftStaysInIt()
        {
            WalkToShoreChest();
            Commands.Run("tap openChest");
            Assert.Contains("GridBackpack", Commands.Run("show PanelInventoryCraft"));
            // The chest's first cell holds 5 wood.
            Assert.Contains("CellContents sprite=item_wood\n  CellCounter \"5\"", Commands.Run("show GridContainer/0"));

            // Wood out, apples in.
            Commands.Run("drag GridContainer/0 GridBackpack/4");
            Commands.Run("drag GridBackpack/0 GridContainer/7");
            Assert.Contains("CellContents sprite=item_wood\n  CellCounter \"5\"", Commands.Run("show GridBackpack/4"));
            Commands.Run("tap ButtonCloseContainer");

            // Away and back, the chest holds what was left.
            Walk("1", "0", 1);
            Walk("-1", "0", 1);
            Commands.Run("tap openChest");
            Assert.Contains("CellContents sprite=cell_empty", Commands.Run("show GridContainer/0"));
            Assert.Contains("CellContents sprite=item_lockpick\n  CellCounter \"3\"", Commands.Run("show GridContainer/2"));
            Assert.Contains("CellContents sprite=item_apple\n  CellCounter \"2\"", Commands.Run("show GridContainer/7"));
            // Backpack slot 0 held the 2 apples now in chest cell 7, so its count is 0.
            Assert.Equal(0, Backpack.Content[0].count);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TakeAllFillsTheBackpackThenTheQuickbar()
        {
            WalkToShoreChest();
            // One backpack slot left free.
            for (int i = 0; i < PlayerBuilder.BackpackSlots - 3; i++)
            {
                // Each axe goes in on its own with a count of 1.
                Put(Backpack, Catalogue.Axe);
            }
            Commands.Run("tap openChest");
            Commands.Run("tap ButtonTakeAll");

            // The wood fits; from the stone on, all goes to the quickbar; the window closes.
            Assert.Equal(Catalogue.Wood, Backpack.Content[PlayerBuilder.BackpackSlots - 1].id);
            string quickbar = Commands.Run("show Quickbar");
            Assert.Contains("item_stone\n    CellCounter \"3\"", quickbar);
            Assert.Contains("item_lockpick\n    CellCounter \"3\"", quickbar);
            Assert.Contains("item_apple\n    CellCounter \"2\"", quickbar);
            Assert.DoesNotContain("PanelInventoryCraft", Commands.Run("show"));
            // A short wait comes before the chest is opened again, and its grid now lists no
            // items.
            Commands.Run("wait 0.3");
            Commands.Run("tap openChest");
            Assert.DoesNotContain("item_", Commands.Run("show GridContainer"));
            // The full backpack logs its refusal of the stone.
            Assert.All(EngineHost.Errors, error => Assert.StartsWith("Container has no space", error));
        }

        [Fact]
        public void SettingEveryPinAtItsSweetSpotUnlocksTheChestForGood()
        {
            NewGameWithControls();
            Put(Backpack, Catalogue.Lockpick, 3);
            PickLockedChest();
            Assert.Contains("\"Отмычки: 3\"", Counter);
            // While the lock is open, the walk button is hidden from the player controls.
            Assert.DoesNotContain("ButtonWalk", Commands.Run("show PlayerControls"));

            // The pick starts under pin 0, so it moves right only before pins 1 to 3; each pin
            // must read locked as soon as it is set.
            for (int i = 0; i < 4; i++)
            {
                if (i > 0)
                {
                    PickRight();
                }
                SetPin(i);
                Assert.True(Pin(i).locked);
            }
            // 1.1 seconds after the last pin, the lock closes its panel, gives back the controls
            // and turns the chest's pick-lock button into an open button at the same place.
            Commands.Run("wait 1.1");
            Assert.DoesNotContain("PanelLockPick", Commands.Run("show"));
            Assert.Contains("ButtonWalk", Commands.Run("show PlayerControls"));
            string near = Commands.Run("near 4");
            Assert.Contains("openChest (113.00, 2.00, 122.00)", near);
            Assert.DoesNotContain("picklockChest", near);

            Commands.Run("tap openChest");
            Assert.Contains("CellContents sprite=item_knife", Commands.Run("show GridContainer/0"));
            // A solved lock spends no lockpick: all 3 are still in the backpack.
            Assert.Equal(3, Backpack.CountItems(new BIItem { id = Catalogue.Lockpick }));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ASolvedLockOpensWithoutAnOpenSound()
        {
            NewGameWithControls();
            Put(Backpack, Catalogue.Lockpick, 1);
            // The lock wakes with the pick, here with no open sound set.
            Inventory.locker.FMODEvent_sound_open = "";
            PickLockedChest();
            foreach (CLockerSlider pin in Inventory.locker.sliders)
            {
                // Every pin is marked locked by hand, so the next attack tap finds all pins set.
                pin.locked = true;
            }
            Commands.Run("tap StickAttack");
            Commands.Run("wait 1.1");
            Assert.DoesNotContain("PanelLockPick", Commands.Run("show"));
            Assert.Contains("openChest (113.00, 2.00, 122.00)", Commands.Run("near 4"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AMissResetsThePinsAndCostsALockpickAndWithNoneThePickIsGone()
        {
            NewGameWithControls();
            PickLockedChest();
            // With no lockpick in the backpack the counter reads 0, no pick object exists, and
            // stick up raises no pin.
            Assert.Contains("\"Отмычки: 0\"", Counter);
            Assert.False(GameObject.Find("LockerPick"));
            Commands.Run("stick StickMove 0 1");
            Commands.Run("release StickMove");
            Assert.False(Pin(0).slideUP);
            Commands.Run("tap ButtonCloseLockPick");

            // With 3 lockpicks the lock opens again; pin 0 is set and the pick is moved to pin 1.
            Put(Backpack, Catalogue.Lockpick, 3);
            Commands.Run("tap picklockChest");
            Commands.Run("wait 1.1");
            SetPin(0);
            PickRight();
            // Tried at rest: a miss.
            Commands.Run("tap StickAttack");
            // The miss drops pin 0 again, sends the pick back to the first pin and spends one
            // lockpick, 3 to 2.
            Assert.False(Pin(0).locked);
            Assert.Equal(0, Inventory.locker.lockpickPosition);
            Assert.Contains("\"Отмычки: 2\"", Counter);

            // The next miss leaves one to try with; the miss after uses it up and the pick closes a
            // second later.
            Commands.Run("tap StickAttack");
            Assert.Contains("\"Отмычки: 1\"", Counter);
            Commands.Run("wait 1.1");
            // With one lockpick left, the panel stays open after the input lock.
            Assert.Contains("PanelLockPick", Commands.Run("show"));
            Commands.Run("tap StickAttack");
            Assert.Contains("\"Отмычки: 0\"", Counter);
            Commands.Run("wait 1.1");
            Assert.DoesNotContain("PanelLockPick", Commands.Run("show"));
            // All lockpicks are spent, and the chest the lock belongs to is still locked.
            Assert.Equal(0, Backpack.CountItems(new BIItem { id = Catalogue.Lockpick }));
            Assert.True(Inventory.chestToOpenWithLocker.locked);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
