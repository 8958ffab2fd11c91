/*
 * Checks the list-style inventory reached from a new game and some prototype scenes. The inventory
 * tests cover backpack and stash lists, dragging between them, item and recipe information, list
 * sizing and a shortened recipe list. The prototype tests cover a player driven by the sticks and,
 * behind the level-prototypes button, a map placer and a ground grid. The list tests first call
 * OpenListInventory, then read the layout back through the show command's text and through Text,
 * Image and CUI components. Clones gathers scene objects by exact name, so the counts and
 * positions of generated tiles and meshes can be checked.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class OlderTests : GameSceneTest
    {
        static void OpenListInventory()
        {
            // Starts a new game itself, so each list test begins from the same fresh store.
            NewGameWithControls();
            Commands.Run("tap ButtonListInventory");
        }

        static GameObject[] Clones(string name)
        {
            // The name must match exactly, so prefab clones are found by their "(Clone)" suffix
            // and other objects are left out.
            return EngineHost.SceneObjects().Where(g => g.name == name).ToArray();
        }

        [Fact]
        public void TheListShowsItsStoreStackedAsAddItemStacks()
        {
            OpenListInventory();
            // Two stacks of 6 wood make a full 10 and 2.
            string first = Commands.Run("show ListBackpackCell0");
            Assert.Contains("ListCellItem sprite=item_wood", first);
            Assert.Contains("ListCellCount \"10\"", first);
            Assert.Contains("ListCellCount \"2\"", Commands.Run("show ListBackpackCell1"));
            Assert.Contains("ListCellItem sprite=item_apple", Commands.Run("show ListStashCell0"));
            // Five items of eight slots: the other cells are hidden, their slots shown.
            string list = Commands.Run("show ListBackpack");
            Assert.DoesNotContain("ListBackpackCell5", list);
            // The slot backdrops stay for all eight positions even where no cell covers them.
            Assert.Contains("ListBackpackSlot7 sprite=list_slot", list);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void DraggingMergesOntoACellAndAppendsToAList()
        {
            OpenListInventory();
            // The stash's 3 apples top up the backpack's 2; the stash is left empty.
            Commands.Run("drag ListStashCell0 ListBackpackCell4");
            // 3 + 2 = 5 stays under the stack limit of 10, so the whole stash stack merges and its
            // cell goes.
            Assert.Contains("ListCellCount \"5\"", Commands.Run("show ListBackpackCell4"));
            Assert.DoesNotContain("ListStashCell0", Commands.Run("show ListStash"));

            // The stones dropped on the stash's list go to its end; the backpack's later stacks move up.
            Commands.Run("drag ListBackpackCell2 ListStash");
            string stash = Commands.Run("show ListStashCell0");
            Assert.Contains("ListCellItem sprite=item_stone", stash);
            Assert.Contains("ListCellCount \"3\"", stash);
            // The axe was cell 3; taking the stones out of cell 2 moves it up to cell 2.
            Assert.Contains("ListCellItem sprite=item_axe", Commands.Run("show ListBackpackCell2"));
            // GameObject.Find only sees active objects, and a null result converts to false, so no
            // drag ghost is left after the drop.
            Assert.False(GameObject.Find("ListDragGhost"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void SelectingACellShowsItsInformationAndDeselectsTheOtherList()
        {
            OpenListInventory();
            Commands.Run("tap ListBackpackCell3");
            // The whole information text is compared exactly, spacing and damage lines included,
            // so any change to its format fails here.
            Assert.Equal(" \" Топор \" \nРубит деревья. \n\n fight damage : 3 \n gathering damage : 4", Find<Text>("InfoListText").text);
            Assert.Contains("ListCellFrame sprite=list_cell_selected", Commands.Run("show ListBackpackCell3"));

            Commands.Run("tap ListStashCell0");
            Assert.Contains(" \" Яблоко \" ", Find<Text>("InfoListText").text);
            Assert.Contains("ListCellFrame sprite=list_cell_frame", Commands.Run("show ListBackpackCell3"));
            // The stash container under the player keeps its own selection index, here its cell 0.
            Assert.Equal(0, Manager.playerObject.transform.Find("OldStash").GetComponent<CInventoryContainer>().currentSelection);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheRecipeListShowsARecipeWithItsIngredients()
        {
            OpenListInventory();
            Assert.Contains("RecipeCellItem sprite=item_campfire", Commands.Run("show RecipeCell0"));
            Commands.Run("tap RecipeCell1");
            // Tapping recipe 1 shows its name, its description and each ingredient with its count,
            // all in one text.
            Assert.Equal(" \" Топор \" \nРубит деревья. \" \nДерево x 2 \nКамень x 1 \n", Find<Text>("InfoListText").text);
            Assert.Contains("RecipeCellFrame sprite=list_cell_selected", Commands.Run("show RecipeCell1"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ANarrowerListGrowsALineForItsPartFilledLastLine()
        {
            OpenListInventory();
            // Three cells a line: the eight cells take three lines of 64 and the 16 of margins.
            Find<Image>("ListBackpack").rectTransform.sizeDelta = new Vector2(220, 140);
            // Closing and reopening rebuilds the list so it picks up the new width.
            Commands.Run("tap ButtonCloseListInventory");
            Commands.Run("tap ButtonListInventory");
            // Eight cells at three a line need ceil(8 / 3) = 3 lines: 3 * 64 + 16 = 208.
            Assert.Equal(64 * 3 + 16, Find<Image>("ListBackpackContent").rectTransform.sizeDelta.y);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AShorterRecipeListHidesTheCellsItNoLongerFills()
        {
            OpenListInventory();
            CUIRecipeList recipes = Find<CUIRecipeList>("ListRecipes");
            // Passes only the first recipe, so the cell that showed the second is hidden.
            recipes.UpdateCUI(GameObject.Find("RECIPE_BASE").GetComponent<CRecipeBase>().recipes.Take(1).ToList());
            string list = Commands.Run("show ListRecipes");
            Assert.Contains("RecipeCellItem sprite=item_campfire", list);
            Assert.DoesNotContain("RecipeCell1", list);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ThePrototypePlayerWalksAndAimsWithTheSticks()
        {
            NewGameWithControls();
            Transform prototype = GameObject.Find("PlayerPrototype").transform;
            Vector3 start = prototype.position;
            Commands.Run("stick StickMove 1 0");
            Commands.Run("wait 0.5");
            Commands.Run("release StickMove");
            // Walking speed 4 for half a second, east.
            Assert.InRange(prototype.position.x - start.x, 1.9f, 2.2f);
            // The last argument is a precision of three decimal places, not a tolerance.
            Assert.Equal(start.z, prototype.position.z, 3);

            // Held aim shows the arrow; letting go hides it and triggers the attack animation.
            Commands.Run("stick StickAttack 0 1");
            Commands.Run("wait 0.5");
            // GameObject.Find only finds active objects, so these checks show whether the arrow is
            // visible.
            Assert.True(GameObject.Find("PrototypeArrow"));
            Commands.Run("release StickAttack");
            Commands.Run("wait 0.1");
            Assert.False(GameObject.Find("PrototypeArrow"));
            Assert.True(prototype.GetComponent<Animator>().GetBool("Attack"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ThePlacerLaysTilesResourcesAndDecorationsUnderTheIslandWithABorderWall()
        {
            NewGameWithControls();
            // The placer and the ground grid are only built once this button is tapped.
            Commands.Run("tap ButtonLevelPrototypes");
            MapGenerator generator = GameObject.Find("MapPrototype").GetComponent<MapGenerator>();
            // Each grass tile on a 0.25 cell, cells 2 apart, under the real island.
            GameObject[] grass = Clones("TileGrass(Clone)");
            Assert.NotEmpty(grass);
            Assert.NotEmpty(Clones("TileSand(Clone)"));
            foreach (GameObject tile in grass)
            {
                Vector3 at = tile.transform.position;
                Assert.Equal(-100f, at.y);
                // Dividing x and z by the spacing of 2 gives the tile's cellMap index, and each
                // grass tile's cell must have the type 0.25.
                Assert.Equal(0.25f, generator.cellMap[(int)(at.x / 2)][(int)(at.z / 2)].cellType);
            }
            Assert.NotEmpty(Clones("TreePrototype(Clone)"));
            Assert.NotEmpty(Clones("RockPrototype(Clone)"));
            Assert.NotEmpty(Clones("GrassPrototype(Clone)"));

            GameObject border = GameObject.Find("MapPrototypeBorder");
            Mesh wall = border.GetComponent<MeshFilter>().sharedMesh;
            Assert.NotEmpty(wall.triangles);
            // The border uses one mesh for both drawing and collision, and its top is at height 5.
            Assert.Same(wall, border.GetComponent<MeshCollider>().sharedMesh);
            Assert.Equal(5f, wall.vertices.Max(v => v.y));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheGroundGridLaysItsTilesWithAnOuterWall()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonLevelPrototypes");
            // Some of the 4 x 4 cells are ground, 2 apart from the origin.
            GameObject[] tiles = Clones("GroundTile(Clone)");
            // Between 1 and 15 of the 16 cells are ground, so some but not all of them.
            Assert.InRange(tiles.Length, 1, 15);
            Assert.All(tiles, t => Assert.Equal(0f, t.transform.position.x % 2));

            GameObject ground = GameObject.Find("GroundPrototype");
            Mesh wall = ground.GetComponent<MeshFilter>().sharedMesh;
            Assert.NotEmpty(wall.triangles);
            Assert.Same(wall, ground.GetComponent<MeshCollider>().sharedMesh);
            // The wall's vertices sit at only two heights, 0 and 5, and sorting them makes the
            // comparison exact.
            Assert.Equal(new[] { 0f, 5f }, wall.vertices.Select(v => v.y).Distinct().OrderBy(y => y));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
