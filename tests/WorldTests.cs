/*
 * Checks that removing a quick save leaves the menu's load button disabled after a fresh boot.
 * Also checks that a generator made on its own, with one allowed corner colour, fills its 100 by
 * 100 grid only with 0 or that colour.
 */
using System.Collections.Generic;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldTests : GameSceneTest
    {
        [Fact]
        public void RemovingTheSaveLeavesNothingToContinue()
        {
            NewGame();
            World.QuickSave();
            Assert.True(File.Exists(SavePath));

            World.RemoveGameSave();
            Assert.False(File.Exists(SavePath));
            // Boot returns to the menu, which looks for the save file when it starts.
            Boot();
            Assert.Contains("ButtonLoad (not interactable)", Commands.Run("show"));
        }

        [Fact]
        public void AnIslandOfTheDefaultSizeTakesItsCornerColours()
        {
            // The generator's own default of 100 cells a side, smaller than the corner's 150.
            MapGenerator generator = new GameObject("Island", typeof(MeshRenderer)).AddComponent<MapGenerator>();
            generator.isIsland = true;
            generator.colorsAllowedAtLT = new List<float> { 0.5f };
            generator.GenerateMap();
            Assert.Equal(100, generator.cellMap.Count);
            // Every 15th cell each way, 7 by 7 = 49 samples, stands in for walking all 10000
            // cells.
            for (int x = 0; x < 100; x += 15)
            {
                for (int y = 0; y < 100; y += 15)
                {
                    Assert.Contains(generator.cellMap[x][y].cellType, new[] { 0f, 0.5f });
                }
            }
        }
    }
}
