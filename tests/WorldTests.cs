using System.IO;
using Start;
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
            Boot();
            Assert.Contains("ButtonLoad (not interactable)", Commands.Run("show"));
        }
    }
}
