/*
 * Drives combat and survival from a new game, using the stick and buttons to aim, charge, crouch,
 * switch weapons and fire. The tests then read back zombie health, the floating damage text, the
 * player's bars, the speech line and the save file. Zombie is looked up by name on each access, so
 * it finds whatever clone NewGameBesideTheZombie spawned. The gun tests first run PickUpThePistol,
 * because the pistol and its single round are only gained by walking to them and pressing pick.
 * The waits after each action let hits, flashes and stat ticks land before the asserts read their
 * results.
 */
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
    // Melee, backstab, the pistol, the player's health, hunger, thirst and death, from a new game
    // with a zombie to the player's left (west) and the shore's pistol and round a step south-east.
    public class FightingTests : GameSceneTest
    {
        static CAIZombie Zombie
        {
            get { return Find<CAIZombie>("Zombie(Clone)"); }
        }

        // A new game with the zombie to the player's left.
        static void NewGameBesideTheZombie()
        {
            NewGameWithControls();
            // Resources.Load fetches the zombie prefab by name; the offset (-2.5, 0, -0.5) puts it
            // close enough for the bare-hand attacks below to reach it.
            Object.Instantiate(Resources.Load<GameObject>("Zombie")).transform.position = Player.position + new Vector3(-2.5f, 0, -0.5f);
        }

        static CPlayerStats Stats
        {
            get { return Manager.playerStats; }
        }

        // The stick pushed this way turns the player west, to the zombie.
        const string AimWest = "stick StickAttack -0.7 -0.7";

        static BIItem Round
        {
            // A fresh one-count ammo item is built on each access and used as the template for
            // CheckIfHasItem and PutItem.
            get { return new BIItem(Manager.objectsCollection.GetItemById(Catalogue.Ammo)) { count = 1 }; }
        }

        // Crouched (quiet), a step south-east and the pick button: the pistol in hand, the round
        // in the backpack.
        static void PickUpThePistol()
        {
            Commands.Run("tap ButtonWalk");
            // Two taps on ButtonWalk cycle the movement mode to crouch, as the sprite check in the
            // backstab test confirms.
            Commands.Run("tap ButtonWalk");
            Commands.Run("stick StickMove 1 -1");
            Commands.Run("wait 0.6");
            // A 0.6 s push down and to the right carries the crouched player to the shore's pistol
            // before the pick button is pressed.
            Commands.Run("release StickMove");
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.1");
        }

        [Fact]
        public void AChargedHitDoesMoreThanATapOfTheAttackButton()
        {
            NewGameBesideTheZombie();
            // Aimed at the zombie: bare hands fill the arrow at once, twice their 8.
            Commands.Run(AimWest);
            Commands.Run("wait 0.5");
            // The aiming arrow exists while the attack stick is held.
            Assert.True(GameObject.Find("AttackArrow"));
            Commands.Run("release StickAttack");
            Commands.Run("wait 0.6");
            // The zombie starts at 100, and the charged hit's 16 leaves 84.
            Assert.Equal(84, Zombie.parameters.health);
            Assert.Contains("FloatingText(Clone) \"- 16 hp\"", Commands.Run("show"));

            Commands.Run("tap StickAttack");
            Commands.Run("wait 0.6");
            // A plain tap deals the base 8, taking it from 84 to 76.
            Assert.Equal(76, Zombie.parameters.health);
            Assert.Contains("\"- 8 hp\"", Commands.Run("show"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ACrouchedHitOnAnUnawareZombieDoesFourTimesTheDamage()
        {
            NewGameBesideTheZombie();
            Commands.Run("tap ButtonWalk");
            Commands.Run("tap ButtonWalk");
            Assert.Equal("button_crouch", Find<Image>("ButtonWalk").sprite.name);
            // A quiet step toward it turns the player.
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait 0.1");
            Commands.Run("release StickMove");
            Commands.Run("tap StickAttack");
            Commands.Run("wait 1.1");
            // 100 - 40 = 60: four times the plain 10 that the next hit takes off.
            Assert.Equal(60, Zombie.parameters.health);

            // Now it is alarmed: the plain 10.
            Commands.Run("tap StickAttack");
            Commands.Run("wait 1.1");
            Assert.Equal(50, Zombie.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ACrouchedHitDoesNotReachAZombieBehindAWall()
        {
            NewGameBesideTheZombie();
            Commands.Run("tap ButtonWalk");
            Commands.Run("tap ButtonWalk");
            Commands.Run("stick StickMove -1 0");
            Commands.Run("wait 0.1");
            Commands.Run("release StickMove");
            // A workbench stands between the player and the zombie.
            Object.Instantiate(Prefabs.Get("Workbench"), Player.position + new Vector3(-2.6f, 0, -0.55f), Quaternion.identity);
            Commands.Run("tap StickAttack");
            Commands.Run("wait 1.1");
            // Health is still at the full 100, so the crouched hit was blocked.
            Assert.Equal(100, Zombie.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void APistolShotUsesARoundAndHurtsWhatItHitsThenItIsOutOfAmmo()
        {
            NewGameBesideTheZombie();
            PickUpThePistol();
            // The pistol hand object appears only after the pistol is picked up.
            Assert.True(GameObject.Find("PistolHand(Clone)"));
            BITemContainer backpack = Manager.playerInventory.inventoryBackpack;
            Assert.True(backpack.CheckIfHasItem(Round));

            Commands.Run(AimWest);
            // Aimed and released at once, the pistol fires without any charge.
            Commands.Run("release StickAttack");
            Commands.Run("wait 0.6");
            // 100 - 40 = 60, and the floating text shows the same 40.
            Assert.Equal(60, Zombie.parameters.health);
            Assert.Contains("\"- 40 hp\"", Commands.Run("show"));
            Assert.False(backpack.CheckIfHasItem(Round));
            // No bullet object is left in the scene once the shot has resolved.
            Assert.Null(GameObject.Find("Bullet(Clone)"));

            // The extra 1.5 s puts the next tap well after the first shot, so the empty-gun line
            // comes from the lack of ammo.
            Commands.Run("wait 1.5");
            Commands.Run("tap StickAttack");
            Commands.Run("wait 0.5");
            // The exact string, spaces included, goes to the speech text, and the zombie stays at
            // 60.
            Assert.Equal(" ПАТРОНОВ НЕТ ", Find<Text>("SpeechText").text);
            Assert.Equal(60, Zombie.parameters.health);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AShotThatMissesStillAlarmsTheZombie()
        {
            NewGameBesideTheZombie();
            PickUpThePistol();
            // Aimed east, away from it: the shot comes 0.2 s after the release, the alarm with
            // the end of the flash.
            Commands.Run("stick StickAttack 0.7 0.7");
            Commands.Run("release StickAttack");
            Commands.Run("wait 0.3");
            Assert.True(GameObject.Find("PistolFlash"));
            Assert.False(Zombie.isAlarmed);
            Commands.Run("wait 0.3");
            Assert.True(Zombie.isAlarmed);
            Assert.Equal(100, Zombie.parameters.health);
            // By 0.6 s the flash is gone, at the same moment the zombie became alarmed.
            Assert.Null(GameObject.Find("PistolFlash"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void AtNightTwoQuickShotsLeaveTheVignetteAsItWas()
        {
            NewGameWithControls();
            // The clock is set to 17.95 and run for 5 s so that the test plays at night, as its
            // name says, before the night intensity is sampled.
            Manager.dayNightCycle.currentDayTime = 17.95f;
            Commands.Run("wait 5");
            PickUpThePistol();
            BITemContainer backpack = Manager.playerInventory.inventoryBackpack;
            // A second round is added, so two shots can be fired.
            backpack.PutItem(Round);
            VignetteAndChromaticAberration vignette = Manager.playerCamera.GetComponent<VignetteAndChromaticAberration>();
            float night = vignette.intensity;

            // Held east on automatic fire: a second shot within the first one's flash.
            Commands.Run("tap ButtonWeapon");
            Commands.Run("stick StickAttack 0.7 0.7");
            Commands.Run("wait 0.2");
            Commands.Run("release StickAttack");
            // A shot's flash lowers the vignette intensity while it lasts.
            Assert.True(vignette.intensity < night);
            Commands.Run("wait 0.6");
            // Both rounds are spent.
            Assert.False(backpack.CheckIfHasItem(Round));
            // Within three decimals the intensity is back at the night value, so overlapping
            // flashes do not leave it lowered.
            Assert.Equal(night, vignette.intensity, 3);
        }

        [Fact]
        public void TheWeaponButtonCyclesMeleeAndTheGunTypes()
        {
            NewGameBesideTheZombie();
            ZPlayerInteraction interaction = Manager.playerInteraction;
            // The cycle goes melee, gunsimple, gunauto and back to melee, and each step also sets
            // the animator's weapon bool for that type.
            Commands.Run("tap ButtonWeapon");
            Assert.Equal(ZPlayerWeaponType.gunsimple, interaction.currentWeaponType);
            Assert.True(interaction.animationController.GetBool("Weapon_HandGun"));
            Commands.Run("tap ButtonWeapon");
            Assert.Equal(ZPlayerWeaponType.gunauto, interaction.currentWeaponType);
            Commands.Run("tap ButtonWeapon");
            Assert.Equal(ZPlayerWeaponType.melee, interaction.currentWeaponType);
            Assert.False(interaction.animationController.GetBool("Weapon_AutoGun"));
        }

        [Fact]
        public void AHitDrainsTheHealthBarOverTime()
        {
            NewGameBesideTheZombie();
            // SendMessage calls TakeDamage on the player's components with 20 damage attributed to
            // the zombie.
            Player.gameObject.SendMessage("TakeDamage", new CDamage(20, Zombie.gameObject));
            Commands.Run("wait 0.02");
            Assert.Equal("- 20 HP", Find<Text>("TextDamage").text);
            Assert.Contains("\"- 20 hp\"", Commands.Run("show"));
            // After one 0.02 s step the front bar is already at 80, while the damaged bar behind
            // it is still between 99 and 100.
            Assert.Equal(80, Stats.uiHealthBar.sizeDelta.x, 1);
            Assert.InRange(Stats.uiHealthBarDamaged.sizeDelta.x, 99, 100);
            Assert.Equal(CPlayerMovementType.run, Manager.playerInteraction.movementType);

            Commands.Run("wait 2.1");
            Assert.Equal(80, Stats.parameters.healthCurrent, 1);
            // By 2.1 s later the damaged bar has drained down to match the front bar at 80.
            Assert.Equal(80, Stats.uiHealthBarDamaged.sizeDelta.x, 1);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void HungerCostsHealthAndThePlayerSaysSo()
        {
            NewGameBesideTheZombie();
            // A second a tick: food 1, water 0.5.
            float food = Stats.parameters.foodCurrent;
            float water = Stats.parameters.waterCurrent;
            Commands.Run("wait 1");
            Assert.Equal(food - 1, Stats.parameters.foodCurrent);
            Assert.Equal(water - 0.5f, Stats.parameters.waterCurrent);
            // The food bar's width equals the food value, one unit of width per point.
            Assert.Equal(Stats.parameters.foodCurrent, Stats.uiFoodBar.sizeDelta.x);

            // A minute and a half on: the food is gone.
            Stats.parameters.foodCurrent = 1;
            // Starting from 1 food, the per-second tick empties it within the 9 s, after which
            // health drops and the speech line is set.
            Commands.Run("wait 9");
            Assert.True(Stats.parameters.healthCurrent < 100);
            Assert.Equal("Я ТАК И УМЕРЕТЬ МОГУ...", Find<Text>("SpeechText").text);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void EatingAnAppleRestoresFoodAndWater()
        {
            NewGameBesideTheZombie();
            // 20 s of ticks first drains about 20 food and 10 water, leaving room for the apple to
            // add its full amount.
            Commands.Run("wait 20");
            float food = Stats.parameters.foodCurrent;
            float water = Stats.parameters.waterCurrent;
            Commands.Run("tap ButtonInventory");
            // Backpack slot 0 holds the apples; after one is eaten its counter reads 1.
            Commands.Run("tap GridBackpack/0");
            Commands.Run("tap ButtonUseItem");
            // An apple: food 15, water 5 (less a second's fall if the stats ticked meanwhile).
            Assert.InRange(Stats.parameters.foodCurrent, food + 14, food + 15);
            Assert.InRange(Stats.parameters.waterCurrent, water + 4.5f, water + 5);
            Assert.Contains("CellCounter \"1\"", Commands.Run("show GridBackpack/0"));
        }

        [Fact]
        public void AtNoHealthThePlayerIsLockedTheSaveGoesAndTheDeathScreenFollows()
        {
            NewGameBesideTheZombie();
            // A quick save is made first, so the test can see death remove it.
            World.QuickSave();
            Assert.True(File.Exists(SavePath));
            // 10 health against a 20-point hit takes the player to zero or below.
            Stats.parameters.healthCurrent = 10;
            Player.gameObject.SendMessage("TakeDamage", new CDamage(20, Zombie.gameObject));
            Commands.Run("wait 1.5");
            // Within 1.5 s of death the save file is gone.
            Assert.False(File.Exists(SavePath));

            // Actions are locked: the aimed attack that reaches the zombie does nothing.
            Commands.Run(AimWest);
            Commands.Run("wait 0.2");
            Commands.Run("release StickAttack");
            Commands.Run("wait 1");
            // The zombie is still at the full 100, so the locked attack did nothing.
            Assert.Equal(100, Zombie.parameters.health);
            Assert.DoesNotContain("PanelDeath", Commands.Run("show"));

            // The death panel is absent after 2.7 s of waits (1.5 + 0.2 + 1) and present after 4.7
            // s.
            Commands.Run("wait 2");
            // In the dump, the death text is indented under its panel on the next line.
            Assert.Contains("PanelDeath\n    TextDeath \"Вы погибли.\"", Commands.Run("show"));
            // The player object is deactivated once the death screen shows.
            Assert.False(Player.gameObject.activeSelf);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
