/*
 * Checks crafting from the inventory's recipe grid: what a craft takes and gives, the recipe text
 * that sets the amounts needed against those held, the workbench zone a recipe can need, and where
 * an item goes when the backpack is full. Three of the four tests first walk the player to the
 * workbench and pick up its pile, which leaves 10 wood and 2 stones in the backpack. They then
 * craft by tapping a recipe cell and the craft button.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CraftingTests : GameSceneTest
    {
        // Cells of GridRecipes: the start's recipes in order (101 campfire ... 107 spike wall).
        const string AxeRecipe = "GridRecipes/1";
        const string SpikeWallRecipe = "GridRecipes/6";

        static BITemContainer Backpack
        {
            get { return Manager.playerInventory.inventoryBackpack; }
        }

        static int Held(int id)
        {
            return Backpack.CountItems(new BIItem { id = id });
        }

        static string RecipeInfo
        {
            get { return Find<Text>("InfoRecipeText").text; }
        }

        // From the start to the workbench, where the pile of wood and stones is picked up.
        static void WalkToTheBenchAndPick()
        {
            // Stick left and slightly down for 1.3 seconds reaches the bench; the 1.5-second wait
            // lets the pick finish.
            Commands.Run("stick StickMove -1 -0.3");
            Commands.Run("wait 1.3");
            Commands.Run("release StickMove");
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.5");
        }

        static void Craft(string recipe)
        {
            Commands.Run("tap " + recipe);
            Commands.Run("tap ButtonCraftItem");
        }

        [Fact]
        public void CraftingTakesTheIngredientsAndPutsTheItemInTheBackpack()
        {
            NewGameWithControls();
            WalkToTheBenchAndPick();
            Commands.Run("tap ButtonCraft");

            // The axe takes 2 wood and both stones, so 10 wood become 8.
            Craft(AxeRecipe);
            Assert.Contains("FloatingText(Clone) \"+ 1 Топор\"", Commands.Run("show"));
            Assert.Equal(8, Held(Catalogue.Wood));
            Assert.Equal(0, Held(Catalogue.Stone));
            Assert.Equal(1, Held(Catalogue.Axe));

            // No stones left: nothing is taken and nothing made.
            Craft(AxeRecipe);
            Assert.Equal(8, Held(Catalogue.Wood));
            Assert.Equal(1, Held(Catalogue.Axe));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheRecipeViewShowsTheIngredientsNeededAndHeldAndTheWorkbench()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonCraft");
            Commands.Run("tap " + SpikeWallRecipe);
            Assert.Equal("Рецепт", Find<Text>("InfoRecipeType").text);
            // With nothing held, each amount is red with 0 held in brackets, and the workbench is
            // red too.
            Assert.Equal(" Стена с шипами \n  <size=23><color=yellow>Ранит всякого, кто её ударит.</color></size>\n\nДерево x <color=red>4</color> (0) \n\n\n Нужен <color=red>верстак</color>", RecipeInfo);

            Commands.Run("tap ButtonCloseInventory");
            WalkToTheBenchAndPick();
            Commands.Run("tap ButtonCraft");
            Commands.Run("tap " + SpikeWallRecipe);
            // At the bench the same amount turns yellow with 10 held, and so does the workbench
            // line.
            Assert.EndsWith("Дерево x <color=yellow>4</color> (10) \n\n\n Нужен <color=yellow>верстак</color>", RecipeInfo);
            Commands.Run("tap " + AxeRecipe);
            Assert.EndsWith("Дерево x <color=yellow>2</color> (10) \nКамень x <color=yellow>2</color> (2) ", RecipeInfo);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AWorkbenchRecipeCraftsOnlyInsideTheWorkbenchZone()
        {
            NewGameWithControls();
            WalkToTheBenchAndPick();
            // Standing at the bench sets the tech level around the player to workbench.
            Assert.Equal(EBIItemTechType.workbench, Manager.playerInteraction.techLevelAround);
            Commands.Run("tap ButtonCraft");
            Craft(SpikeWallRecipe);
            Assert.Equal(1, Held(Catalogue.SpikeWall));
            // The spike wall took 4 of the 10 wood.
            Assert.Equal(6, Held(Catalogue.Wood));

            // Back to the start, out of the zone: the wood stays.
            Commands.Run("tap ButtonCloseInventory");
            Commands.Run("stick StickMove 1 0.3");
            Commands.Run("wait 1.3");
            Commands.Run("release StickMove");
            // Walking back the other way leaves the zone, and the same craft then takes nothing.
            Assert.Equal(EBIItemTechType.none, Manager.playerInteraction.techLevelAround);
            Commands.Run("tap ButtonCraft");
            Craft(SpikeWallRecipe);
            Assert.Equal(1, Held(Catalogue.SpikeWall));
            Assert.Equal(6, Held(Catalogue.Wood));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AFullBackpackSendsTheItemToTheQuickbarThenToTheGround()
        {
            NewGameWithControls();
            BITemContainer quickbar = Manager.playerInventory.inventoryQuickbar;
            Backpack.PutItem(new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Wood)) { count = 20 });
            // After the 20 wood, every empty cell (id 0) of backpack and quickbar is filled with
            // notes, then quickbar cell 3 is cleared as the only free cell.
            foreach (BITemContainer store in new[] { Backpack, quickbar })
            {
                while (store.Content.Any(item => item.id == 0))
                {
                    store.PutItem(new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Note)));
                }
            }
            quickbar.ClearItem(3);
            Commands.Run("tap ButtonCraft");

            Craft("GridRecipes/3");
            // With the backpack full, the first torch goes into the cleared quickbar cell.
            Assert.Equal(Catalogue.Torch, quickbar.Content[3].id);
            Craft("GridRecipes/3");
            // The second torch has no cell left and lies on the ground within half a unit as a
            // pickable of count 1; the two torches took 1 wood each, 20 to 18.
            Assert.Equal(1, Find<CPickableItem>("Torch(Clone)").item.count);
            Assert.Contains("Torch(Clone)", Commands.Run("near 0.5"));
            Assert.Equal(18, Held(Catalogue.Wood));
        }
    }
}
