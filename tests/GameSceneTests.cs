/*
 * Checks the game scene as a whole: a new game started from the menu, saving and continuing, the
 * map panel, and the pull back from water. Each test builds on GameSceneTest's helpers and reads
 * the world through the manager's properties, the world's cell map and the engine host's scene
 * dump. The continue test calls Boot and then the load button, so the restored player, clock,
 * chest and backpack come back through the save file. Like the other tests, each one ends by
 * asserting that the engine host logged no errors.
 */
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameSceneTests : GameSceneTest
    {
        [Fact]
        public void NewGameMakesAnIslandAndShowsTheControlsASecondLater()
        {
            NewGame();
            Assert.Equal(Scenes.Game, EngineHost.ActiveScene);

            // Land and water, the player on land, the loading screen gone.
            Assert.Equal(GameScene.MapSize, World.worldSize);
            // Cells with cellType 0 count as water; cellColorsMap is indexed by x column, then by
            // row.
            int water = World.cellColorsMap.Sum(column => column.Count(cell => cell.cellType == 0));
            // The map must have at least one water cell and one land cell: between 1 and MapSize
            // squared minus 1 water cells.
            Assert.InRange(water, 1, GameScene.MapSize * GameScene.MapSize - 1);
            // A surface value of 0 is water, so the player must be standing on land.
            Assert.NotEqual(0f, SurfaceUnderPlayer());
            string hud = Commands.Run("show");
            Assert.DoesNotContain("PanelLoading", hud);
            Assert.DoesNotContain("PlayerControls", hud);

            Commands.Run("wait 1.2");
            hud = Commands.Run("show");
            foreach (string shown in new[] { "BarHealth", "BarFood", "BarWater", "Quickbar", "StickMove", "ButtonInventory", "ButtonMap", "ButtonCraft", "ButtonBuild", "ButtonQuests" })
            {
                Assert.Contains(shown, hud);
            }
            // The near command with 15 must list at least one tree and one rock around the player.
            string near = Commands.Run("near 15");
            Assert.Contains("Tree(Clone)", near);
            Assert.Contains("Rock(Clone)", near);

            // Three more seconds of play run before the error check, so faults from the first
            // moments of play are caught too.
            Commands.Run("wait 3");
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ContinueGivesBackTheQuickSave()
        {
            NewGameWithControls();
            CPlayerInventory inventory = Manager.playerInventory;
            // Five stones go straight into the backpack.
            BIItem stones = new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Stone)) { count = 5 };
            inventory.inventoryBackpack.PutItem(stones);

            // A chest built beside the player, with wood in it.
            BITemContainer chest = BuildBesidePlayer("Chest");
            chest.PutItem(new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Wood)) { count = 3 });

            // The player walks off to land a few cells north.
            bool found;
            // The search starts three cells north of the player; the cell it returns is where the
            // player is moved and saved.
            Vector3 saved = World.FindColorCellAround(Player.position + new Vector3(0, 0, 3 * GameScene.CellSize), 0, true, 10, out found);
            // A position different from the current one makes the move visible after the load.
            Assert.NotEqual(Player.position, saved);
            Player.position = saved;
            // Day 3 at 14.25 is stored, so its restoration can be checked after the load.
            Manager.dayNightCycle.currentDay = 3;
            Manager.dayNightCycle.currentDayTime = 14.25f;
            World.QuickSave();
            Assert.True(File.Exists(SavePath));

            // Boot, then the load button, reopens the game from the saved file.
            Boot();
            Commands.Run("tap ButtonLoad");
            Commands.Run("wait 1.6");
            Assert.Equal(Scenes.Game, EngineHost.ActiveScene);
            Assert.Equal(saved, Player.position);
            Assert.Equal(3, Manager.dayNightCycle.currentDay);
            // The clock has run a few ticks since.
            Assert.InRange(Manager.dayNightCycle.currentDayTime, 14.25f, 14.3f);
            // Single fails if the load made zero chests or more than one, so the saved chest comes
            // back exactly once.
            BITemContainer loadedChest = EngineHost.SceneObjects().Single(g => g.name == "Chest(Clone)").GetComponent<BITemContainer>();
            Assert.Equal(Catalogue.Wood, loadedChest.Content[0].id);
            Assert.Equal(3, loadedChest.Content[0].count);

            // The 1.2 s controls delay must pass before the inventory button can be tapped.
            Commands.Run("wait 1.2");
            Commands.Run("tap ButtonInventory");
            string backpack = Commands.Run("show GridBackpack");
            Assert.Contains("CellContents sprite=item_stone", backpack);
            Assert.Contains("CellCounter \"5\"", backpack);
            Assert.Contains("День 3", Find<Text>("TextClock").text);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheMapShowsWhatThePlayerHasSeenAndTakesAWaypoint()
        {
            NewGameWithControls();
            Commands.Run("tap ButtonMap");
            Assert.Contains("PanelMap", Commands.Run("show"));

            // Drawn one pixel a cell: the player's surroundings in their colours, the rest in fog.
            CMapDrawer map = Manager.mapDrawer;
            Texture2D texture = (Texture2D)map.mapGraphicObject.GetComponent<Image>().material.mainTexture;
            int px = Mathf.RoundToInt(Player.position.x / GameScene.CellSize);
            // Position divided by cell size and rounded gives the cell, and so the pixel, under
            // the player.
            int py = Mathf.RoundToInt(Player.position.z / GameScene.CellSize);
            float type = World.cellColorsMap[px][py].cellType;
            // The pixel under the player has the colour the map assigns to that cell's type.
            Assert.Equal(map.colors.Single(c => c.cellType == type).color, texture.GetPixel(px, py));
            // Pixel (1, 1), near the corner, is still fog: its red channel is within 0.05 above
            // the fog colour's.
            Assert.InRange(texture.GetPixel(1, 1).r, map.fowColor.r, map.fowColor.r + 0.05f);

            // Centred on the player's marker.
            RectTransform marker = GameObject.Find("MarkerPlayer(Clone)").GetComponent<RectTransform>();
            // The content offset plus the marker's anchored position gives the marker's place in
            // the scroll view, which must equal scrollViewSize in both axes to 2 decimals.
            Vector3 inView = map.contentRect.localPosition + (Vector3)marker.anchoredPosition;
            Assert.Equal(map.scrollViewSize.x, inView.x, 2);
            Assert.Equal(map.scrollViewSize.y, inView.y, 2);

            // A tap at the map's corner puts the waypoint at the island's corner and shows the pointer.
            Commands.Run("tap MapImage");
            // The tap lands at the map image's corner and maps to x 0 and z MapSize times
            // CellSize, the island's far corner on the north side.
            Assert.Equal(new Vector3(0, 0, GameScene.MapSize * GameScene.CellSize), map.mapCustomMarkerObject.transform.position);
            Assert.Contains("WaypointPointer", Commands.Run("show"));
            // Aimed from the player's marker, whatever other markers there are, turned 45 degrees:
            // west, at the screen's left edge.
            Commands.Run("wait 0.1");
            // The direction from the player marker to the waypoint marker, normalized and rotated
            // 45 degrees about z.
            Vector3 aim = Quaternion.Euler(0, 0, 45) * Vector3.Normalize(Find<RectTransform>("MarkerWaypoint(Clone)").position - Find<RectTransform>("MarkerPlayer(Clone)").position);
            Vector3 pointer = map.mapMarkerImage.rectTransform.position;
            // The pointer is pinned 32 pixels from the left edge, and its y maps the rotated
            // direction's y from -1..1 onto 1080 pixels around the 540 midpoint.
            Assert.Equal(32, pointer.x);
            Assert.Equal(aim.y * 1080 + 540, pointer.y, 1);

            Commands.Run("tap ButtonMap");
            Assert.DoesNotContain("PanelMap", Commands.Run("show"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void WalkingOnWaterPutsThePlayerBackOnLand()
        {
            NewGameWithControls();
            // Two cells from the island's south edge, all water to the edge.
            int x = Enumerable.Range(1, GameScene.MapSize - 2).First(i => Enumerable.Range(0, 4).All(y => World.cellColorsMap[i][y].cellType == 0));
            Vector3 start = new Vector3(x * GameScene.CellSize, 0, 2 * GameScene.CellSize);
            Player.position = start;

            // Walking south never reaches land by itself.
            Commands.Run("stick StickMove 0 -1");
            // At most 75 frames of 0.02 s, 1.5 s in all, stopping early once the surface under the
            // player is no longer water.
            for (int frame = 0; frame < 75 && SurfaceUnderPlayer() == 0; frame++)
            {
                Commands.Run("wait 0.02");
            }
            Commands.Run("release StickMove");
            Assert.NotEqual(0f, SurfaceUnderPlayer());
            // Walking south alone would lower z, so ending further north than the start shows the
            // player was put back on land.
            Assert.True(Player.position.z > start.z);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
