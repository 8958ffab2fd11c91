// The game scene's prefabs: item world and hand models, buildings and their previews, the world
// templates' trees, rocks, bushes and the monument, and the UI prefabs. Each is an asset (never
// awoken, only cloned) registered with Resources under the name the catalogue uses.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Prefabs
    {
        // Slots of a chest; its saved parameters keep as many.
        public const int ChestSlots = 8;
        public const int CampfireSlots = 4;

        public static void Build()
        {
            // Items lying in the world (CPickableItem).
            Pickup("Wood", Catalogue.Wood);
            Pickup("Stone", Catalogue.Stone);
            Pickup("Apple", Catalogue.Apple);
            Pickup("Flask", Catalogue.Flask);
            Pickup("Fish", Catalogue.Fish);
            Pickup("Axe", Catalogue.Axe);
            Pickup("Pickaxe", Catalogue.Pickaxe);
            Pickup("Knife", Catalogue.Knife);
            Pickup("Pistol", Catalogue.Pistol);
            Pickup("Ammo", Catalogue.Ammo);
            Pickup("Torch", Catalogue.Torch);
            Pickup("Lockpick", Catalogue.Lockpick);
            // A note lying in the world carries its text (CPickableItem.GetItem gives it to the item).
            Pickup("Note", Catalogue.Note).parameters.textNote = Catalogue.NoteText;
            Pickup("Amulet", Catalogue.Amulet);
            Pickup("CampfireItem", Catalogue.Campfire);
            Pickup("ChestItem", Catalogue.Chest);
            Pickup("WorkbenchItem", Catalogue.Workbench);
            Pickup("SpikeWallItem", Catalogue.SpikeWall);

            // Models put into the right hand for the selected quickbar item.
            foreach (string hand in new[] { "AxeHand", "PickaxeHand", "KnifeHand", "PistolHand", "TorchHand" })
            {
                Register(new GameObject(hand, typeof(MeshFilter), typeof(MeshRenderer)));
            }

            Campfire();
            Chest();
            Workbench();
            SpikeWall();
            // Shown under the build marker for the selected building.
            foreach (string preview in new[] { "CampfirePreview", "ChestPreview", "WorkbenchPreview", "SpikeWallPreview" })
            {
                Register(new GameObject(preview, typeof(MeshFilter), typeof(MeshRenderer)));
            }

            Gatherable("Tree", Catalogue.Wood, EBIItemGatheringGroup.Axe, 3);
            Gatherable("Rock", Catalogue.Stone, EBIItemGatheringGroup.Pickaxe, 4);
            Bush();
            Ruins();

            Cell();
            QuestRow();
            FloatingTextPrefab();
            foreach (string marker in new[] { "MarkerWaypoint", "MarkerPlayer", "MarkerMonument" })
            {
                MapMarker(marker);
            }
        }

        // A registered prefab by name; a missing one is a mistake in the builders.
        public static GameObject Get(string name)
        {
            GameObject prefab = Resources.Load<GameObject>(name);
            if (!prefab)
            {
                throw new System.ArgumentException("no prefab registered as " + name);
            }
            return prefab;
        }

        static GameObject Register(GameObject root)
        {
            EngineHost.MakePrefab(root);
            Resources.Register(root.name, root);
            return root;
        }

        public static GameObject Model(Transform parent, string name)
        {
            GameObject model = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            model.transform.SetParent(parent, false);
            model.layer = parent.gameObject.layer;
            return model;
        }

        static int Layer(string name)
        {
            return LayerMask.NameToLayer(name);
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        public static CPickableItem Pickup(string name, int itemId)
        {
            GameObject root = new GameObject(name);
            root.tag = "PickableItem";
            root.layer = Layer("PickableItems");
            Box(root, new Vector3(0, 0.25f, 0), new Vector3(0.6f, 0.5f, 0.6f));
            CPickableItem pickable = root.AddComponent<CPickableItem>();
            pickable.itemId = itemId;
            pickable.itemCount = 1;
            pickable.graphicObject = Model(root.transform, name + "Model");
            Register(root);
            return pickable;
        }

        // Player-built objects carry the BuildableItem tag (builder-mode tint, container facing).
        static GameObject Building(string name, string layer)
        {
            GameObject root = new GameObject(name);
            root.tag = "BuildableItem";
            root.layer = Layer(layer);
            return root;
        }

        // A container the player walks up to: a trigger around it, a solid body on Building.
        static GameObject ContainerBody(GameObject root, int slots, string containerName)
        {
            Box(root, new Vector3(0, 1, 0), new Vector3(4, 2, 4), true);
            GameObject model = Model(root.transform, root.name + "Model");
            model.layer = Layer("Building");
            Box(model, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1));
            BITemContainer container = root.AddComponent<BITemContainer>();
            container.nameContainer = containerName;
            container.DefaultContentIDs = EmptySlots(slots);
            return model;
        }

        public static BIITemShort[] EmptySlots(int count)
        {
            BIITemShort[] slots = new BIITemShort[count];
            for (int i = 0; i < count; i++)
            {
                slots[i] = new BIITemShort();
            }
            return slots;
        }

        static void Chest()
        {
            GameObject root = Building("Chest", "InteractiveContainers");
            GameObject model = ContainerBody(root, ChestSlots, "Сундук");
            CChestContainer chest = root.AddComponent<CChestContainer>();
            chest.parameters.ItemsContentById = EmptySlots(ChestSlots);
            chest.selectionObjects.Add(model);
            chest.shiftButtonsPos = new Vector3(0, 2, 0);
            Register(root);
        }

        static void Campfire()
        {
            GameObject root = Building("Campfire", "InteractiveContainers");
            ContainerBody(root, CampfireSlots, "Костёр");
            // The night vignette brightens near a collider on the Light layer.
            GameObject light = new GameObject("CampfireLight");
            light.transform.SetParent(root.transform, false);
            light.layer = Layer("Light");
            light.AddComponent<SphereCollider>().isTrigger = true;
            CCampFire fire = root.AddComponent<CCampFire>();
            fire.parameters.ItemsContentById = EmptySlots(CampfireSlots);
            fire.particlesFire = new GameObject("CampfireFlames", typeof(ParticleSystem));
            fire.particlesFire.transform.SetParent(root.transform, false);
            // Burns a piece of wood every 10 s.
            fire.fuel = new BIItem { id = Catalogue.Wood, count = 1 };
            fire.fuelBurnTimer = 10f;
            fire.shiftButtonsPos = new Vector3(0, 2, 0);
            Register(root);
        }

        // A building that takes damage and is mended for the items of its first content entry.
        static T Buildable<T>(string name, float health, int repairItemId, int repairCount) where T : CBuildableItem
        {
            GameObject root = Building(name, "Building");
            Box(root, new Vector3(0, 0.5f, 0), new Vector3(1.8f, 1, 1.8f));
            GameObject model = Model(root.transform, name + "Model");
            T buildable = root.AddComponent<T>();
            buildable.health = health;
            buildable.grapicObject = model;
            buildable.objectForShake = model;
            buildable.parameters.ItemsContentById = new[] { new BIITemShort { id = repairItemId, count = repairCount } };
            return buildable;
        }

        static void Workbench()
        {
            CBuildableItem bench = Buildable<CBuildableItem>("Workbench", 100, Catalogue.Wood, 5);
            // Workbench recipes craft while the player stands in this zone.
            GameObject zone = new GameObject("WorkbenchZone");
            zone.transform.SetParent(bench.transform, false);
            zone.layer = Layer("Ignore Raycast");
            SphereCollider area = zone.AddComponent<SphereCollider>();
            area.isTrigger = true;
            area.radius = 4;
            zone.AddComponent<CTechTrigger>().techType = EBIItemTechType.workbench;
            Register(bench.gameObject);
        }

        static void SpikeWall()
        {
            Register(Buildable<CBuildableSpikeWall>("SpikeWall", 60, Catalogue.Wood, 4).gameObject);
        }

        // A tree or rock: parameters.health chunks of resourceId, hit with the tool it needs.
        static void Gatherable(string name, int resourceId, EBIItemGatheringGroup tool, int chunks)
        {
            GameObject root = new GameObject(name);
            root.layer = Layer("Gatherable");
            Box(root, new Vector3(0, 1.5f, 0), new Vector3(1, 3, 1));
            GameObject shake = new GameObject(name + "Shake");
            shake.transform.SetParent(root.transform, false);
            CGatherableObject gatherable = root.AddComponent<CGatherableObject>();
            gatherable.resourceId = resourceId;
            gatherable.toolNeeded = tool;
            gatherable.parameters.health = chunks;
            gatherable.objectForShake = shake;
            gatherable.objectFullState = Model(shake.transform, name + "Full");
            gatherable.objectHarvestedState = Model(shake.transform, name + "Harvested");
            gatherable.objectHarvestedState.SetActive(false);
            Register(root);
        }

        // A bush gives its apples once when tapped.
        static void Bush()
        {
            GameObject root = new GameObject("Bush");
            root.layer = Layer("Clickable");
            Box(root, new Vector3(0, 0.5f, 0), new Vector3(1.2f, 1, 1.2f));
            CGatherableObjectSimple bush = root.AddComponent<CGatherableObjectSimple>();
            bush.parameters.health = 1;
            bush.objectForSpawn = Get("Apple");
            bush.spawnCount = 2;
            bush.graphicNormal = Model(root.transform, "BushFull");
            bush.graphicGathered = Model(root.transform, "BushPicked");
            bush.objectForShake = bush.graphicNormal;
            Register(root);
        }

        // The monument: ruins that take 3 x 3 land cells and turn them to sand.
        static void Ruins()
        {
            GameObject root = new GameObject("Ruins");
            CWorldObjectBase block = root.AddComponent<CWorldObjectBase>();
            block.surfaceBlockX = 3;
            block.surfaceBlockY = 3;
            block.surfaceBlock = true;
            block.searchForSurface = true;
            block.recoloring = true;
            block.recolorColor = 0.5f;
            Vector3[] walls = { new Vector3(-2, 0, 2), new Vector3(2, 0, 2), new Vector3(-2, 0, -2) };
            for (int i = 0; i < walls.Length; i++)
            {
                GameObject wall = Model(root.transform, "RuinsWall" + (i + 1));
                wall.layer = Layer("Obstacle");
                wall.transform.localPosition = walls[i];
                Box(wall, new Vector3(0, 1, 0), new Vector3(1.5f, 2, 0.5f));
            }
            Register(root);
        }

        static GameObject UiRoot(string name)
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            root.layer = Layer("UI");
            return root;
        }

        // A cell of every BI grid; BIUIItemContainer clones it and sets its item and indexes.
        static void Cell()
        {
            GameObject root = UiRoot("Cell");
            BIUICell cell = root.AddComponent<BIUICell>();
            cell.selectionImage = Ui.Image(root.transform, "CellSelection");
            cell.contentsImage = Ui.Image(root.transform, "CellContents");
            cell.counterText = Ui.Text(root.transform, "CellCounter");
            cell.healthBarImage = Ui.Image(root.transform, "CellDurability");
            cell.healthBarImage.gameObject.SetActive(false);
            cell.selectionOnSprite = Resources.Load<Sprite>("cell_selected");
            cell.selectionOffSprite = Resources.Load<Sprite>("cell");
            cell.defaultContentSprite = Resources.Load<Sprite>("cell_empty");
            cell.normalColor = Color.white;
            cell.highlightColor = Color.yellow;
            // Method groups, so each clone's entries call its own cell.
            EventTrigger trigger = root.AddComponent<EventTrigger>();
            AddEntry(trigger, EventTriggerType.BeginDrag, cell.BeginDrag);
            AddEntry(trigger, EventTriggerType.EndDrag, cell.EndDrag);
            AddEntry(trigger, EventTriggerType.Drop, cell.Drop);
            // A tap selects the cell.
            AddEntry(trigger, EventTriggerType.PointerClick, cell.Select);
            root.SetActive(false);
            Register(root);
        }

        static void AddEntry(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction call)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(call);
            trigger.triggers.Add(entry);
        }

        // A row of the quest journal; a tap shows the quest's text in the journal's info panel.
        static void QuestRow()
        {
            GameObject root = UiRoot("QuestRow");
            root.AddComponent<Image>();
            Button button = root.AddComponent<Button>();
            CUIQuestButton row = root.AddComponent<CUIQuestButton>();
            row.nameText = Ui.Text(root.transform, "QuestRowName");
            button.onClick.AddListener(row.ShowInfo);
            Register(root);
        }

        // FloatingTextController loads it by this name; it removes itself after its clip (1 s).
        static void FloatingTextPrefab()
        {
            GameObject root = UiRoot("FloatingText");
            Animator animator = root.AddComponent<Animator>();
            root.AddComponent<Text>();
            root.AddComponent<FloatingText>().animator = animator;
            Register(root);
        }

        // A map marker: an Image under the map, with a Text for CSimpleMarkerPlacer.
        static void MapMarker(string name)
        {
            GameObject root = UiRoot(name);
            root.AddComponent<Image>();
            root.AddComponent<Animator>();
            Ui.Text(root.transform, name + "Text");
            Register(root);
        }
    }
}
