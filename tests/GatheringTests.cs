/*
 * Plays a new game through text commands: stick holds, taps and timed waits. It checks gathering
 * and production by reading the "near" listing, the quickbar and container contents and the HUD
 * text. Walk holds the move stick for a number of seconds and then releases it, so every position
 * these tests reach comes from timed walks that start at the spawn point. Open and TakeTheAxeTo
 * build on Walk to put the player beside a station or an object. Each test ends by asserting that
 * the engine logged no errors.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Gathering and producing on the shore by the start (132, 0, 132): the tree at (128, 0, 136), the rock at
    // (128, 0, 128), and SceneGathering's bush, axe, torch, campfire, pot, furnace and fish trap.
    public class GatheringTests : GameSceneTest
    {
        /// <summary>
        /// These are line prefixes from the "near" listing. Tests add the expected health digit
        /// after "health=".
        /// </summary>
        const string Tree = "Tree(Clone) (128.00, 0.00, 136.00) tag=Untagged health=";
        const string Rock = "Rock(Clone) (128.00, 0.00, 128.00) tag=Untagged health=";

        /// <summary>
        /// xy is the stick direction written as "x y". The distance covered depends on how long the
        /// stick is held.
        /// </summary>
        static void Walk(string xy, string seconds)
        {
            Commands.Run("stick StickMove " + xy);
            Commands.Run("wait " + seconds);
            Commands.Run("release StickMove");
        }

        static void Attack()
        {
            Commands.Run("tap StickAttack");
            // The wait lets the swing play out before the caller reads the results.
            Commands.Run("wait 0.6");
        }

        static int Count(string text, string what)
        {
            // Regex.Escape is needed because names such as "Wood(Clone)" contain regex
            // metacharacters. The result counts non-overlapping matches.
            return Regex.Matches(text, Regex.Escape(what)).Count;
        }

        static BIItem InHand
        {
            // Quickbar slot 0 is where the picked-up axe or torch lands in these tests.
            get { return Manager.playerInventory.inventoryQuickbar.Content[0]; }
        }

        // Picks up the axe from the start, then stands 2 units south of the tree or north of the rock, facing it.
        static void TakeTheAxeTo(string north)
        {
            NewGameWithControls();
            Commands.Run("tap ShoreAxe");
            Commands.Run("wait 1.2");
            Walk("-1 0", "1");
            Walk("0 " + north, "0.5");
        }

        // Walks west from the start, then on into a station's zone, and opens it.
        static string Open(string west, string xy, string seconds)
        {
            NewGameWithControls();
            Walk("-1 0", west);
            Walk(xy, seconds);
            Commands.Run("tap openChest");
            return Commands.Run("show GridContainer");
        }

        [Fact]
        public void TheAxeChopsTheTreeIntoWoodAndTheTreeRegrows()
        {
            TakeTheAxeTo("1");
            Assert.Equal(Catalogue.Axe, InHand.id);

            // The axe's 20 gathering damage breaks two chunks of 10, each dropping a piece of wood.
            Attack();
            string near = Commands.Run("near 4");
            // The regrown tree reads 3, so this first swing takes it from 3 to 1 and breaks two
            // chunks.
            Assert.Contains(Tree + "1", near);
            Assert.Equal(2, Count(near, "Wood(Clone)"));
            Assert.Equal(90, InHand.durabilityCurrent);

            // The last chunk: three pieces from three chunks, then the stump.
            Attack();
            near = Commands.Run("near 4");
            Assert.Contains(Tree + "0", near);
            Assert.Equal(3, Count(near, "Wood(Clone)"));
            Assert.True(GameObject.Find("TreeHarvested"));

            // Within 11 s of the stump appearing, the tree is back at 3 chunks and the stump
            // marker is gone.
            Commands.Run("wait 11");
            Assert.Contains(Tree + "3", Commands.Run("near 4"));
            Assert.False(GameObject.Find("TreeHarvested"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHitTreeShakesAndSettlesWhereItStood()
        {
            TakeTheAxeTo("1");
            // Single picks out this tree among all the tree clones, and it throws if there are
            // none or several.
            Transform shake = EngineHost.SceneObjects().Single(g => g.name == "Tree(Clone)" && g.transform.position == new Vector3(128, 0, 136))
                .GetComponent<CGatherableObject>().objectForShake.transform;
            Vector3 rest = shake.position;
            Attack();
            // About 0.9 s after the swing began, the shaken object must be back at exactly its
            // stored position.
            Commands.Run("wait 0.3");
            Assert.Equal(rest, shake.position);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheAxeDoesATenthOnARock()
        {
            TakeTheAxeTo("-1");
            for (int hit = 0; hit < 4; hit++)
            {
                Attack();
            }
            // Four swings leave the rock at 4. The fifth takes it to 3 and drops a stone.
            Assert.Contains(Rock + "4", Commands.Run("near 3"));

            Attack();
            string near = Commands.Run("near 3");
            Assert.Contains(Rock + "3", near);
            Assert.Contains("Stone(Clone)", near);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AWornOutAxeBreaksAndLeavesTheQuickbar()
        {
            TakeTheAxeTo("1");
            // 10 is the durability one swing took in the chopping test (the next test shows 90
            // after a swing), so this swing wears the axe out.
            InHand.durabilityCurrent = 10;
            // The shore's speech zone on the way has had its say.
            Commands.Run("wait 3");
            Attack();
            // The expected text includes the leading and trailing spaces exactly.
            Assert.Equal(" ЧТО ТО СЛОМАЛОСЬ ", Find<Text>("SpeechText").text);
            Assert.Equal(0, InHand.id);
            // The hand model is removed along with the quickbar entry.
            Assert.Equal(0, Manager.playerInventory.RHand.transform.childCount);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheBushGivesItsApplesOnce()
        {
            NewGameWithControls();
            Walk("-1 0", "1");
            Walk("0 -1", "0.5");
            Commands.Run("tap ShoreBush");
            Commands.Run("wait 0.5");
            // Tapping the bush drops its apples and sets its health to 0.
            Assert.Contains("ShoreBush (126.00, 0.00, 128.00) tag=Untagged health=0", Commands.Run("near 3"));
            Assert.True(GameObject.Find("BushPicked"));
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.2");
            // A second tap on the picked bush drops nothing more.
            Commands.Run("tap ShoreBush");
            Commands.Run("wait 0.5");
            Assert.DoesNotContain("Apple(Clone)", Commands.Run("near 5"));

            Commands.Run("tap ButtonInventory");
            string backpack = Commands.Run("show GridBackpack");
            // The start gives 2 apples and the bush gives 2, so the cell reads 4.
            Assert.Contains("CellContents sprite=item_apple\n    CellCounter \"4\"", backpack);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheFishTrapCatchesFishLessAndLessOften()
        {
            // A fish 5 s after the world starts, the next 10 s later.
            NewGameWithControls();
            Walk("-1 0", "2.5");
            Commands.Run("wait 1.5");
            Commands.Run("tap openChest");
            Assert.Contains("item_fish", Commands.Run("show GridContainer"));
            Commands.Run("tap ButtonTakeAll");
            // Only the id is set here, so the count is made by matching on id.
            Assert.Equal(1, Manager.playerInventory.inventoryBackpack.CountItems(new BIItem { id = Catalogue.Fish }));

            // After 9 s there is no fish yet. Two seconds more passes the 10 s gap and the next
            // catch appears.
            Commands.Run("wait 9");
            Commands.Run("tap openChest");
            Assert.DoesNotContain("item_fish", Commands.Run("show GridContainer"));
            Commands.Run("wait 2");
            Assert.Contains("item_fish", Commands.Run("show GridContainer"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheCampfireBurnsAPieceOfWoodATickWhileItLasts()
        {
            string fire = Open("2", "0 1", "0.5");
            GameObject flames = GameObject.Find("ShoreCampfire").GetComponent<CCampFire>().particlesFire;
            Assert.True(flames.activeSelf);
            // One piece of wood remains when the fire is first opened.
            Assert.Contains("item_wood\n    CellCounter \"1\"", fire);

            // The last piece is gone within 10 s but the flames stay lit. Another 10 s puts them
            // out.
            Commands.Run("wait 10");
            Assert.DoesNotContain("item_wood", Commands.Run("show GridContainer"));
            Assert.True(flames.activeSelf);
            Commands.Run("wait 10");
            Assert.False(flames.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AWaitInTheMenuBurnsNothingBeforeTheGameAndKeepsTheIsland()
        {
            // A minute spent in the menu before starting.
            Commands.Run("wait 60");
            NewGameWithControls();
            Assert.Equal(new Vector3(132, 0, 132), Player.position);
            Assert.Contains(Tree, Commands.Run("near 6"));
            // One piece of wood burnt a second after the fire came into the world, one left.
            BITemContainer fire = Find<BITemContainer>("ShoreCampfire");
            // This is the same single piece seen right after a new game in the previous test, so
            // time in the menu does not burn wood.
            Assert.Equal(1, fire.CountItems(new BIItem { id = Catalogue.Wood }));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ABuiltCampfireKeepsItsWoodThroughTheQuickSave()
        {
            NewGameWithControls();
            BITemContainer fire = BuildBesidePlayer("Campfire");
            fire.PutItem(new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Wood)) { count = 3 });
            World.QuickSave();

            // Rebooting without Dispose keeps the same data folder, so the quick save is still
            // there to load.
            Boot();
            Commands.Run("tap ButtonLoad");
            Commands.Run("wait 1.6");
            // Single also checks that loading made exactly one built campfire.
            BITemContainer loaded = EngineHost.SceneObjects().Single(g => g.name == "Campfire(Clone)").GetComponent<BITemContainer>();
            Assert.Equal(3, loaded.CountItems(new BIItem { id = Catalogue.Wood }));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ThePotCooksFishAndWaterIntoSoup()
        {
            Open("2", "0 -1", "0.5");
            Commands.Run("wait 9");
            string pot = Commands.Run("show GridContainer");
            Assert.Contains("item_fish_soup", pot);
            // The trailing newline keeps "item_fish_soup" from matching plain fish.
            Assert.DoesNotContain("item_fish\n", pot);
            Assert.DoesNotContain("item_flask", pot);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheFurnaceSmeltsStoneIntoIronOnEveryBurn()
        {
            string furnace = Open("2", "-1 -1", "2.1");
            // One iron is already in the furnace when it is opened. Five seconds later there are
            // two, and no stone is left.
            Assert.Contains("item_iron\n    CellCounter \"1\"", furnace);
            Commands.Run("wait 5");
            furnace = Commands.Run("show GridContainer");
            Assert.Contains("item_iron\n    CellCounter \"2\"", furnace);
            Assert.DoesNotContain("item_stone", furnace);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AFurnaceWithoutFuelSmeltsNothingWhileAway()
        {
            NewGameWithControls();
            // Its two pieces of wood burn out in 12 s; then two more stones, and it is put away for a minute.
            Commands.Run("wait 12");
            CFurnace furnace = Find<CFurnace>("ShoreFurnace");
            furnace.itemContainer.PutItem(new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Stone)) { count = 2 });
            furnace.gameObject.SetActive(false);
            Commands.Run("wait 60");
            furnace.gameObject.SetActive(true);
            // Both stones are still there after the minute away, since there was no wood to burn
            // them.
            Assert.Equal(2, furnace.itemContainer.CountItems(new BIItem { id = Catalogue.Stone }));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHeldTorchBurnsDownAndIsUsedUp()
        {
            NewGameWithControls();
            Commands.Run("tap ShoreTorch");
            Commands.Run("wait 1.2");
            Assert.Equal(Catalogue.Torch, InHand.id);
            Assert.True(GameObject.Find("TorchHand(Clone)"));

            // One durability every 2 s.
            Commands.Run("wait 4");
            // Two ticks in the 4 s wait bring the torch to 58.
            Assert.Equal(58, InHand.durabilityCurrent);
            // At 1, the next 2 s tick uses the torch up.
            InHand.durabilityCurrent = 1;
            Commands.Run("wait 2");
            Assert.Equal(" ЧТО ТО СЛОМАЛОСЬ ", Find<Text>("SpeechText").text);
            Assert.Equal(0, InHand.id);
            Assert.False(GameObject.Find("TorchHand(Clone)"));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
