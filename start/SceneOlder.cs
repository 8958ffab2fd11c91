// The game scene's part for the older parts (the list inventory, ZPlayerMovement, the ground-grid generators).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class SceneOlder
    {
        // The prototype island lies this far under the real one, out of the player's reach.
        const float Below = -100f;

        public static void Build(CGameManager gm)
        {
            ListInventory(gm);
            PlayerPrototype(gm);
            LevelPrototypes(gm);
        }

        // The older list inventory: two lists over CInventoryContainers, drag and drop between
        // them, the item and recipe information, the recipe list. A button on the controls opens it.
        static void ListInventory(CGameManager gm)
        {
            CPickableObjectsBase items = new GameObject("PICKABLE_OBJECTS").AddComponent<CPickableObjectsBase>();
            items.weapons.Add(Item("Axe", "Топор", 1, "Рубит деревья.", 3, 4));
            items.food.Add(Item("Apple", "Яблоко", 5, "Спелое яблоко."));
            items.resources.Add(Item("Wood", "Дерево", 10, "Бревно."));
            items.resources.Add(Item("Stone", "Камень", 10, "Грубый камень."));

            CRecipeBase recipes = new GameObject("RECIPE_BASE").AddComponent<CRecipeBase>();
            recipes.recipes = new List<CCraftingRecipe>
            {
                Recipe("Campfire", "Костёр", "Греет и готовит еду.", 5, 3),
                Recipe("Axe", "Топор", "Рубит деревья.", 2, 1)
            };

            // The stores fill as AddItem stacks: two 6-wood stacks make 10 and 2.
            CInventoryContainer backpack = Container(gm.playerObject, "OldBackpack", 8);
            string[] names = { "Дерево", "Дерево", "Камень", "Топор", "Яблоко" };
            int[] counts = { 6, 6, 3, 1, 2 };
            for (int i = 0; i < names.Length; i++)
            {
                backpack.AddItem(Take(items, names[i], counts[i]));
            }
            CInventoryContainer stash = Container(gm.playerObject, "OldStash", 4);
            stash.AddItem(Take(items, "Яблоко", 3));

            GameObject panel = Ui.Panel(gm.canvasPlayer.transform, "PanelListInventory", false);
            Transform p = panel.transform;
            GameObject cell = ListCell();
            GameObject slot = new GameObject("ListSlot", typeof(RectTransform), typeof(Image));
            EngineHost.MakePrefab(slot);
            CUIInventoryList backpackList = List(p, "ListBackpack", backpack, cell, slot);
            CUIInventoryList stashList = List(p, "ListStash", stash, cell, slot);
            backpackList.inventoryListsForDeselection = new List<CUIInventoryList> { stashList };
            stashList.inventoryListsForDeselection = new List<CUIInventoryList> { backpackList };

            CUIRecipeList recipeList = Ui.Panel(p, "ListRecipes").AddComponent<CUIRecipeList>();
            recipeList.uiPanel = Ui.Panel(recipeList.transform, "ListRecipesContent");
            recipeList.uiRecipeCellPrefab = RecipeCell();
            recipeList.cellsCount = recipes.recipes.Count;

            // One information panel for items and recipes, hidden until something is selected.
            CUIInventoryInformation info = Ui.Panel(p, "InfoList", false).AddComponent<CUIInventoryInformation>();
            info.uiItemDescriptionText = Ui.Text(info.transform, "InfoListText");
            backpackList.inventoryInformation = info;
            stashList.inventoryInformation = info;
            recipeList.inventoryInformation = info;

            // The ghost that follows a dragged stack.
            CUIDraggableItem drag = Ui.Panel(p, "ListDragGhost", false).AddComponent<CUIDraggableItem>();
            drag.imageMain = Ui.Image(drag.transform, "ListDragImage");
            backpackList.dragItem = drag;
            stashList.dragItem = drag;

            // The lists build their cells when first shown; then they show their stores.
            UnityAction toggle = () =>
            {
                panel.SetActive(!panel.activeSelf);
                if (!panel.activeSelf)
                {
                    return;
                }
                NameCells(backpackList.uiPanel.transform, "ListBackpackCell", "ListBackpackSlot");
                NameCells(stashList.uiPanel.transform, "ListStashCell", "ListStashSlot");
                NameCells(recipeList.uiPanel.transform, "RecipeCell", null);
                backpack.ConnectWithUI();
                backpack.UpdateUI();
                stash.ConnectWithUI();
                stash.UpdateUI();
                recipeList.UpdateCUI(recipes.recipes);
            };
            Ui.Button(p, "ButtonCloseListInventory", toggle, "Закрыть");
            Ui.Button(gm.playerControlUI.transform, "ButtonListInventory", toggle, "Список");
        }

        // key is the English name, by which the sprite is found; the older stores find items by name.
        static CInventoryItem Item(string key, string name, int stack, string description, float fight = 1, float gathering = 1)
        {
            return new CInventoryItem
            {
                itemName = name,
                maxStackSize = stack,
                itemDescription = description,
                damageFight = fight,
                damageGathering = gathering,
                sprite = Resources.Load<Sprite>("item_" + key.ToLowerInvariant())
            };
        }

        static CInventoryItem Take(CPickableObjectsBase items, string name, int count)
        {
            return new CInventoryItem(items.GetItemByName(name)) { itemCount = count };
        }

        static CCraftingRecipe Recipe(string key, string name, string description, int wood, int stone)
        {
            return new CCraftingRecipe
            {
                recipeName = name,
                textName = name,
                textDescription = description,
                sprite = Resources.Load<Sprite>("item_" + key.ToLowerInvariant()),
                ingredients = new List<CCraftingRecipeIngredient>
                {
                    new CCraftingRecipeIngredient { itemName = "Дерево", count = wood },
                    new CCraftingRecipeIngredient { itemName = "Камень", count = stone }
                }
            };
        }

        static CInventoryContainer Container(GameObject player, string name, int size)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(player.transform, false);
            CInventoryContainer container = go.AddComponent<CInventoryContainer>();
            container.sizeMax = size;
            return container;
        }

        // A list view: its cells go into the content; a drop on the view adds to its store.
        static CUIInventoryList List(Transform parent, string name, CInventoryContainer store, GameObject cell, GameObject slot)
        {
            Image view = Ui.Image(parent, name);
            view.rectTransform.sizeDelta = new Vector2(280, 140);
            CUIInventoryList list = view.gameObject.AddComponent<CUIInventoryList>();
            list.uiScrollView = view.gameObject;
            list.uiPanel = Ui.Image(view.transform, name + "Content").gameObject;
            list.uiItemBack = cell;
            list.uiItemBackground = slot;
            list.cellBackgroundSprite = Resources.Load<Sprite>("list_slot");
            list.cellsCount = store.sizeMax;
            Entry(view.gameObject.AddComponent<EventTrigger>(), EventTriggerType.Drop, list.Drop);
            store.ui_inventoryitemList = list;
            return list;
        }

        // A list cell: dragged, dropped on and tapped to select.
        static GameObject ListCell()
        {
            GameObject root = new GameObject("ListCell", typeof(RectTransform));
            CUIInventoryItem cell = root.AddComponent<CUIInventoryItem>();
            cell.backgroundImage = root.AddComponent<Image>();
            cell.mainImage = Ui.Image(root.transform, "ListCellItem");
            cell.foregroundImage = Ui.Image(root.transform, "ListCellFrame");
            cell.counterText = Ui.Text(root.transform, "ListCellCount");
            cell.spriteBackground = Resources.Load<Sprite>("list_cell");
            cell.spriteForeground = Resources.Load<Sprite>("list_cell_frame");
            cell.spriteSelectionForeground = Resources.Load<Sprite>("list_cell_selected");
            cell.spriteMainDefault = Resources.Load<Sprite>("list_cell_empty");
            EventTrigger trigger = root.AddComponent<EventTrigger>();
            Entry(trigger, EventTriggerType.BeginDrag, cell.StartDrag);
            Entry(trigger, EventTriggerType.EndDrag, cell.EndDrag);
            Entry(trigger, EventTriggerType.Drop, cell.Drop);
            Entry(trigger, EventTriggerType.PointerClick, cell.Select);
            return EngineHost.MakePrefab(root);
        }

        static GameObject RecipeCell()
        {
            GameObject root = new GameObject("RecipeCell", typeof(RectTransform));
            CUIRecipeItem cell = root.AddComponent<CUIRecipeItem>();
            cell.backgroundImage = root.AddComponent<Image>();
            cell.mainImage = Ui.Image(root.transform, "RecipeCellItem");
            cell.foregroundImage = Ui.Image(root.transform, "RecipeCellFrame");
            cell.spriteBackground = Resources.Load<Sprite>("list_cell");
            cell.spriteForeground = Resources.Load<Sprite>("list_cell_frame");
            cell.spriteSelectionForeground = Resources.Load<Sprite>("list_cell_selected");
            cell.spriteMainDefault = Resources.Load<Sprite>("list_cell_empty");
            Entry(root.AddComponent<EventTrigger>(), EventTriggerType.PointerClick, cell.Select);
            return EngineHost.MakePrefab(root);
        }

        // Method groups, so each clone's entries call its own component.
        static void Entry(EventTrigger trigger, EventTriggerType type, UnityAction call)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(call);
            trigger.triggers.Add(entry);
        }

        // The lists' cells are clones of one prefab; each gets a name of its own for tap and drag.
        static void NameCells(Transform content, string cellName, string slotName)
        {
            int cells = 0;
            int slots = 0;
            foreach (Transform child in content)
            {
                bool isCell = child.GetComponent<CUIInventoryItem>() || child.GetComponent<CUIRecipeItem>();
                child.name = isCell ? cellName + cells++ : slotName + slots++;
            }
        }

        // ZPlayerMovement's bare player: it walks and aims with the same sticks as the real player,
        // a little north of the island's centre; it is on Ignore Raycast and untagged, so taps,
        // attacks and trigger zones pass it by.
        static void PlayerPrototype(CGameManager gm)
        {
            float centre = GameScene.MapSize * GameScene.CellSize / 2;
            GameObject player = new GameObject("PlayerPrototype", typeof(Rigidbody));
            player.layer = LayerMask.NameToLayer("Ignore Raycast");
            player.transform.position = new Vector3(centre, 0, centre + 16);
            player.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            GameObject arrow = new GameObject("PrototypeArrow");
            arrow.transform.SetParent(player.transform, false);
            ZPlayerMovement movement = player.AddComponent<ZPlayerMovement>();
            movement.graphicModel = Prefabs.Model(player.transform, "PrototypeModel");
            movement.animationController = player.AddComponent<Animator>();
            movement.AttackArrowObject = arrow.AddComponent<ArrowGrower>();
            arrow.SetActive(false);
        }

        // MapObjectsPlacer and CLevelMeshGenerator build their levels when they wake. They draw on
        // the shared random numbers, so they wait for a button on the controls, after the island
        // is made.
        static void LevelPrototypes(CGameManager gm)
        {
            GameObject root = new GameObject("LEVEL_PROTOTYPES");
            root.SetActive(false);
            Ui.Button(gm.playerControlUI.transform, "ButtonLevelPrototypes", () => root.SetActive(true), "Прототипы");

            // The placer's island, its tiles and objects under the real one; the real island's size,
            // on cells of 2 as its border walls assume.
            GameObject map = new GameObject("MapPrototype", typeof(MeshRenderer));
            map.transform.SetParent(root.transform, false);
            MapGenerator generator = map.AddComponent<MapGenerator>();
            generator.mapSize = GameScene.MapSize;
            generator.isIsland = true;
            generator.colorsAllowedAtLT = new List<float> { 0.25f, 0.5f };
            MapObjectsPlacer placer = map.AddComponent<MapObjectsPlacer>();
            placer.cellGap = GameScene.CellSize;
            foreach (string tile in new[] { "TileGrass", "TileSand", "TileStone", "TileDirt" })
            {
                placer.surfaces.Add(Under(new GameObject(tile, typeof(MeshFilter), typeof(MeshRenderer))));
            }
            placer.gatherableObjects.Add(Gatherable("Tree", "TreePrototype", 0.25f));
            placer.gatherableObjects.Add(Gatherable("Rock", "RockPrototype", 0.5f));
            GameObject grass = Under(new GameObject("GrassPrototype", typeof(MeshFilter), typeof(MeshRenderer)));
            placer.nonInteractiveObjects.Add(grass.AddComponent<CSpawnableObject>());
            placer.borderMeshObject = new GameObject("MapPrototypeBorder", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            placer.borderMeshObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            placer.borderMeshObject.transform.SetParent(root.transform, false);
            placer.borderMeshObject.transform.position = new Vector3(0, Below, 0);

            // The ground grid puts its tiles at height 0 from the origin: the island's corner, in
            // the sea; a small grid of 2-unit cells with the placer's wall sizes.
            GameObject ground = new GameObject("GroundPrototype", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            ground.layer = LayerMask.NameToLayer("Ignore Raycast");
            ground.transform.SetParent(root.transform, false);
            CLevelMeshGenerator grid = ground.AddComponent<CLevelMeshGenerator>();
            grid.prefabGround = EngineHost.MakePrefab(new GameObject("GroundTile", typeof(MeshFilter), typeof(MeshRenderer)));
            grid.cellCount = 4;
            grid.cellSize = GameScene.CellSize;
            grid.cellSizeGap = 0.6f;
            grid.cellHeight = 5;
        }

        static GameObject Under(GameObject prefab)
        {
            prefab.transform.position = new Vector3(0, Below, 0);
            return EngineHost.MakePrefab(prefab);
        }

        // The game's tree or rock as the placer's resource, for one land type.
        static CGatherableObject Gatherable(string prefab, string name, float cellType)
        {
            GameObject copy = Under(Object.Instantiate(Prefabs.Get(prefab)));
            copy.name = name;
            CGatherableObject gatherable = copy.GetComponent<CGatherableObject>();
            gatherable.cellSpawnType = cellType;
            return gatherable;
        }
    }
}
