/*
 * Drives a game scene through text commands (taps, drags, waits and listings) to check builder
 * mode: the build button swapping camera and controls and tinting buildings by health, the marker
 * moved by ground taps, buildings made from a recipe or taken from the backpack, and buildings
 * shaking, being mended, breaking, or sending damage back. Helpers fill and count the backpack,
 * find placed copies by name, and put a building up directly through World.CreateObject. Each test
 * starts a new game with controls and ends by requiring that the engine logged no errors.
 */
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BuildingTests : GameSceneTest
    {
        // Land south-west of the start, where the marker goes after "tap BuildGrid -2 -1".
        static readonly Vector3 Spot = new Vector3(129, 0, 130);

        static CPlayerInventory Inventory
        {
            get { return Manager.playerInventory; }
        }

        static Transform Marker
        {
            get { return Inventory.buildingMarker.transform; }
        }

        /// <summary>
        /// Wraps the catalogue entry for the id in a new item carrying count before it goes into
        /// the backpack.
        /// </summary>
        static void Put(int id, int count = 1)
        {
            Inventory.inventoryBackpack.PutItem(new BIItem(Manager.objectsCollection.GetItemById(id)) { count = count });
        }

        static int Count(int id)
        {
            return Inventory.inventoryBackpack.CountItems(new BIItem { id = id });
        }

        static GameObject[] Clones(string name)
        {
            // Matches the exact name plus "(Clone)", so previews such as ChestPreview(Clone) are
            // not counted among the buildings.
            return EngineHost.SceneObjects().Where(g => g.name == name + "(Clone)").ToArray();
        }

        // A building put up at the spot as the build button would.
        static GameObject Built(string prefab)
        {
            // An empty object at Spot gives CreateObject its place; one Step lets the new building
            // start, and Single fails the test unless exactly one copy exists.
            GameObject at = new GameObject(prefab + "Place");
            at.transform.position = Spot;
            World.CreateObject(Prefabs.Get(prefab), at.transform, true);
            EngineHost.Step();
            return Clones(prefab).Single();
        }

        static Color Tint(GameObject building)
        {
            // The colour on the renderer of the building's graphic object is the tint these tests
            // check against health.
            return building.GetComponent<CBuildableItem>().grapicObject.GetComponent<Renderer>().material.color;
        }

        static float Health(GameObject building)
        {
            return building.GetComponent<CBuildableItem>().parameters.health;
        }

        // An attacker that counts the damage sent back to it.
        class Attacker : MonoBehaviour
        {
            /// <summary>
            /// Reached by SendMessage, which calls a method by name whatever its access, so
            /// TakeDamage can stay private; it adds up every damage amount sent to it.
            /// </summary>
            public float taken;

            void TakeDamage(CDamage damage)
            {
                taken += damage.damage;
            }
        }

        [Fact]
        public void TheBuildButtonShowsTheMarkerWhichTheGroundMovesAndTintsTheBuildings()
        {
            NewGameWithControls();
            Put(Catalogue.Chest);
            GameObject wall = Built("SpikeWall");
            // A hit of 20 with no source damages the wall before builder mode opens.
            wall.SendMessage("TakeDamage", new CDamage(20));

            Commands.Run("tap ButtonBuild");
            Assert.Equal("BuildCamera", Camera.main.name);
            // The move stick is gone from the screen listing while building, and the marker starts
            // at the player's position.
            Assert.DoesNotContain("StickMove", Commands.Run("show"));
            Assert.Equal(Player.position, Marker.position);
            // 40 of 60 is at least half.
            Assert.Equal(Color.yellow, Tint(wall));

            // The chest in the backpack shows under the marker once chosen.
            Commands.Run("tap GridBuildBackpack/0");
            Assert.Equal("ChestPreview(Clone)", Inventory.buildingMarker.contentTransform.GetChild(0).name);

            // A ground tap: the marker goes one cell short of the point, on the grid.
            Commands.Run("tap BuildGrid -2 -1");
            Assert.Equal(Spot, Marker.position);
            Commands.Run("drag BuildMarker Sign");
            Assert.Contains("BuildGrid (130.00, 0.00, 134.00)", Commands.Run("near"));

            // A second tap on the build button leaves builder mode: player camera back, marker
            // hidden, placement panel closed, stick shown and the tint reset to white.
            Commands.Run("tap ButtonBuild");
            Assert.Equal("PlayerCamera", Camera.main.name);
            Assert.False(Marker.gameObject.activeSelf);
            Assert.DoesNotContain("PanelPlacement", Commands.Run("show"));
            Assert.Contains("StickMove", Commands.Run("show"));
            Assert.Equal(Color.white, Tint(wall));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void BuildHereMakesTheRecipesBuildingAtTheMarkerButNotOnABlockedSpot()
        {
            NewGameWithControls();
            Put(Catalogue.Wood, 6);
            Put(Catalogue.Stone, 4);
            // Quest 3 is the one the first campfire completes, as the quest message below shows.
            Manager.questDataBase.AddQuest(3);

            // The recipe tab chooses its first recipe, the campfire.
            Commands.Run("tap ButtonBuild");
            Commands.Run("tap ButtonTabPlacing");
            Assert.Equal("CampfirePreview(Clone)", Inventory.buildingMarker.contentTransform.GetChild(0).name);
            // It lists the four buildings' recipes, not the tools'.
            string recipes = Commands.Run("show GridPlaceRecipes");
            // Each recipe cell is a line of exactly two spaces and Cell(Clone) in the listing, so
            // four such lines mean four recipes.
            Assert.Equal(4, recipes.Split('\n').Count(line => line == "  Cell(Clone)"));
            Assert.DoesNotContain("recipe_axe", recipes);
            Commands.Run("tap BuildGrid -2 -1");
            Commands.Run("tap ButtonBuildHere");

            // The tabs put the marker at the player's height less 1.
            GameObject fire = Clones("Campfire").Single();
            Assert.Equal(Spot + Vector3.down, fire.transform.position);
            // The campfire took 3 of the 6 wood and 2 of the 4 stones.
            Assert.Equal(3, Count(Catalogue.Wood));
            Assert.Equal(2, Count(Catalogue.Stone));
            Assert.Contains("Квест выполнен: Костёр", Commands.Run("show QuestMessage"));
            World.QuickSave();
            // The quick save writes the placed building to the save file under its prefab name.
            Assert.Contains("\"prefabName\":\"Campfire\"", File.ReadAllText(SavePath));

            // The campfire now blocks the marker, and nothing is spent.
            Commands.Run("tap ButtonBuildHere");
            Assert.Single(Clones("Campfire"));
            Assert.Equal(3, Count(Catalogue.Wood));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void BuildHereOnTheBackpackTabPlacesTheChosenBuildingFromTheBackpack()
        {
            NewGameWithControls();
            Put(Catalogue.Workbench);

            Commands.Run("tap ButtonBuild");
            Commands.Run("tap GridBuildBackpack/0");

            // Not on the lake east of the start.
            Commands.Run("tap BuildGrid 4 0");
            Commands.Run("tap ButtonBuildHere");
            Assert.Empty(Clones("Workbench"));

            Commands.Run("tap BuildGrid -5 0");
            Commands.Run("tap ButtonBuildHere");
            Assert.Equal(Spot, Clones("Workbench").Single().transform.position);
            Assert.Equal(0, Count(Catalogue.Workbench));
            // The grid's listing is only its own name: with the single workbench used, the
            // backpack tab has no cells left.
            Assert.Equal("GridBuildBackpack", Commands.Run("show GridBuildBackpack"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ABuildingShakesWhenHitIsMendedForWoodByATapAndBreaksAtNoHealth()
        {
            NewGameWithControls();
            GameObject bench = Built("Workbench");
            Transform model = bench.GetComponent<CBuildableItem>().objectForShake.transform;

            // 60 damage from a named attacker takes the workbench from 100 to 40 and offsets its
            // model, which is back at the spot 0.3 seconds later.
            bench.SendMessage("TakeDamage", new CDamage(60, new GameObject("Zombie")));
            Assert.Contains("Workbench(Clone) (129.00, 0.00, 130.00) tag=BuildableItem health=40", Commands.Run("near"));
            Assert.NotEqual(Spot, model.position);
            Commands.Run("wait 0.3");
            Assert.Equal(Spot, model.position);

            // In builder mode a tap mends it: 3 of its 5 wood for 60 of 100 lost.
            Put(Catalogue.Wood, 4);
            Commands.Run("tap ButtonBuild");
            // 40 of 100 shows red here, while 40 of 60 showed yellow on the wall; full health
            // after mending shows green.
            Assert.Equal(Color.red, Tint(bench));
            Commands.Run("tap Workbench(Clone)");
            Assert.Equal(100, Health(bench));
            Assert.Equal(1, Count(Catalogue.Wood));
            Assert.Equal(Color.green, Tint(bench));
            Commands.Run("tap ButtonBuild");

            // A hit for its whole health removes the building within a tenth of a second.
            bench.SendMessage("TakeDamage", new CDamage(100));
            Commands.Run("wait 0.1");
            Assert.Empty(Clones("Workbench"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheSpikeWallHitsItsAttackerBackButNotThePlayer()
        {
            NewGameWithControls();
            GameObject wall = Built("SpikeWall");
            Attacker zombie = new GameObject("Zombie").AddComponent<Attacker>();

            // 10 dealt by the zombie comes back to it as 15, and the wall drops from 60 to 50.
            wall.SendMessage("TakeDamage", new CDamage(10, zombie.gameObject));
            Assert.Equal(15, zombie.taken);
            Assert.Equal(50, Health(wall));

            // A hit from the player still costs the wall 10, while the player's damage text stays
            // empty.
            wall.SendMessage("TakeDamage", new CDamage(10, Player.gameObject));
            Assert.Equal("TextDamage \"\"", Commands.Run("show TextDamage"));
            Assert.Equal(40, Health(wall));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
