// The player: movement and interaction, inventory with its item stores, stats, footsteps, the
// PlayerWatch trigger, hands, speech bubble; the build marker and the world buttons it taps.
using UnityEngine;

namespace Start
{
    public static class PlayerBuilder
    {
        /// <summary>
        /// Slot counts for the player's item stores. Each one becomes the length of a store's
        /// default contents array, so changing a value here resizes that store.
        /// </summary>
        public const int BackpackSlots = 20;
        public const int QuickbarSlots = 6;
        public const int RecipeSlots = 16;
        public const int QuestSlots = 8;
        public const int RewardSlots = 4;

        /// <summary>
        /// Creates the player's root object and fills its components and child objects, then
        /// registers them on gm. PlayerCanvas.Build reads gm.playerObject, gm.playerInteraction,
        /// gm.playerInventory and gm.playerStats, so this method must run before it.
        /// </summary>
        public static GameObject Build(CGameManager gm, BIItemCollection collection)
        {
            GameObject player = new GameObject("Player");
            player.tag = "Player";
            // NameToLayer returns -1 for an unknown name, so the Attackable layer must exist in
            // the project's layer settings.
            player.layer = LayerMask.NameToLayer("Attackable");
            player.AddComponent<Rigidbody>();
            CapsuleCollider body = player.AddComponent<CapsuleCollider>();
            // A default capsule is 2 units tall. Raising its center by 1 puts its bottom at the
            // object's origin, at the player's feet.
            body.center = new Vector3(0, 1, 0);
            Animator animator = player.AddComponent<Animator>();

            GameObject model = Prefabs.Model(player.transform, "PlayerModel");
            // The hand is parented to the model, not to the root, so it turns with the model. The
            // inventory keeps it as RHand.
            GameObject hand = new GameObject("RightHand");
            hand.transform.SetParent(model.transform, false);
            hand.transform.localPosition = new Vector3(0.4f, 1, 0.2f);
            // The paddle starts hidden. The inventory holds it as veslo.
            GameObject paddle = Prefabs.Model(model.transform, "Paddle");
            paddle.SetActive(false);

            // Chests, rafts and speech zones react to this trigger; the player's Rigidbody carries it.
            GameObject watch = new GameObject("PlayerWatch");
            watch.transform.SetParent(player.transform, false);
            // Unity throws when it is given a tag that is not defined, so PlayerWatch must exist
            // in the project's tags.
            watch.tag = "PlayerWatch";
            // Raycasts skip the Ignore Raycast layer by default, so this sphere does not block
            // them.
            watch.layer = LayerMask.NameToLayer("Ignore Raycast");
            SphereCollider watchArea = watch.AddComponent<SphereCollider>();
            watchArea.isTrigger = true;
            // With radius 1 and its center 1 unit up, the sphere reaches from the feet to 2 units
            // high, matching the capsule.
            watchArea.radius = 1;
            watchArea.center = new Vector3(0, 1, 0);

            // The charge arrow shows only while aiming.
            GameObject arrow = new GameObject("AttackArrow");
            arrow.transform.SetParent(player.transform, false);
            ArrowGrower grower = arrow.AddComponent<ArrowGrower>();
            arrow.SetActive(false);

            ZPlayerInteraction interaction = player.AddComponent<ZPlayerInteraction>();
            // The canvas shows spriteWalk on the walk button first, which matches this starting
            // movement type.
            interaction.movementType = CPlayerMovementType.walk;
            interaction.graphicModel = model;
            interaction.animationController = animator;
            interaction.AttackArrowObject = grower;
            // Three separate slash particle systems sit at the model's origin, one for each slash
            // field.
            interaction.particleSystemSlash01 = Effect(model.transform, "Slash1");
            interaction.particleSystemSlash02 = Effect(model.transform, "Slash2");
            interaction.particleSystemSlash03 = Effect(model.transform, "Slash3");
            interaction.attackHeight = new Vector3(0, 1, 0);
            interaction.colorCollectedItemMessage = Color.white;
            // Resources.Load returns null when no sprite of that name exists under a Resources
            // folder.
            interaction.spriteWalk = Resources.Load<Sprite>("button_walk");
            interaction.spriteRun = Resources.Load<Sprite>("button_run");
            interaction.spriteCroach = Resources.Load<Sprite>("button_crouch");

            CPlayerInventory inventory = player.AddComponent<CPlayerInventory>();
            inventory.collection = collection;
            inventory.RHand = hand;
            inventory.veslo = paddle;
            // StartContents fills 20 backpack slots, putting 2 of Catalogue.Apple in the first and
            // 1 of Catalogue.Flask in the second.
            inventory.inventoryBackpack = Store(player, "InventoryBackpack", collection, "Рюкзак", StartContents(BackpackSlots, new[] { Catalogue.Apple, 2, Catalogue.Flask, 1 }));
            inventory.inventoryQuickbar = Store(player, "InventoryQuickbar", collection, "Быстрые слоты", Prefabs.EmptySlots(QuickbarSlots));
            // The tool store has exactly one slot.
            inventory.inventoryQuickbarTool = Store(player, "InventoryTool", collection, "Инструмент", Prefabs.EmptySlots(1));
            inventory.inventoryQuest = Store(player, "InventoryQuest", collection, "Квестовые предметы", Prefabs.EmptySlots(QuestSlots));
            inventory.inventoryRecepies = Store(player, "InventoryRecipes", collection, "Рецепты", Recipes());
            inventory.inventoryReward = Store(player, "InventoryReward", collection, "Награда", Prefabs.EmptySlots(RewardSlots));
            // Quest items picked into the backpack go to their own store.
            inventory.inventoryBackpack.questItemsContainer = inventory.inventoryQuest;
            inventory.inventoryQuickbar.questItemsContainer = inventory.inventoryQuest;
            // The marker is created without a parent, so it is a root object in the scene and does
            // not follow the player.
            inventory.buildingMarkerObject = BuildMarker();

            CPlayerStats stats = player.AddComponent<CPlayerStats>();
            stats.playerModelRenderer = model.GetComponent<Renderer>();
            stats.floatingTextColorHealth = Color.red;
            stats.floatingTextColorHeal = Color.green;

            // One step sound per land type; on water (0) CWorld puts the player back on land.
            ZPlayerFootsteps footsteps = player.AddComponent<ZPlayerFootsteps>();
            footsteps.surfaceSounds.Add(new ZPlayerFootstepsStructure { surface = 0.25f, FMODEvent_footstep_sound = "" });
            footsteps.surfaceSounds.Add(new ZPlayerFootstepsStructure { surface = 0.5f, FMODEvent_footstep_sound = "" });
            footsteps.surfaceSounds.Add(new ZPlayerFootstepsStructure { surface = 0.75f, FMODEvent_footstep_sound = "" });
            footsteps.surfaceSounds.Add(new ZPlayerFootstepsStructure { surface = 1f, FMODEvent_footstep_sound = "" });

            // These assignments come last so the canvas builder finds every player component in
            // place.
            gm.playerObject = player;
            gm.playerInteraction = interaction;
            gm.playerInventory = inventory;
            gm.playerStats = stats;
            gm.speechPlayer = Speech(player);
            // The world buttons are root objects that start inactive. The open and pick-lock
            // buttons report to the player; the use button gets no report target here.
            gm.openLockReporterButton = WorldButton("openChest", player);
            gm.pickLockReporterButton = WorldButton("picklockChest", player);
            gm.useReporterButton = WorldButton("ButtonUse", null);
            return player;
        }

