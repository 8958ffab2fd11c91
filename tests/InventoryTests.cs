/*
 * Tests the backpack, the quickbar, and the quest and recipe stores. It uses UI commands such as
 * tap, drag and set, plus direct container calls. Put builds an item from the catalogue and passes
 * it to PutItem, the same way a pickup would. Assertions read both the Content arrays and the text
 * tree printed by "show", where each cell's children are indented under it. Tests rely on a new
 * game's backpack holding 2 apples in slot 0 and a flask in slot 1, so the first free slot is 2.
 * Most tests end by asserting that no engine errors were logged.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class InventoryTests : GameSceneTest
    {
        static CPlayerInventory Inventory
        {
            get { return Manager.playerInventory; }
        }

        static BITemContainer Backpack
        {
            get { return Inventory.inventoryBackpack; }
        }

        // A catalogue item put into a store as a pickup, a chest or a craft would.
        static BIItem Put(BITemContainer store, int id, int count = 1, bool noMerge = false)
        {
            BIItem item = new BIItem(Manager.objectsCollection.GetItemById(id)) { count = count };
            store.PutItem(item, noMerge);
            return item;
        }

        /// <summary>
        /// Holds the stick east for 0.3 s and reports whether the position changed at all.
        /// </summary>
        static bool StickMovesThePlayer()
        {
            Vector3 at = Player.position;
            Commands.Run("stick StickMove 1 0");
            Commands.Run("wait 0.3");
            Commands.Run("release StickMove");
            return Player.position != at;
        }

        static string Info
        {
            get { return Find<Text>("InfoBackpackText").text; }
        }

        [Fact]
        public void TheBackpackButtonOpensTheCellsLocksThePlayerAndClosesAgain()
        {
            NewGameWithControls();
            // The axe lands in slot 2, the first free one, which the next line depends on.
            Put(Backpack, Catalogue.Axe);
            Backpack.Content[2].durabilityCurrent = 25;

            Commands.Run("tap ButtonInventory");
            string grid = Commands.Run("show GridBackpack");
            // The grid listing indents cells by two spaces. Counting those exact lines counts
            // every slot whether it is filled or empty.
            Assert.Equal(PlayerBuilder.BackpackSlots, grid.Split('\n').Count(line => line == "  Cell(Clone)"));
            Assert.Contains("CellContents sprite=item_apple\n    CellCounter \"2\"", grid);
            Assert.Contains("CellContents sprite=item_flask\n    CellCounter \"1\"", grid);
            // The axe's durability bar is a quarter long; weapons show no count.
            Assert.Contains("CellContents sprite=item_axe\n    CellCounter \"\"\n    CellDurability", grid);
            // Durability 25 gives a bar scaled to 0.25 on x.
            Assert.Equal(0.25f, Find<Image>("CellDurability").rectTransform.localScale.x);

            // The move stick does nothing while the backpack is open.
            Assert.False(StickMovesThePlayer());

            Commands.Run("tap ButtonCloseInventory");
            // Plain "show" lists the whole HUD, so the missing panel means the inventory is
            // closed.
            Assert.DoesNotContain("PanelInventoryCraft", Commands.Run("show"));
            Assert.True(StickMovesThePlayer());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheTabsSwitchBetweenTheBackpackAndTheQuestItems()
        {
            NewGameWithControls();
            // A quest item picked into the backpack goes to the quest store.
            Put(Backpack, Catalogue.Amulet);
            Commands.Run("tap ButtonInventory");

            Commands.Run("tap ButtonTabQuestItems");
            // With the quest tab open, the grid holds the amulet alone as cell 0.
            Assert.Equal("Cell(Clone)\n  CellSelection sprite=cell\n  CellContents sprite=item_amulet\n  CellCounter \"\"", Commands.Run("show GridBackpack/0"));
            Assert.Single(Find<Transform>("GridBackpack").Cast<Transform>());
            // The amulet selected, the item buttons leave the backpack's apples alone.
            Commands.Run("tap GridBackpack/0");
            foreach (string button in new[] { "ButtonUseItem", "ButtonDropItem", "ButtonDestroyItem" })
            {
                Commands.Run("tap " + button);
            }
            // The apples are untouched: still 2 in slot 0, and none dropped within one unit.
            Assert.Equal(2, Backpack.Content[0].count);
            Assert.DoesNotContain("Apple(Clone)", Commands.Run("near 1"));

            // Back on the backpack every slot shows again, empty ones too.
            Commands.Run("tap ButtonTabBackpack");
            string grid = Commands.Run("show GridBackpack");
            Assert.Equal(PlayerBuilder.BackpackSlots, grid.Split('\n').Count(line => line == "  Cell(Clone)"));
            Assert.Contains("item_apple", grid);
            Assert.DoesNotContain("item_amulet", grid);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void DraggingMovesMergesAndSwapsStacksInTheBackpackAndTheQuickbar()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonInventory");

            // Onto an empty cell: moved.
            Commands.Run("drag GridBackpack/0 GridBackpack/5");
            Assert.Equal(0, Backpack.Content[0].id);
            Assert.Equal(2, Backpack.Content[5].count);

            // Onto the same item while the stack fits: merged.
            Put(Backpack, Catalogue.Apple, 3, true);
            // With noMerge, the 3 apples fill the empty slot 0 instead of joining the 2 in slot 5.
            Assert.Equal(3, Backpack.Content[0].count);
            Commands.Run("drag GridBackpack/0 GridBackpack/5");
            Assert.Equal(0, Backpack.Content[0].id);
            // The merge trace: 2 + 3 = 5, all in slot 5.
            Assert.Equal(5, Backpack.Content[5].count);

            // Onto another item: swapped, the flask going back where there is room.
            Commands.Run("drag GridBackpack/5 GridBackpack/1");
            Assert.Equal(Catalogue.Apple, Backpack.Content[1].id);
            // The flask lands in slot 0 (empty), not slot 5.
            Assert.Equal(Catalogue.Flask, Backpack.Content[0].id);

            // To the quickbar and back.
            Commands.Run("drag GridBackpack/1 Quickbar/2");
            Assert.Equal(0, Backpack.Content[1].id);
            // A single cell's listing indents its children by two spaces, not four as inside a
            // grid.
            Assert.Contains("CellContents sprite=item_apple\n  CellCounter \"5\"", Commands.Run("show Quickbar/2"));
            Commands.Run("drag Quickbar/2 GridBackpack/7");
            Assert.Equal(0, Inventory.inventoryQuickbar.Content[2].id);
            Assert.Equal(5, Backpack.Content[7].count);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SelectingACellShowsItsInfoAndAQuickbarCellPutsItInHand()
        {
            NewGameWithControls();
            // The pistol takes slot 2, after the apples and the flask.
            Put(Backpack, Catalogue.Pistol);
            Commands.Run("tap ButtonInventory");

            Commands.Run("tap GridBackpack/0");
            Assert.Equal("Пища", Find<Text>("InfoBackpackType").text);
            // The info text keeps its rich-text size and colour tags. The stack limit of 10 here
            // matches the stacks test below.
            Assert.Contains(" Яблоко \n  <size=23><color=yellow>Сладкое яблоко. </color>\n  x<color=yellow>2</color> ( макс. 10)", Info);
            Assert.Contains("еда: <color=yellow>15</color> \nвода: <color=yellow>5</color>", Info);
            Commands.Run("tap GridBackpack/2");
            Assert.Equal("Оружие", Find<Text>("InfoBackpackType").text);
            Assert.Contains("боевой урон: <color=yellow>40", Info);

            // The pistol and the apples go to the quickbar; a tap on a cell takes it in hand.
            Commands.Run("drag GridBackpack/2 Quickbar/0");
            Commands.Run("drag GridBackpack/0 Quickbar/1");
            Commands.Run("tap ButtonCloseInventory");
            // Equipping the pistol puts its hand model under the right hand, switches the weapon
            // type, and shows no eat button.
            Commands.Run("tap Quickbar/0");
            Transform hand = Inventory.RHand.transform;
            Assert.Equal("PistolHand(Clone)", hand.GetChild(0).name);
            Assert.Equal(ZPlayerWeaponType.gunsimple, Manager.playerInteraction.currentWeaponType);
            Assert.DoesNotContain("ButtonEat", Commands.Run("show PanelQuickbar"));

            // Tapping the apple cell empties the hand, switches back to melee and shows the eat
            // button.
            Commands.Run("tap Quickbar/1");
            Assert.Equal(0, hand.childCount);
            Assert.Equal(ZPlayerWeaponType.melee, Manager.playerInteraction.currentWeaponType);
            Assert.Contains("ButtonEat", Commands.Run("show PanelQuickbar"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void EatingAndDrinkingFeedAndWaterThePlayerAndTheFlaskLeavesItsBottle()
        {
            NewGameWithControls();
            CPlayerStats stats = Manager.playerStats;
            // Food and water start at 50, leaving room to measure gains.
            stats.parameters.foodCurrent = 50;
            stats.parameters.waterCurrent = 50;
            Commands.Run("tap ButtonInventory");

            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonUseItem");
            // The apple's 15 food gives 50 + 15 = 65. The range allows a little drain over time.
            Assert.InRange(stats.parameters.foodCurrent, 64, 65);
            Assert.Contains("CellCounter \"1\"", Commands.Run("show GridBackpack/0"));
            Commands.Run("tap GridBackpack/1");
            Commands.Run("tap ButtonUseItem");
            // Water includes the apple's 5 as well as the flask, and the range allows for drain.
            Assert.InRange(stats.parameters.waterCurrent, 84, 85);
            // The drunk flask stays in its slot as an empty flask.
            Assert.Contains("sprite=item_empty_flask", Commands.Run("show GridBackpack/1"));

            // The last apple from the quickbar, with the eat button.
            Commands.Run("drag GridBackpack/0 Quickbar/0");
            Commands.Run("tap ButtonCloseInventory");
            Commands.Run("tap Quickbar/0");
            Commands.Run("tap ButtonEat");
            // The second apple adds 15 to about 65 for roughly 80, and the wider range allows for
            // drain.
            Assert.InRange(stats.parameters.foodCurrent, 78, 80);
            Assert.Equal(0, Inventory.inventoryQuickbar.Content[0].count);
            // The used-up quickbar cell shows the empty-cell sprite.
            Assert.Contains("CellContents sprite=cell_empty", Commands.Run("show Quickbar/0"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void UsingARecipeANoteAWeaponAndABuildingFromTheBackpack()
        {
            // The note and the knife's recipe come from the open chest by the start (slots 5 and 6).
            WalkToShoreChest();
            Commands.Run("tap openChest");
            Commands.Run("tap ButtonTakeAll");
            // The axe and the campfire land in slots 7 and 8, the first free ones after the
            // chest's items.
            foreach (int id in new[] { Catalogue.Axe, Catalogue.Campfire })
            {
                Put(Backpack, id);
            }
            Commands.Run("tap ButtonInventory");

            // The knife's recipe is learned.
            Commands.Run("tap GridBackpack/6");
            Commands.Run("tap ButtonUseItem");
            // Using the recipe moves it to the recipe store and frees its backpack slot.
            Assert.Equal(1, Inventory.inventoryRecepies.CountItems(new BIItem { id = Catalogue.KnifeRecipe }));
            Assert.Equal(0, Backpack.Content[6].id);
            Assert.Contains("+ Изучен рецепт Нож", Commands.Run("show"));

            // The note is read.
            Commands.Run("tap GridBackpack/5");
            Commands.Run("tap ButtonUseItem");
            Assert.Contains("TextNote \"День 12. Стражник держит лагерь на холме.", Commands.Run("show PanelNote"));
            // The note stays selected after its panel closes, so the drop below takes it.
            Commands.Run("tap ButtonCloseNote");

            // Dropped and picked up again, it opens and reads as one lying in the world.
            Commands.Run("tap ButtonDropItem");
            Commands.Run("tap ButtonInventory");
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1");
            Assert.Contains("TextNote \"День 12. Стражник держит лагерь на холме.", Commands.Run("show PanelNote"));
            Commands.Run("tap ButtonCloseNote");
            // This reopens the backpack for the remaining steps.
            Commands.Run("tap ButtonInventory");

            // The axe goes to the quickbar and into the hand.
            Commands.Run("tap GridBackpack/7");
            // Using a weapon from the backpack moves it into quickbar slot 0 and equips it.
            Commands.Run("tap ButtonUseItem");
            Assert.Equal(0, Backpack.Content[7].id);
            Assert.Equal(Catalogue.Axe, Inventory.inventoryQuickbar.Content[0].id);
            Assert.Equal("AxeHand(Clone)", Inventory.RHand.transform.GetChild(0).name);

            // The campfire opens the placement menu.
            Commands.Run("tap GridBackpack/8");
            Commands.Run("tap ButtonUseItem");
            string hud = Commands.Run("show");
            Assert.Contains("PanelPlacement", hud);
            // The placement menu replaces the inventory panel.
            Assert.DoesNotContain("PanelInventoryCraft", hud);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SplitDropAndDestroyTheSelectedStack()
        {
            NewGameWithControls();
            // The 3 apples merge with the 2 in slot 0, making 5.
            Put(Backpack, Catalogue.Apple, 3);
            Commands.Run("tap ButtonInventory");

            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonSplit");
            // The slider starts at 2. Setting it to 3 and confirming moves 3 to slot 2, the first
            // empty one, and leaves 5 − 3 = 2.
            Assert.Contains("SliderSplit value=2", Commands.Run("show PanelSplitter"));
            Commands.Run("set SliderSplit 3");
            Commands.Run("tap ButtonSplitConfirm");
            Assert.DoesNotContain("PanelSplitter", Commands.Run("show PanelInventory"));
            Assert.Equal(2, Backpack.Content[0].count);
            Assert.Equal(3, Backpack.Content[2].count);

            // Dropped: one pickable with the whole stack at the player's feet.
            Commands.Run("tap GridBackpack/2");
            Commands.Run("tap ButtonDropItem");
            Assert.Equal(0, Backpack.Content[2].id);
            Assert.Contains("Apple(Clone)", Commands.Run("near 0.5"));
            // One pickable carries the whole stack of 3.
            Assert.Equal(3, Find<CPickableItem>("Apple(Clone)").item.count);

            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonDestroyItem");
            Assert.Equal(0, Backpack.Content[0].id);
            // Destroying slot 0 leaves no apples anywhere in the backpack.
            Assert.Equal(0, Backpack.CountItems(new BIItem { id = Catalogue.Apple }));

            // A building drops as its pickup.
            Put(Backpack, Catalogue.Campfire);
            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonDropItem");
            Assert.Equal(0, Backpack.Content[0].id);
            Assert.Contains("CampfireItem(Clone)", Commands.Run("near 0.5"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ThePickButtonShowsWhileSomethingLiesInReach()
        {
            NewGameWithControls();
            // Away from the sign by the start, with nothing else in reach.
            Player.position += new Vector3(0, 0, -6);
            Commands.Run("wait 1");
            Assert.DoesNotContain("ButtonPick", Commands.Run("show PlayerControls"));
            Commands.Run("tap ButtonInventory");
            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonDropItem");
            Commands.Run("tap ButtonCloseInventory");
            // The wait gives the reach check time to notice the dropped apples.
            Commands.Run("wait 0.4");
            Assert.Contains("ButtonPick", Commands.Run("show PlayerControls"));

            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.5");
            Assert.DoesNotContain("ButtonPick", Commands.Run("show PlayerControls"));
            // Picking up puts both apples back into slot 0.
            Assert.Equal(2, Backpack.Content[0].count);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheStoresHoldTheirDefaultContentsAtTheStart()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonCraft");
            string recipes = Commands.Run("show GridRecipes");
            // The recipe grid has one cell for each start recipe.
            Assert.Equal(Catalogue.StartRecipes.Length, recipes.Split('\n').Count(line => line == "  Cell(Clone)"));
            Assert.Contains("CellContents sprite=recipe_campfire\n    CellCounter \"\"", recipes);
            Assert.Equal(2, Backpack.Content[0].count);
            Assert.Equal("Яблоко", Backpack.Content[0].name);
            Assert.Equal(Catalogue.Flask, Backpack.Content[1].id);
            // A new game starts with an empty quickbar.
            Assert.Equal(0, Inventory.inventoryQuickbar.Content.Sum(item => item.count));
        }

        [Fact]
        public void AWornOutToolBreaksOnItsLastHit()
        {
            NewGameWithControls();
            Put(Inventory.inventoryQuickbar, Catalogue.Axe);
            Inventory.inventoryQuickbar.Content[0].durabilityCurrent = 10;
            Commands.Run("tap Quickbar/0");
            // First takes the first active tree. Inactive clones are skipped.
            Transform tree = EngineHost.SceneObjects().First(g => g.name == "Tree(Clone)" && g.activeInHierarchy).transform;
            // The player is placed 1.5 units back from the tree along the hand parent's forward
            // axis, so the tree is straight ahead.
            Player.position = tree.position - Inventory.RHand.transform.parent.forward * 1.5f;

            Commands.Run("tap StickAttack");
            Commands.Run("wait 0.5");
            Assert.Equal(0, Inventory.inventoryQuickbar.Content[0].id);
            Assert.Contains("ЧТО ТО СЛОМАЛОСЬ", Commands.Run("show SpeechBubble"));
        }

        [Fact]
        public void StacksFillInSlotOrderAndTakingSpansSlots()
        {
            NewGame();
            // Two apples in slot 0 (stack 10): it is topped up, the rest fills empty slots a stack at a time.
            BIItem apples = Put(Backpack, Catalogue.Apple, 25);
            Assert.Equal(0, apples.count);
            Assert.Equal(10, Backpack.Content[0].count);
            Assert.Equal(10, Backpack.Content[2].count);
            Assert.Equal(7, Backpack.Content[3].count);

            // Taken from slot 2 first, then from any other stack; short by what is not there.
            BIItem taken = new BIItem(Backpack.Content[2]) { count = 30 };
            Backpack.TakeItem(taken, 2);
            // The count becomes what was actually taken: 10 + 10 + 7 = 27 of the 30 asked for.
            Assert.Equal(27, taken.count);
            Assert.Equal(0, Backpack.CountItems(taken));
            Assert.Equal(0, Backpack.Content[0].id);
            Assert.Equal(Catalogue.Flask, Backpack.Content[1].id);
        }

        [Fact]
        public void TheCatalogueLoadsFromItsJsonFileWithSpritesAndPrefabsByName()
        {
            NewGame();
            GameObject go = new GameObject("TestCollection");
            // The object is inactive while the component is added, so the fields below are set
            // before its Awake runs on activation.
            go.SetActive(false);
            BIItemCollection collection = go.AddComponent<BIItemCollection>();
            collection.loadFromJsonFile = true;
            collection.gameDataFileName = "items_test";
            go.SetActive(true);

            BIItem wood = collection.GetItemById(Catalogue.Wood);
            Assert.Equal(20, wood.stackMaxSize);
            Assert.Equal("item_wood", wood.cellSprite.name);
            Assert.Same(Prefabs.Get("Wood"), wood.worldRepresentationPrefab);
            BIItem axe = collection.GetItemById(Catalogue.Axe);
            Assert.Equal(EBIItemGatheringGroup.Axe, axe.itemGatheringGroup);
            Assert.Same(Prefabs.Get("AxeHand"), axe.handsRepresentationPrefab);
            // A recipe is named after what it makes.
            BIItem recipe = collection.GetItemById(102);
            // The recipe with this id carries the name of what it makes, a stack limit of 1000 and
            // its ingredient counts.
            Assert.Equal("Axe", recipe.name);
            Assert.Equal(1000, recipe.stackMaxSize);
            Assert.Equal(2, recipe.craftingIngridients[0].count);
        }
    }
}
