/*
 * Drives the game scene the way a player would, through Commands.Run text commands, to check how
 * boars, zombies, wolves, pigeons, the dog, the hunter, the spawner, the horde and the floor
 * spikes behave. Each test starts a new game and places a creature in one of two ways: Bring makes
 * it from a prefab beside the player, and WakeAt moves the player onto the creature's ground. The
 * test then moves time on only with wait commands and checks AI flags, animator bools, health
 * values and the HUD, read through Find and show. Both placing helpers reseed Unity's Random with
 * the shared Seed first, so the random draws repeat and the timings tuned to them still hold. Hit
 * sends damage through SendMessage, as an attack or a trap would. Capped loops of half-second
 * waits wait out behaviour that starts on random rolls.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Helpers read Player and Manager, so each test calls NewGameWithControls before touching
    /// them. Every test but the one after the player's death ends by asserting that
    /// EngineHost.Errors is empty; that test only rules out exceptions.
    /// </summary>
    public class CreaturesTests : GameSceneTest
    {
        // The front health bar: health less the damage still draining.
        static float HealthBar
        {
            // The bar's width reads as health on a 100 scale: a 20 HP bite leaves 80. Tests
            // compare it to one decimal place.
            get { return Find<RectTransform>("BarHealth").sizeDelta.x; }
        }

        // A creature from its prefab, put beside the player facing them, as a spawn would.
        const int Seed = 6;

        /// <summary>
        /// Returns the prefab's component of type T, or null when the prefab has none. The spawn
        /// point is read from Player, so a game must already be running.
        /// </summary>
        static T Bring<T>(string prefab, Vector3 offset) where T : Component
        {
            // A creature draws its speed and its roams at random: the same draws whatever the
            // scene drew before.
            Random.InitState(Seed);
            // The rotation looks along -offset, back toward the player. For offset (-3, 0, 0) the
            // creature stands 3 units along negative x and faces +x.
            GameObject go = Object.Instantiate(Prefabs.Get(prefab), Player.position + offset, Quaternion.LookRotation(-offset));
            return go.GetComponent<T>();
        }

        // The player put on a creature's ground, as a loaded save would: it wakes at the next step.
        static Transform WakeAt(Vector3 playerAt, string creature)
        {
            Random.InitState(Seed);
            // Moving the player does not wake anything by itself. The short wait lets the scene
            // run a step near the new spot before the name lookup.
            Player.position = playerAt;
            Commands.Run("wait 0.1");
            // GameObject.Find only sees active objects, so this returns the creature only once it
            // is awake. If none is found, reading transform off the null result throws.
            return GameObject.Find(creature).transform;
        }

        // A pigeon brought 10 units off, once it has landed (a 40 % roll every few seconds).
        static CAIPigeon LandedPigeon()
        {
            CAIPigeon pigeon = Bring<CAIPigeon>("Pigeon", new Vector3(-10, 0, 0));
            // At most 60 half-second waits, 30 s of game time, ending as soon as the animator's
            // ToIdle flag is set. The asserts after the loop run either way and fail if the pigeon
            // never landed.
            for (int i = 0; i < 60 && !pigeon.animController.GetBool("ToIdle"); i++)
            {
                Commands.Run("wait 0.5");
            }
            Assert.True(pigeon.graphicModel.activeSelf);
            // A zero local offset means the model sits back at its root on the ground, no longer
            // up in the air.
            Assert.Equal(Vector3.zero, pigeon.graphicModel.transform.localPosition);
            return pigeon;
        }

        // A hit as the player's attack or a trap sends it.
        static void Hit(Component target, float damage, GameObject sender)
        {
            // With Unity's default SendMessage options, a target with no TakeDamage method logs an
            // error. The sender may be null, as one test uses for a hit that is not the player's.
            target.SendMessage("TakeDamage", new CDamage(damage, sender));
        }

        /// <summary>
        /// A boar 3 units off reaches the player and bites once within 2.6 s: the damage text reads
        /// 20 and the bar falls from 100 to 80.
        /// </summary>
        [Fact]
        public void ABoarChasesThePlayerAndBites()
        {
            NewGameWithControls();
            CAISimple boar = Bring<CAISimple>("Boar", new Vector3(-3, 0, 0));
            Commands.Run("wait 2.6");
            Assert.True(Vector3.Distance(boar.transform.position, Player.position) < 1);
            Assert.Equal("- 20 HP", Find<Text>("TextDamage").text);
            Assert.Equal(80, HealthBar, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHitBoarStaggersAndAtZeroDiesAndDropsItsMeat()
        {
            NewGameWithControls();
            CAISimple boar = Bring<CAISimple>("Boar", new Vector3(-8, 0, 0));
            Hit(boar, 10, Player.gameObject);
            // Instantiate names the copy with a "(Clone)" suffix, which is why the show and near
            // commands look for that name.
            Assert.Contains("BoarDamage \"- 10 HP\"", Commands.Run("show Boar(Clone)"));
            // After a 10 hit the boar's bar scale is 20 of 30, so its full health is 30. The
            // second hit of 25 brings the damage to 35, past zero, which kills it.
            Assert.Equal(20f / 30, boar.StatsHealthTransform.localScale.x, 3);
            Assert.True(boar.animController.GetBool("Stagger"));

            Hit(boar, 25, Player.gameObject);
            Commands.Run("wait 0.1");
            Assert.True(boar.animController.GetBool("Death"));
            // The Death flag and the disabled collider are checked after one 0.1 s step, not right
            // after the hit.
            Assert.False(boar.GetComponent<Collider>().enabled);
            Assert.DoesNotContain("BoarStats", Commands.Run("show Boar(Clone)"));
            // The boar died 8 units from the player, so its meat must show up within 10 units.
            Assert.Contains("Meat(Clone)", Commands.Run("near 10"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AtNightAZombieSeesTheWalkingPlayerAheadAndChasesFaster()
        {
            NewGameWithControls();
            // Setting the hour straight to 22 makes it night at once, without waiting out the day.
            Manager.dayNightCycle.currentDayTime = 22;
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-10, 0, 0));
            // The stick pushed west walks the player toward the zombie for 1.1 s, so it sees them
            // ahead.
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait 1.1");
            Commands.Run("release StickMove");
            Assert.True(zombie.isAlarmed);
            // Speed 3 is the chase speed. Over the next second, with the player standing still,
            // the gap must shrink by more than 2.5 units, close to the full 3.
            Assert.Equal(3, zombie.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
            float before = Vector3.Distance(zombie.transform.position, Player.position);
            Commands.Run("wait 1");
            Assert.True(Vector3.Distance(zombie.transform.position, Player.position) < before - 2.5f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AZombieBesideThePlayerHitsFor20OnceATick()
        {
            NewGameWithControls();
            Bring<CAIZombie>("Zombie", new Vector3(-1.4f, 0, 0));
            // A tick to close in, then a swing a tick, each landing 0.7 s into it.
            Commands.Run("wait 2.8");
            Assert.Equal("- 20 HP", Find<Text>("TextDamage").text);
            Assert.Equal(80, HealthBar, 1);
            // After 4.5 s in all the bar must be at 60, so exactly one more swing of 20 has landed
            // in the extra 1.7 s.
            Commands.Run("wait 1.7");
            Assert.Equal(60, HealthBar, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AZombieLosesThePlayerHiddenBehindAWall()
        {
            NewGameWithControls();
            // The test wall is an empty object with only a box collider on the Obstacle layer. It
            // is 0.5 thick along x, 3 high and 6 wide along z, set 3 units west of the player,
            // between them and the zombie.
            GameObject wall = new GameObject("TestWall");
            wall.layer = LayerMask.NameToLayer("Obstacle");
            wall.transform.position = Player.position + new Vector3(-3, 0, 0);
            wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 3, 6);
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-30, 0, 0));
            // ForceTarget sets the zombie on the player from 30 units off, so it starts alarmed
            // without having to see them.
            zombie.ForceTarget(Player.gameObject);
            // Eleven blocked ticks (one a second) while it closes in.
            Commands.Run("wait 11.5");
            Assert.True(zombie.isAlarmed);
            Commands.Run("wait 1");
            // It gives up between 11.5 s and 12.5 s. It must then stand still for 2 s and stay
            // more than 5 units off, on its side of the wall.
            Assert.False(zombie.isAlarmed);
            Vector3 at = zombie.transform.position;
            Commands.Run("wait 2");
            Assert.Equal(at, zombie.transform.position);
            Assert.True(Vector3.Distance(at, Player.position) > 5);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AZombieAtThePlayersOldSpotHitsTheSpikeWallTheyWentPastAndIsHurtBack()
        {
            NewGameWithControls();
            // On open grass, clear of the shore's buildings.
            Player.position = new Vector3(114, 0, 128);
            // The one-second wait lets the scene settle at the new spot before the wall and the
            // zombie are placed.
            Commands.Run("wait 1");
            // The spike wall stands 0.4 units east of the player, so a step east puts it between
            // the player and the spot they left.
            CBuildableItem wall = Object.Instantiate(Prefabs.Get("SpikeWall"), Player.position + new Vector3(0.4f, 0, 0), Quaternion.identity).GetComponent<CBuildableItem>();
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-3, 0, 0));
            zombie.ForceTarget(Player.gameObject);
            // Once it has the player's spot, the player steps east past the wall.
            Commands.Run("wait 1.1");
            Commands.Run("stick StickMove 1 0");
            Commands.Run("wait 1");
            Commands.Run("release StickMove");
            Commands.Run("wait 2");
            // The zombie ends at 85 of its 100 health, hurt 15 back by the spikes, and the wall at
            // 40.
            Assert.Equal(40, wall.parameters.health);
            Assert.Equal(85, zombie.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheZombieOnItsGroundRoamsToAnItemAndEatsIt()
        {
            NewGameWithControls();
            CAIZombie zombie = WakeAt(new Vector3(85, 0, 126), "Zombie").GetComponent<CAIZombie>();
            // The apple lies 6 units north (+z) of the woken zombie.
            GameObject apple = Object.Instantiate(Prefabs.Get("Apple"), zombie.transform.position + new Vector3(0, 0, 6), Quaternion.identity);
            // Every few seconds it roams, and picks each item near on one roll in five.
            Animator animator = zombie.animController;
            // Up to 160 half-second waits, 80 s in all, ending once the Eat flag is set.
            for (int i = 0; i < 160 && !animator.GetBool("Eat"); i++)
            {
                Commands.Run("wait 0.5");
            }
            Assert.True(animator.GetBool("Eat"));
            Assert.True(Vector3.Distance(zombie.transform.position, apple.transform.position) < 2);
            Commands.Run("wait 3");
            // Eating ends within 3 s, yet the apple remains. Unity's bool check is false for a
            // destroyed object, so the next assert requires that the apple was not destroyed.
            Assert.False(animator.GetBool("Eat"));
            Assert.True(apple);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHitZombieShowsTheDamageIsStunnedAndAlarmsTheZombiesNear()
        {
            NewGameWithControls();
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-8, 0, 0));
            // The zombies stand 8, 28 and 40 units west, so the second is 20 units from the hit
            // one and the third 32.
            CAIZombie other = Bring<CAIZombie>("Zombie", new Vector3(-28, 0, 0));
            CAIZombie far = Bring<CAIZombie>("Zombie", new Vector3(-40, 0, 0));
            Hit(zombie, 35, Player.gameObject);
            Assert.Contains("FloatingText(Clone) \"- 35 hp\"", Commands.Run("show"));
            // The hit alone, with no wait, stuns it and alarms the zombie 20 units off but not the
            // one 32 off.
            Assert.True(zombie.stunStatusObject.activeSelf);
            Assert.True(zombie.isAlarmed);
            Assert.True(other.isAlarmed);
            Assert.False(far.isAlarmed);

            // Stunned for two ticks, then it comes for the player.
            Vector3 at = zombie.transform.position;
            Commands.Run("wait 1");
            Assert.Equal(at, zombie.transform.position);
            Commands.Run("wait 4");
            // After 5 s in all the stun is over and the zombie has come from 8 units to under 7
            // from the player.
            Assert.False(zombie.stunStatusObject.activeSelf);
            Assert.True(Vector3.Distance(zombie.transform.position, Player.position) < 7);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AKilledZombieDropsItsAmmoSinksAndIsRemoved()
        {
            NewGameWithControls();
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-5, 0, 0));
            // 100 damage is all of a zombie's health, so one hit kills it.
            Hit(zombie, 100, Player.gameObject);
            Commands.Run("wait 0.1");
            Assert.True(zombie.animController.GetBool("Death"));
            Assert.False(zombie.GetComponent<Collider>().enabled);
            Assert.Contains("Ammo(Clone)", Commands.Run("near 8"));
            Commands.Run("wait 3");
            // Three seconds after death the body has sunk below y = -1.
            Assert.True(zombie.transform.position.y < -1);
            Commands.Run("wait 5");
            // Unity's bool check is false once the object is destroyed, so this requires removal
            // within 8 s of death.
            Assert.False(zombie);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AZombieForcedOntoThePlayerComesFromAfarAndARespawnedArmedOneIsAlarmed()
        {
            NewGameWithControls();
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-10, 0, 0));
            zombie.ForceTarget(Player.gameObject);
            // ForceTarget takes effect at once, with no wait: the zombie is alarmed against the
            // player and stops roaming.
            Assert.True(zombie.isAlarmedAgainstPlayer);
            Assert.False(zombie.canRoam);
            Commands.Run("wait 6");
            Assert.True(Vector3.Distance(zombie.transform.position, Player.position) < 2);

            CAIZombie armed = Bring<CAIZombie>("Zombie", new Vector3(0, 0, -25));
            Assert.False(armed.isAlarmed);
            // Setting armed only takes effect as the object is enabled again, so the test turns it
            // off, sets the flag and turns it back on.
            armed.gameObject.SetActive(false);
            armed.parameters.armed = true;
            armed.gameObject.SetActive(true);
            Assert.True(armed.isAlarmed);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheEnemyHealthBarShowsTheHitZombieAndHidesTwoSecondsLater()
        {
            NewGameWithControls();
            CAIZombie zombie = Bring<CAIZombie>("Zombie", new Vector3(-8, 0, 0));
            Hit(zombie, 25, Player.gameObject);
            Assert.Contains("TextEnemyName \"Зомби\"", Commands.Run("show EnemyHealth"));
            // The enemy bar is 200 wide at full health. 25 off a 100-health zombie leaves 75 %,
            // which is 150.
            Assert.Equal(150, Find<RectTransform>("BarEnemyHealth").sizeDelta.x);
            Commands.Run("wait 1.5");
            // A second hit 1.5 s later keeps the bar up. 30 off leaves 70 %, or 140, still shown
            // 1.5 s after this hit and hidden by 2.1 s.
            Hit(zombie, 5, Player.gameObject);
            Commands.Run("wait 1.5");
            Assert.Equal(140, Find<RectTransform>("BarEnemyHealth").sizeDelta.x);
            Commands.Run("wait 0.6");
            Assert.DoesNotContain("EnemyHealthPanel", Commands.Run("show EnemyHealth"));

            // A hit from anything but the player does not show it.
            Hit(zombie, 5, null);
            // A hit with a null sender leaves the panel hidden.
            Assert.DoesNotContain("EnemyHealthPanel", Commands.Run("show EnemyHealth"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AWolfHearsThePlayerRunAndStopsShortOfThem()
        {
            NewGameWithControls();
            // The wolf stands 7 units west, inside the 8 units of running noise.
            CAIWolf wolf = Bring<CAIWolf>("Wolf", new Vector3(-7, 0, 0));
            // Running is noise 8: heard within 8.
            Commands.Run("tap ButtonWalk");
            // Tapping ButtonWalk switches the gait. The 0.8 s wait comes before the stick pushes
            // the player north for 0.3 s.
            Commands.Run("wait 0.8");
            Commands.Run("stick StickMove 0 1");
            Commands.Run("wait 0.3");
            Commands.Run("release StickMove");
            Assert.True(wolf.isAlarmed);
            Commands.Run("wait 2");
            // Two seconds later the wolf has stopped about 2.5 units short of the player, compared
            // to one decimal place.
            Assert.Equal(2.5f, Vector3.Distance(wolf.transform.position, Player.position), 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AtNightAWolfDoesNotSeeThePlayerRunningBehindAWall()
        {
            NewGameWithControls();
            Manager.dayNightCycle.currentDayTime = 22;
            GameObject wall = new GameObject("TestWall");
            wall.layer = LayerMask.NameToLayer("Obstacle");
            // The wall is 4 units west, between the player and the wolf, and 12 wide along z so
            // the player's run north stays behind it.
            wall.transform.position = Player.position + new Vector3(-4, 0, 0);
            wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 3, 12);
            CAIWolf wolf = Bring<CAIWolf>("Wolf", new Vector3(-10, 0, 0));
            // Running is noise 8: out of hearing at 10, but loud enough for its wide cone at night.
            Commands.Run("tap ButtonWalk");
            Commands.Run("wait 0.8");
            Commands.Run("stick StickMove 0 1");
            Commands.Run("wait 0.6");
            Commands.Run("release StickMove");
            Commands.Run("wait 2");
            Assert.False(wolf.isAlarmed);
            // The wolf started 10 units away and must still be more than 8 off.
            Assert.True(Vector3.Distance(wolf.transform.position, Player.position) > 8);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AtNightAWolfBesideThePlayerBitesFor30()
        {
            NewGameWithControls();
            Manager.dayNightCycle.currentDayTime = 22;
            // At night a wolf 1.4 units off bites once within 2.6 s for 30, leaving the bar at 70.
            Bring<CAIWolf>("Wolf", new Vector3(-1.4f, 0, 0));
            Commands.Run("wait 2.6");
            Assert.Equal("- 30 HP", Find<Text>("TextDamage").text);
            Assert.Equal(70, HealthBar, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheWolfOnItsGroundRoamsToMeatAndEatsIt()
        {
            NewGameWithControls();
            CAIWolf wolf = WakeAt(new Vector3(43, 0, 100), "Wolf").GetComponent<CAIWolf>();
            GameObject meat = Object.Instantiate(Prefabs.Get("Meat"), wolf.transform.position + new Vector3(0, 0, 6), Quaternion.identity);
            // Up to 120 half-second waits, 60 s in all, until the wolf's Eat flag is set. The meat
            // lies 6 units north of it.
            for (int i = 0; i < 120 && !wolf.animController.GetBool("Eat"); i++)
            {
                Commands.Run("wait 0.5");
            }
            Assert.True(wolf.animController.GetBool("Eat"));
            Assert.True(Vector3.Distance(wolf.transform.position, meat.transform.position) < 3);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHitWolfShowsItsHealthIsStunnedAndAlarmsTheWolvesNear()
        {
            NewGameWithControls();
            CAIWolf wolf = Bring<CAIWolf>("Wolf", new Vector3(-8, 0, 0));
            CAIWolf other = Bring<CAIWolf>("Wolf", new Vector3(-28, 0, 0));
            Hit(wolf, 20, Player.gameObject);
            string shown = Commands.Run("show");
            Assert.Contains("TextEnemyName \"Волк\"", shown);
            Assert.Contains("FloatingText(Clone) \"- 20 hp\"", shown);
            // The enemy bar is 200 wide. 20 off a 60-health wolf leaves 40 of 60, about 133.33,
            // compared to two decimals.
            Assert.Equal(200 * 40 / 60f, Find<RectTransform>("BarEnemyHealth").sizeDelta.x, 2);
            Assert.True(wolf.stunStatusObject.activeSelf);
            Assert.True(other.isAlarmed);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AKilledWolfDropsMeatAndItsBodyStays()
        {
            NewGameWithControls();
            CAIWolf wolf = Bring<CAIWolf>("Wolf", new Vector3(-5, 0, 0));
            // 60 damage is all of a wolf's health.
            Hit(wolf, 60, Player.gameObject);
            Commands.Run("wait 0.1");
            Assert.True(wolf.animController.GetBool("Death"));
            Assert.False(wolf.GetComponent<Collider>().enabled);
            Assert.Contains("Meat(Clone)", Commands.Run("near 8"));
            Vector3 at = wolf.transform.position;
            // A killed zombie sinks and is removed, but the wolf's body is still there 8 s on, in
            // the same spot.
            Commands.Run("wait 8");
            Assert.True(wolf);
            Assert.Equal(at, wolf.transform.position);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void APigeonLandsPecksAndFliesOffWhenThePlayerWalksUp()
        {
            NewGameWithControls();
            CAIPigeon pigeon = LandedPigeon();
            // Once the pigeon has landed, up to 40 half-second waits, 20 s, for it to start
            // pecking.
            for (int i = 0; i < 40 && !pigeon.animController.GetBool("Eat"); i++)
            {
                Commands.Run("wait 0.5");
            }
            Assert.True(pigeon.animController.GetBool("Eat"));

            // The player walks west toward the pigeon, 10 units off. At about 4 units a second, as
            // the last test measures, 2 s brings them within a few units of it.
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait 2");
            Commands.Run("release StickMove");
            // Flying off first lifts the model above its root, and 1.2 s later the model is
            // hidden.
            Assert.True(pigeon.graphicModel.transform.localPosition.y > 0);
            Commands.Run("wait 1.2");
            Assert.False(pigeon.graphicModel.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AHitOnAPigeonsBodyScaresItOff()
        {
            NewGameWithControls();
            CAIPigeon pigeon = LandedPigeon();
            // The hit goes to the CDamageResender on the pigeon's model, not its root. Half a
            // second later the model is over 2 units up.
            Hit(pigeon.graphicModel.GetComponent<CDamageResender>(), 5, Player.gameObject);
            Commands.Run("wait 0.5");
            Assert.True(pigeon.graphicModel.transform.localPosition.y > 2);
            Commands.Run("wait 1.6");
            Assert.False(pigeon.graphicModel.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheDogFoundOnTheShoreFollowsThePlayer()
        {
            NewGameWithControls();
            // The call-pet button is checked before and after waking the dog: it only shows once
            // the dog has been found.
            Assert.DoesNotContain("ButtonCallPet", Commands.Run("show PlayerControls"));
            Transform dog = WakeAt(new Vector3(100, 0, 128), "Dog");
            Assert.Contains("ButtonCallPet", Commands.Run("show PlayerControls"));
            // Once back from its first wander, it runs after the player.
            Commands.Run("wait 6");
            // The player walks east for 2 s, about 8 units from x = 100.
            Commands.Run("stick StickMove 1 0");
            Commands.Run("wait 2");
            Commands.Run("release StickMove");
            Commands.Run("wait 2");
            // Two seconds after the player stops, the dog must be within 3.5 units and east of x =
            // 104, so it followed and did not just stay near its start.
            Assert.True(Vector3.Distance(dog.position, Player.position) < 3.5f);
            Assert.True(dog.position.x > 104);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheDogFetchesAnAppleToThePlayerAndBitesABoar()
        {
            NewGameWithControls();
            Transform dog = WakeAt(new Vector3(100, 0, 128), "Dog");
            // Back from its first wander, it runs for what lies near and takes it to the player.
            Commands.Run("wait 6");
            // The apple is dropped 6 units west of the dog, only after its first wander.
            GameObject apple = Object.Instantiate(Prefabs.Get("Apple"), dog.position + new Vector3(-6, 0, 0), Quaternion.identity);
            Commands.Run("wait 7");
            Assert.False(apple);
            // CountItems gives the backpack's total apples, so the 3 includes any the new game
            // started with, not only the fetched one.
            Assert.Equal(3, Manager.playerInventory.inventoryBackpack.CountItems(new BIItem { id = Catalogue.Apple }));

            CAISimple boar = Bring<CAISimple>("Boar", new Vector3(0, 0, -10));
            // Up to 20 half-second waits while the boar's health is still 30. A drop to 20 is one
            // bite of 10.
            for (int i = 0; i < 20 && boar.parameters.health == 30; i++)
            {
                Commands.Run("wait 0.5");
            }
            Assert.Equal(20, boar.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheDogCalledBackWhileRunningForAnAppleComesBackFirst()
        {
            NewGameWithControls();
            // The apple is placed before the dog wakes, about 8 units west of it, so it is there
            // at the dog's first look.
            GameObject apple = Object.Instantiate(Prefabs.Get("Apple"), new Vector3(92, 0, 130), Quaternion.identity);
            Transform dog = WakeAt(new Vector3(100, 0, 128), "Dog");
            // It sees the apple at its first tick and runs for it at the second.
            Commands.Run("wait 2.4");
            // The call comes once the dog is running for the apple. 1.6 s later it must be back
            // within 2.5 units of the player, with the apple left where it was.
            Commands.Run("tap ButtonCallPet");
            Commands.Run("wait 1.6");
            Assert.True(Vector3.Distance(dog.position, Player.position) < 2.5f);
            Assert.True(apple);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheDogWandersAroundWhileThePlayerStands()
        {
            NewGameWithControls();
            Transform dog = WakeAt(new Vector3(100, 0, 128), "Dog");
            Vector3 at = dog.position;
            Commands.Run("wait 2");
            // After 2 s the dog has moved, but by less than 11 units.
            Assert.NotEqual(at, dog.position);
            Assert.True(Vector3.Distance(at, dog.position) < 11);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheDogButtonCallsTheDogBackAtACatchUpRun()
        {
            NewGameWithControls();
            Transform dog = WakeAt(new Vector3(100, 0, 128), "Dog");
            // 1.2 s after waking, the dog is already on its way somewhere when it is called.
            Commands.Run("wait 1.2");
            // It runs on to where it was going, then back to the player.
            Commands.Run("tap ButtonCallPet");
            Commands.Run("wait 1.5");
            // Speed 10 is the catch-up run the call sets, checked 1.5 s after the tap.
            Assert.Equal(10, dog.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
            Commands.Run("wait 2");
            Assert.True(Vector3.Distance(dog.position, Player.position) < 2.5f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHunterFightsAZombieThatComesToHisCamp()
        {
            NewGameWithControls();
            CAINPC hunter = WakeAt(new Vector3(64, 0, 140), "Hunter").GetComponent<CAINPC>();
            // The zombie is made 6 units north of the hunter and turned to face south, toward him.
            CAIZombie zombie = Object.Instantiate(Prefabs.Get("Zombie"), hunter.transform.position + new Vector3(0, 0, 6), Quaternion.Euler(0, 180, 0)).GetComponent<CAIZombie>();
            Commands.Run("wait 1.1");
            // Within 1.1 s the hunter's speech shows one of his aggressive phrases, and his quest
            // dialogue is hidden.
            Assert.Contains(Find<Text>("HunterSpeechText").text, hunter.agressivePhrasesToSay);
            Assert.False(hunter.questDialogueObject.activeSelf);
            // Up to 20 half-second waits while the zombie's health is still the full 100.
            for (int i = 0; i < 20 && zombie.parameters.health == 100; i++)
            {
                Commands.Run("wait 0.5");
            }
            // One swing, for his attack damage of 20.
            Assert.Equal(80, zombie.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHunterCommentsOnThePlayerInFrontOfHim()
        {
            NewGameWithControls();
            Transform hunter = WakeAt(new Vector3(70, 0, 152), "Hunter");
            // His speech text is not shown before the first step. After 1.1 s it shows one of his
            // neutral phrases, with the player standing in front of him.
            Assert.DoesNotContain("HunterSpeechText", Commands.Run("show Hunter"));
            Commands.Run("wait 1.1");
            Assert.Contains(Find<Text>("HunterSpeechText").text, hunter.GetComponent<CAINPC>().neutralPhrasesToSay);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHunterHitByThePlayerShowsItAndHitsBack()
        {
            NewGameWithControls();
            CAINPC hunter = WakeAt(new Vector3(70, 0, 147.5f), "Hunter").GetComponent<CAINPC>();
            // A player hit shows his name on the enemy bar and the floating damage, and turns him
            // against the player at once.
            Hit(hunter, 10, Player.gameObject);
            string shown = Commands.Run("show");
            Assert.Contains("TextEnemyName \"Охотник\"", shown);
            Assert.Contains("FloatingText(Clone) \"- 10 hp\"", shown);
            Assert.True(hunter.isAlarmedAgainstPlayer);
            Assert.False(hunter.questDialogueObject.activeSelf);
            Commands.Run("wait 2.7");
            // By 2.7 s he has hit back once, for 20, leaving the bar at 80.
            Assert.Equal(80, HealthBar, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHunterStopsWhileThePlayerTalksToHim()
        {
            NewGameWithControls();
            CAINPC hunter = WakeAt(new Vector3(70, 0, 143), "Hunter").GetComponent<CAINPC>();
            Commands.Run("wait 1.2");
            // He is walking 1.2 s after waking, so the later standstill comes from the talk.
            Assert.True(hunter.GetComponent<Animator>().GetBool("IsMoving"));
            Commands.Run("tap HunterTalk");
            Commands.Run("wait 2");
            Assert.Contains("По ночам мертвецы приходят с запада.", Find<Text>("TextStory").text);
            Assert.True(hunter.isSpeaking);
            Vector3 at = hunter.transform.position;
            Commands.Run("wait 3");
            // He must not move for the 3 s the dialogue is open. Choosing the first option ends
            // his speaking at once.
            Assert.Equal(at, hunter.transform.position);
            Commands.Run("tap ButtonOption1");
            Assert.False(hunter.isSpeaking);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHunterRoamsAroundHisCamp()
        {
            NewGameWithControls();
            Transform hunter = WakeAt(new Vector3(70, 0, 140), "Hunter");
            Vector3 home = hunter.position;
            Commands.Run("wait 3");
            // Three seconds after waking, he has moved off his start but stays within 12 units of
            // it.
            Assert.NotEqual(home, hunter.position);
            Assert.True(Vector3.Distance(home, hunter.position) < 12);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AtNightAZombieComesForThePlayerFromTwentyUnitsAway()
        {
            NewGameWithControls();
            // It looks every 4 s, and spawns on one look in three at night.
            Transform spawner = GameObject.Find("EnemySpawner").transform;
            // Eight seconds of day, two of the spawner's looks, bring no zombie.
            Commands.Run("wait 8");
            Assert.Equal(0, spawner.childCount);

            Manager.dayNightCycle.currentDayTime = 22;
            // At night, up to 40 half-second waits, 20 s, for the first child to appear.
            for (int i = 0; i < 40 && spawner.childCount == 0; i++)
            {
                Commands.Run("wait 0.5");
            }
            CAIZombie zombie = spawner.GetChild(0).GetComponent<CAIZombie>();
            // The spawned zombie stands 18 to 20.5 units from the player, already alarmed against
            // them, and must reach within 2 units in 8 s.
            Assert.InRange(Vector3.Distance(zombie.transform.position, Player.position), 18, 20.5f);
            Assert.True(zombie.isAlarmedAgainstPlayer);
            Commands.Run("wait 8");
            Assert.True(Vector3.Distance(zombie.transform.position, Player.position) < 2);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheHordeCountsDownOnTheMapSpawnsNearThePlayerAndItsClearingHandsInTheQuest()
        {
            NewGameWithControls();
            // Quest 2 is the one the last assert expects to be complete once the horde is cleared.
            Manager.questDataBase.AddQuest(2);
            Transform horde = GameObject.Find("ZombieHorde").transform;
            // Each pair of ButtonMap taps opens the map for one show and closes it again.
            Commands.Run("tap ButtonMap");
            // The marker's countdown reads 59 at first, and its text is blank after 60 s.
            Assert.Contains("MarkerHordeText \"59\"", Commands.Run("show MapContent"));
            Commands.Run("tap ButtonMap");
            Commands.Run("wait 60");
            Commands.Run("tap ButtonMap");
            Assert.Contains("MarkerHordeText \"\"", Commands.Run("show MapContent"));
            Commands.Run("tap ButtonMap");

            // Across the lake, as the raft would bring the player.
            Player.position = horde.position + new Vector3(8, 0, 0);
            Commands.Run("wait 1");
            // The Unity bool check in the last Where drops objects without a CAIZombie. Exactly 3
            // must be active, all within 4.5 units of the horde's spot.
            CAIZombie[] zombies = EngineHost.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<CAIZombie>()).Where(z => z).ToArray();
            Assert.Equal(3, zombies.Length);
            Assert.All(zombies, z => Assert.True(Vector3.Distance(z.transform.position, horde.position) < 4.5f));
            Assert.All(zombies, z => Assert.True(z.neverLooseTarget && z.isAlarmedAgainstPlayer));

            foreach (CAIZombie zombie in zombies)
            {
                // A hit of 100 each kills all three.
                Hit(zombie, 100, Player.gameObject);
            }
            Commands.Run("wait 1.1");
            // 1.1 s after the kills, quest 2 is complete and the ZombieHorde object is gone.
            Assert.True(Manager.questDataBase.IsQuestComplete(2));
            Assert.False(GameObject.Find("ZombieHorde"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheFloorSpikesLeaveALonePlayerAndStrikeAZombieAndThePlayerBoth()
        {
            NewGameWithControls();
            Transform spikes = GameObject.Find("FloorSpikes").transform;
            Transform blades = spikes.Find("FloorSpikesBlades");
            // The blades rest at local y = -0.5. With the player alone on them for 2 s they stay
            // down, and the bar stays at 100.
            Assert.Equal(-0.5f, blades.localPosition.y, 1);
            Player.position = spikes.position;
            Commands.Run("wait 2");
            Assert.Equal(-0.5f, blades.localPosition.y, 1);
            Assert.Equal(100, HealthBar, 1);

            // Another body on them and they strike everything there.
            CAIZombie zombie = Object.Instantiate(Prefabs.Get("Zombie"), spikes.position + new Vector3(0.5f, 0, 0), Quaternion.identity).GetComponent<CAIZombie>();
            Commands.Run("wait 1.3");
            // Within 1.3 s the blades are up at 0 and both have taken 25: the zombie from 100 to
            // 75 and the player's bar from 100 to 75.
            Assert.Equal(0, blades.localPosition.y, 1);
            Assert.Equal(75, zombie.parameters.health);
            Assert.Equal(75, HealthBar, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void OnTheZombiesGroundTheTensionMusicRisesAndTheFogLifts()
        {
            NewGameWithControls();
            // Fog is switched on first so the test can see it lift.
            RenderSettings.fog = true;
            // No zombie is awake before the player reaches its ground.
            Assert.False(GameObject.Find("Zombie"));
            WakeAt(new Vector3(84, 0, 128), "Zombie");
            // One spotted enemy over 3 s at once, 22 more after 2 s.
            Commands.Run("wait 1.5");
            // 1.5 s in, the value is about halfway to one, and the fog is still on.
            Assert.InRange(Manager.dayNightCycle.spottedEnemies, 0.4f, 0.6f);
            Assert.True(RenderSettings.fog);
            Commands.Run("wait 3.6");
            // 5.1 s in all, the value has reached 22 to 24 and the fog is off.
            Assert.InRange(Manager.dayNightCycle.spottedEnemies, 22, 24);
            Assert.False(RenderSettings.fog);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheTensionSpotAddsToTheZombiesAlreadyAfterThePlayer()
        {
            NewGameWithControls();
            // This zombie is set on the player 10 units off, and after 3.1 s the value is about 1.
            Bring<CAIZombie>("Zombie", new Vector3(-10, 0, 0)).ForceTarget(Player.gameObject);
            Commands.Run("wait 3.1");
            Assert.InRange(Manager.dayNightCycle.spottedEnemies, 0.9f, 1.1f);
            WakeAt(new Vector3(84, 0, 128), "Zombie");
            Commands.Run("wait 1.5");
            // Waking the ground zombie then adds about 0.5 in 1.5 s, the same start as in the test
            // before, for about 1.5 in all.
            Assert.InRange(Manager.dayNightCycle.spottedEnemies, 1.4f, 1.6f);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AfterThePlayerDiesAtNightTheZombiesStillComingRaiseNoErrors()
        {
            NewGameWithControls();
            Manager.dayNightCycle.currentDayTime = 22;
            // Health set to 10 and a hit of 20 with no sender kill the player. 5 s later the
            // player object is inactive.
            Manager.playerStats.parameters.healthCurrent = 10;
            Player.gameObject.SendMessage("TakeDamage", new CDamage(20));
            Commands.Run("wait 5");
            Assert.False(Player.gameObject.activeSelf);
            // The spawner looks every 4 s and spawns on one look in three.
            Transform spawner = GameObject.Find("EnemySpawner").transform;
            // Up to 20 s for a second spawn. After 2 more seconds there must be exactly 2
            // children, no third.
            for (int i = 0; i < 40 && spawner.childCount < 2; i++)
            {
                Commands.Run("wait 0.5");
            }
            Commands.Run("wait 2");
            Assert.Equal(2, spawner.childCount);
            // (The spawner's "I heard something" line finds the dead player's bubble inactive.)
            Assert.DoesNotContain(EngineHost.Errors, e => e.Contains("Exception"));
        }

        // The old controller the dog hands its finds to never walks or turns the player itself.
        [Fact]
        public void ThePlayerWalksAtWalkSpeedWithTheDogsHelperOnBoard()
        {
            NewGameWithControls();
            Vector3 at = Player.position;
            // One second of the stick pushed west must move the player 3.9 to 4.2 units, about 4 a
            // second.
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait 1");
            Commands.Run("release StickMove");
            Assert.InRange(Vector3.Distance(at, Player.position), 3.9f, 4.2f);
            // The rotation stays at identity even though the player walked west.
            Assert.Equal(Quaternion.identity, Player.rotation);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
