using System.Linq;
using Start;
using UnityEngine;

namespace Tests
{
    // A test that plays in the game scene: new games from the menu, and the objects it holds.
    public abstract class GameSceneTest : GameTest
    {
        protected static CGameManager Manager
        {
            get { return GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>(); }
        }

        protected static CWorld World
        {
            get { return Manager.world; }
        }

        protected static Transform Player
        {
            get { return Manager.playerObject.transform; }
        }

        // New game from the menu: the scene loads after a second and the world is made a frame later.
        protected static void NewGame()
        {
            Commands.Run("tap ButtonNewGame");
            Commands.Run("wait 1.1");
        }

        // The player's controls appear a second after the world.
        protected static void NewGameWithControls()
        {
            NewGame();
            Commands.Run("wait 1.2");
        }

        // A new game, then from the start to the open chest on the sand south-west of it.
        protected static void WalkToShoreChest()
        {
            NewGameWithControls();
            Commands.Run("stick StickMove -0.8 -0.6");
            Commands.Run("wait 1.9");
            Commands.Run("release StickMove");
            Commands.Run("wait 0.5");
        }

        // A building the world makes from its prefab a cell east of the player, and its store.
        protected static BITemContainer BuildBesidePlayer(string prefab)
        {
            GameObject at = new GameObject(prefab + "Place");
            at.transform.position = Player.position + new Vector3(GameScene.CellSize, 0, 0);
            World.CreateObject(Prefabs.Get(prefab), at.transform, true);
            EngineHost.Step();
            return EngineHost.SceneObjects().Single(g => g.name == prefab + "(Clone)").GetComponent<BITemContainer>();
        }

        protected static float SurfaceUnderPlayer()
        {
            return World.GetSurfaceColorAt(Player.position);
        }
    }
}