        /// <summary>
        /// Passing typeof(ParticleSystem) to the constructor adds the component when the object is
        /// created. GetComponent only fetches it. SetParent with false keeps a zero local offset
        /// from the model.
        /// </summary>
        static ParticleSystem Effect(Transform parent, string name)
        {
            GameObject effect = new GameObject(name, typeof(ParticleSystem));
            effect.transform.SetParent(parent, false);
            return effect.GetComponent<ParticleSystem>();
        }

        // An item store of the player; its slot count is the length of its default contents.
        static BITemContainer Store(GameObject player, string name, BIItemCollection collection, string title, BIITemShort[] contents)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(player.transform, false);
            BITemContainer store = go.AddComponent<BITemContainer>();
            store.Collection = collection;
            store.nameContainer = title;
            store.DefaultContentIDs = contents;
            return store;
        }

        // Empty slots with the first ones filled from id, count pairs.
        static BIITemShort[] StartContents(int slots, int[] idCounts)
        {
            BIITemShort[] contents = Prefabs.EmptySlots(slots);
            for (int i = 0; i < idCounts.Length / 2; i++)
            {
                contents[i].id = idCounts[i * 2];
                contents[i].count = idCounts[i * 2 + 1];
            }
            return contents;
        }

        /// <summary>
        /// Puts one of each Catalogue.StartRecipes entry into the leading slots of 16. The
        /// remaining slots stay empty. That list must have no more than RecipeSlots entries.
        /// </summary>
        static BIITemShort[] Recipes()
        {
            BIITemShort[] contents = Prefabs.EmptySlots(RecipeSlots);
            for (int i = 0; i < Catalogue.StartRecipes.Length; i++)
            {
                contents[i].id = Catalogue.StartRecipes[i];
                contents[i].count = 1;
            }
            return contents;
        }

        // The building ghost; the selected building's preview goes under its content.
        static GameObject BuildMarker()
        {
            GameObject marker = new GameObject("BuildMarker");
            GameObject content = new GameObject("BuildMarkerContent");
            content.transform.SetParent(marker.transform, false);
            marker.AddComponent<CDraggableBuildMarker>().contentTransform = content.transform;
            return marker;
        }

        // The player's speech bubble over the head, facing the camera.
        static CSpeech Speech(GameObject player)
        {
            GameObject bubble = new GameObject("SpeechBubble");
            bubble.transform.SetParent(player.transform, false);
            // 2.5 units above the player's origin, which is above the 2-unit-tall capsule.
            bubble.transform.localPosition = new Vector3(0, 2.5f, 0);
            CSpeech speech = bubble.AddComponent<CSpeech>();
            speech.lookAtCam = true;
            // The cloud stays inactive until speech is shown. It carries a RectTransform so the
            // text can be laid out in it.
            speech.speechController = new GameObject("SpeechCloud", typeof(RectTransform));
            speech.speechController.transform.SetParent(bubble.transform, false);
            speech.speechText = Ui.Text(speech.speechController.transform, "SpeechText");
            speech.speechController.SetActive(false);
            return speech;
        }

        // A button in the world (tapped on the Clickable layer): its name is the command it reports.
        static CClickReporter WorldButton(string name, GameObject reportTo)
        {
            GameObject button = new GameObject(name);
            button.layer = LayerMask.NameToLayer("Clickable");
            BoxCollider box = button.AddComponent<BoxCollider>();
            // A 0.8-unit cube is the tap target. The object starts inactive and is shown only when
            // needed.
            box.size = new Vector3(0.8f, 0.8f, 0.8f);
            CClickReporter reporter = button.AddComponent<CClickReporter>();
            reporter.reportTo = reportTo;
            button.SetActive(false);
            return reporter;
        }
    }
}
