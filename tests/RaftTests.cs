using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RaftTests : GameSceneTest
    {
        static void Push(string x, string y, float seconds)
        {
            Commands.Run("stick StickMove " + x + " " + y);
            Commands.Run("wait " + seconds);
            Commands.Run("release StickMove");
        }

        [Fact]
        public void TheRaftIsBoardedAtTheShoreSteeredOverTheLakeAndLeftNearLand()
        {
            NewGameWithControls();
            Transform raft = GameObject.Find("Raft").transform;
            Assert.DoesNotContain("ButtonUse", Commands.Run("near 6"));

            // A step east to the water's edge shows the use button over the raft.
            Push("1", "0", 0.3f);
            Assert.Contains("ButtonUse", Commands.Run("near 4"));
            Commands.Run("tap ButtonUse");
            Assert.Contains("ButtonLeaveRaft", Commands.Run("show PlayerControls"));
            Assert.True(Manager.playerInventory.veslo.activeSelf);

            // East across the lake at 2 units a second, the player held above the raft.
            Push("1", "0", 3);
            Assert.Equal(141, raft.position.x, 1);
            Assert.Equal(raft.position + Vector3.up * 0.9f, Player.position);

            // Mid-lake no land is within 4 cells: leaving does nothing.
            Commands.Run("tap ButtonLeaveRaft");
            Assert.Equal(raft.position + Vector3.up * 0.9f, Player.position);

            // Back at the shore the player steps onto the nearest land.
            Push("-1", "0", 3);
            bool found;
            Vector3 land = World.FindColorCellAround(raft.position, 0, true, 4, out found);
            Commands.Run("tap ButtonLeaveRaft");
            Assert.True(found);
            Assert.Equal(land, Player.position);
            Assert.NotEqual(0f, SurfaceUnderPlayer());
            Assert.DoesNotContain("ButtonLeaveRaft", Commands.Run("show PlayerControls"));
            Assert.False(Manager.playerInventory.veslo.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
