// CanvasPlayer: the HUD (bars, quickbar, sticks and buttons), the panels that CPlayerInventory and
// CGameManager open (inventory, craft, container, placement, map, quests, rewards, dialogue,
// note), the loading screen and the saving message, each button wired to its public method.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class PlayerCanvas
    {
        /// <summary>
        /// Needs the player objects that PlayerBuilder.Build registers, and also gm.dayNightCycle,
        /// gm.mapDrawer and gm.questDataBase, which the panel builders write into. Each sub-builder
        /// adds its panels under the same canvas root. The order of the calls sets sibling order,
        /// and with it draw order.
        /// </summary>
        public static void Build(CGameManager gm)
        {
            CPlayerInventory inventory = gm.playerInventory;
            ZPlayerInteraction interaction = gm.playerInteraction;
            GameObject player = gm.playerObject;

            GameObject canvas = Ui.Canvas("CanvasPlayer");
            canvas.AddComponent<MyUIHoverListener>();
            Transform root = canvas.transform;
            gm.canvasPlayer = canvas;

            // One drag ghost for every grid; awake at load, so it hides itself.
            BIUIDrag drag = Ui.Panel(root, "DragGhost").AddComponent<BIUIDrag>();
            drag.dragImage = Ui.Image(drag.transform, "DragImage");
            // One cell prefab serves every grid built below.
            GameObject cell = Prefabs.Get("Cell");

            // Stats: the health bar over its damaged-health back, food, water, the clock.
            GameObject stats = Ui.Panel(root, "PanelStats", false);
            gm.uiPanelStats = stats;
            // The damaged bar is created first. As the earlier sibling it is drawn underneath, so
            // the health bar covers it.
            gm.playerStats.uiHealthBarDamaged = Bar(stats.transform, "BarHealthDamaged");
            gm.playerStats.uiHealthBar = Bar(stats.transform, "BarHealth");
            gm.playerStats.uiFoodBar = Bar(stats.transform, "BarFood");
            gm.playerStats.uiWaterBar = Bar(stats.transform, "BarWater");
            gm.playerStats.StatsText = Ui.Text(stats.transform, "TextDamage");
            gm.dayNightCycle.text = Ui.Text(stats.transform, "TextClock");

            // The quickbar, its tool slot and the eat button (shown while food is selected).
            GameObject quickbar = Ui.Panel(root, "PanelQuickbar", false);
            gm.uiContainerQuickbar = quickbar;
            // The quickbar grid reports its selection to the player object.
            inventory.uiQuickbar = Grid(quickbar.transform, "Quickbar", inventory.inventoryQuickbar, cell, drag, player);
            // The store and its grid point at each other, so both directions are set.
            inventory.inventoryQuickbar.uiContainer = inventory.uiQuickbar;
            inventory.inventoryQuickbarTool.uiContainer = Grid(quickbar.transform, "QuickbarTool", inventory.inventoryQuickbarTool, cell, drag, player);
            Button eat = Ui.Button(quickbar.transform, "ButtonEat", null, "Съесть");
            // The button is created without an action. The listener is a lambda because
            // UseItemInQuickslot takes the button's RectTransform.
            eat.onClick.AddListener(() => inventory.UseItemInQuickslot(Rect(eat)));
            eat.gameObject.SetActive(false);
            gm.uiButtonEat = eat.gameObject;

            Controls(root, gm, inventory, interaction);
            InventoryPanels(root, gm, inventory, cell, drag, player);
            PlacementPanel(root, gm, inventory, cell, drag, player);
            MapPanel(root, gm, inventory);
            QuestPanels(root, gm, inventory, cell, drag, player);
            Messages(root, gm);
        }

        // A bar is a rect whose width is the value (100 units at full).
        static RectTransform Bar(Transform parent, string name)
        {
            RectTransform bar = Ui.Image(parent, name).rectTransform;
            bar.sizeDelta = new Vector2(100, 20);
            return bar;
        }

        // A grid of cells over an item store; its selection is reported to the player and the panels.
        static BIUIItemContainer Grid(Transform parent, string name, BITemContainer store, GameObject cell, BIUIDrag drag, params GameObject[] reportTo)
        {
            BIUIItemContainer grid = Ui.Panel(parent, name).AddComponent<BIUIItemContainer>();
            grid.itemContainer = store;
            grid.cellPrefab = cell;
            grid.dragCell = drag;
            grid.SelectionReportObjects = reportTo;
            return grid;
        }

        // The "new" mark on a button.
        static CButtonUnseenUpdateManager Badge(Button button)
        {
            CButtonUnseenUpdateManager unseen = button.gameObject.AddComponent<CButtonUnseenUpdateManager>();
            unseen.unseenBadge = Ui.Image(button.transform, button.name + "New").gameObject;
            unseen.unseenBadge.SetActive(false);
            return unseen;
        }

        /// <summary>
        /// Gives the lambdas that call item actions the button's own RectTransform.
        /// </summary>
        static RectTransform Rect(Button button)
        {
            return button.GetComponent<RectTransform>();
        }

        // The player's controls, shown a second after the level starts.
        static void Controls(Transform root, CGameManager gm, CPlayerInventory inventory, ZPlayerInteraction interaction)
        {
            GameObject controls = Ui.Panel(root, "PlayerControls", false);
            gm.playerControlUI = controls;
            Transform c = controls.transform;

            // The move stick drives the Horizontal and Vertical axes, and a tap on it reports
            // PressStick. Only its object is kept on the inventory.
            inventory.uiJoystick = Stick(c, "StickMove", "Horizontal", "Vertical", "PressStick").gameObject;
            IOStick attack = Stick(c, "StickAttack", "HorizontalA", "VerticalA", "AttackShort");
            // The attack stick feeds separate axes (HorizontalA and VerticalA), reports
            // AttackShort on a tap and has holdAfterSwipe turned on.
            attack.holdAfterSwipe = true;
            inventory.uiJoystick2 = attack.gameObject;

            Button walk = Ui.Button(c, "ButtonWalk", interaction.CycleMoveSpeed);
            // The walk button's Image is handed to the interaction so the button's sprite can be
            // changed. It starts on spriteWalk.
            interaction.croachButtonImage = walk.GetComponent<Image>();
            interaction.croachButtonImage.sprite = interaction.spriteWalk;
            inventory.uiWalkButton = walk.gameObject;
            Button pick = Ui.Button(c, "ButtonPick", interaction.PlayerCollectItems, "Подобрать");
            inventory.uiPickButton = pick.gameObject;
            pick.gameObject.SetActive(false);

            // This uses the same method as the inventory window's close button.
            Ui.Button(c, "ButtonInventory", inventory.OpenInventoryCraft, "Инвентарь");
            gm.unseenUpdatesBlueprints = Badge(Ui.Button(c, "ButtonCraft", inventory.OpenCraft, "Крафт"));
            Ui.Button(c, "ButtonBuild", inventory.OpenPlacement, "Строить");
            gm.unseenUpdatesMap = Badge(Ui.Button(c, "ButtonMap", () => inventory.OpenMap(), "Карта"));
            gm.unseenUpdatesQuests = Badge(Ui.Button(c, "ButtonQuests", inventory.OpenQuests, "Квесты"));

            // Shown while a chest is near: opens it beside the backpack.
            Button container = Ui.Button(c, "ButtonContainer", inventory.OpenInventoryContainer, "Открыть");
            inventory.buttonContainerObject = container.gameObject;
            // Passing true to GetComponentInChildren also searches inactive children, so the label
            // is found even though the button is hidden next.
            inventory.buttonContainerText = container.GetComponentInChildren<Text>(true);
            container.gameObject.SetActive(false);
            Button leaveRaft = Ui.Button(c, "ButtonLeaveRaft", gm.LeaveRaft, "Сойти с плота");
            gm.uiRaftLeaveButton = leaveRaft.gameObject;
            leaveRaft.gameObject.SetActive(false);
        }

        // A floating stick: its base and knob appear where the finger goes down.
        static IOStick Stick(Transform parent, string name, string horizontal, string vertical, string tapButton)
        {
            GameObject area = Ui.Panel(parent, name);
            area.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
            area.AddComponent<NonDrawingGraphic>();
            GameObject stickBase = Ui.Image(area.transform, name + "Base").gameObject;
            stickBase.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
            stickBase.SetActive(false);
            GameObject knob = Ui.Image(area.transform, name + "Knob").gameObject;
            knob.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);
            knob.SetActive(false);
            IOStick stick = area.AddComponent<IOStick>();
            stick.stickBaseTransform = stickBase.transform;
            stick.stickTransform = knob.transform;
            stick.horizontalAxisName = horizontal;
            stick.verticalAxisName = vertical;
            stick.tapButtonName = tapButton;
            return stick;
        }

        // The inventory window: the backpack grid, item actions and info, the craft and container views.
        static void InventoryPanels(Transform root, CGameManager gm, CPlayerInventory inventory, GameObject cell, BIUIDrag drag, GameObject player)
        {
            GameObject window = Ui.Panel(root, "PanelInventoryCraft", false);
            inventory.uiInventoryCraft = window;
            gm.uiCraftInventoryContainer = window;
            Transform w = window.transform;
            Ui.Button(w, "ButtonCloseInventory", inventory.OpenInventoryCraft, "Закрыть");

            // The backpack grid shows beside the item actions and beside an open chest.
            GameObject backpack = Ui.Panel(w, "PanelBackpack");
            inventory.uiInventoryUIObject = backpack;
            Ui.Button(backpack.transform, "ButtonTabBackpack", inventory.ShowBackpackItems, "Рюкзак");
            Ui.Button(backpack.transform, "ButtonTabQuestItems", inventory.ShowQuestItems, "Квестовые предметы");

            GameObject actions = Ui.Panel(w, "PanelInventory");
            inventory.uiInventory = actions;
            // The info panel is built before the grid because the grid needs its object as a
            // selection report target.
            BISimpleSelectionInfo info = Info(actions.transform, "InfoBackpack", ESelectionInfoType.selectionBox);
            BIUIItemContainer grid = Grid(backpack.transform, "GridBackpack", inventory.inventoryBackpack, cell, drag, player, info.gameObject);
            // The same backpack grid is stored in three fields: two on the inventory and one on
            // the store.
            inventory.biUIInventoryBackpack = grid;
            inventory.uiBackpack = grid;
            inventory.inventoryBackpack.uiContainer = grid;
            Button use = Ui.Button(actions.transform, "ButtonUseItem", null, "Использовать");
            use.onClick.AddListener(() => inventory.UseItemInBackpack(Rect(use)));
            Ui.Button(actions.transform, "ButtonDropItem", inventory.DropItemFromBackpack, "Выбросить");
            Ui.Button(actions.transform, "ButtonDestroyItem", inventory.DestroyItemFromBackpack, "Уничтожить");
            // The split button starts hidden.
            Button split = Ui.Button(actions.transform, "ButtonSplit", inventory.ShowSplitter, "Разделить");
            inventory.splitterUIButton = split.gameObject;
            split.gameObject.SetActive(false);
            GameObject splitPanel = Ui.Panel(actions.transform, "PanelSplitter", false);
            inventory.splitter = splitPanel.AddComponent<BUISplitter>();
            inventory.splitter.slider = Ui.Slider(splitPanel.transform, "SliderSplit", 1, 1, 1);
            // Confirm calls the splitter directly, while cancel goes through the inventory.
            Ui.Button(splitPanel.transform, "ButtonSplitConfirm", inventory.splitter.Split, "Разделить");
            Ui.Button(splitPanel.transform, "ButtonSplitCancel", inventory.HideSplitter, "Отмена");

            GameObject craft = Ui.Panel(w, "PanelCraft");
            inventory.uiCraft = craft;
            BISimpleSelectionInfo recipeInfo = Info(craft.transform, "InfoRecipe", ESelectionInfoType.recipe);
            BIUIItemContainer recipes = Grid(craft.transform, "GridRecipes", inventory.inventoryRecepies, cell, drag, player, recipeInfo.gameObject);
            // The recipe grid shows every item type and does not allow dragging.
            recipes.itemTypeFilter = EBIItemType.Any;
            recipes.isDragAllowed = false;
            inventory.inventoryRecepies.uiContainer = recipes;
            Button make = Ui.Button(craft.transform, "ButtonCraftItem", null, "Создать");
            make.onClick.AddListener(() => inventory.CraftItem(Rect(make)));

            // A chest's contents; the grid gets its store when the chest is opened.
            GameObject chest = Ui.Panel(w, "PanelContainer");
            inventory.uiInventoryContainer = chest;
            // The chest grid is created with a null store.
            inventory.biUIInventoryContainer = Grid(chest.transform, "GridContainer", null, cell, drag, player);
            Ui.Button(chest.transform, "ButtonTakeAll", inventory.TakeAllFromContainer, "Взять всё");
            Button close = Ui.Button(chest.transform, "ButtonCloseContainer", inventory.CloseStorageContainer, "Закрыть");
            // This listener is added after CloseStorageContainer, so a click closes the chest
            // first and then calls OpenInventoryCraft.
            close.onClick.AddListener(inventory.OpenInventoryCraft);

            // The lock-pick minigame's panel.
            inventory.uiLocker = Ui.Panel(root, "PanelLockPick", false);
            Ui.Button(inventory.uiLocker.transform, "ButtonCloseLockPick", inventory.CloseLockPick, "Закрыть");
        }

        /// <summary>
        /// Builds a selection info panel of the given type, with two texts named after it plus
        /// "Type" and "Text".
        /// </summary>
        static BISimpleSelectionInfo Info(Transform parent, string name, ESelectionInfoType type)
        {
            GameObject panel = Ui.Panel(parent, name);
            BISimpleSelectionInfo info = panel.AddComponent<BISimpleSelectionInfo>();
            info.itemType = type;
            info.typeText = Ui.Text(panel.transform, name + "Type");
            info.infoText = Ui.Text(panel.transform, name + "Text");
            return info;
        }

        // Building mode: buildings from the backpack, or built from recipes, placed at the marker.
        static void PlacementPanel(Transform root, CGameManager gm, CPlayerInventory inventory, GameObject cell, BIUIDrag drag, GameObject player)
        {
            GameObject placement = Ui.Panel(root, "PanelPlacement", false);
            inventory.uiPlacement = placement;
            gm.uiBuildContainer = placement;
            Transform p = placement.transform;
            Ui.Button(p, "ButtonTabBuilding", inventory.SwitchToBuildingInPlacementMenu, "Из рюкзака");
            Ui.Button(p, "ButtonTabPlacing", inventory.SwitchToPlacingInPlacementMenu, "Из рецептов");
            Ui.Button(p, "ButtonBuildHere", inventory.CraftAndPlaceObjectFromInventoryToWorld, "Строить здесь");
            Ui.Button(p, "ButtonClosePlacement", inventory.OpenPlacement, "Закрыть");

            inventory.uiBuilding = Ui.Panel(p, "PanelBuilding");
            // This second grid over the backpack shows only Building items and does not allow
            // dragging.
            inventory.uiBuildingInventoryBackpackUI = Grid(inventory.uiBuilding.transform, "GridBuildBackpack", inventory.inventoryBackpack, cell, drag, player);
            inventory.uiBuildingInventoryBackpackUI.itemTypeFilter = EBIItemType.Building;
            inventory.uiBuildingInventoryBackpackUI.isDragAllowed = false;
            // Registered as an alternate view of the backpack store, beside its main grid.
            inventory.inventoryBackpack.uiContainerAlts = new[] { inventory.uiBuildingInventoryBackpackUI };

            inventory.uiPlacing = Ui.Panel(p, "PanelPlacing", false);
            // This grid over the recipe store uses the ExceptAutoRecipe filter and does not allow
            // dragging.
            inventory.uiPlacementRecepies = Grid(inventory.uiPlacing.transform, "GridPlaceRecipes", inventory.inventoryRecepies, cell, drag, player);
            inventory.uiPlacementRecepies.itemTypeFilter = EBIItemType.ExceptAutoRecipe;
            inventory.uiPlacementRecepies.isDragAllowed = false;
            // The recipe store gets this grid as an alternate view, next to the craft grid.
            inventory.inventoryRecepies.uiContainerAlts = new[] { inventory.uiPlacementRecepies };
        }

        // The map: CMapDrawer paints MapImage; a tap on it sets the waypoint (MoveCustomMarker).
        static void MapPanel(Transform root, CGameManager gm, CPlayerInventory inventory)
        {
            CMapDrawer mapDrawer = gm.mapDrawer;
            GameObject map = Ui.Panel(root, "PanelMap", false);
            inventory.uiMap = map;
            gm.uiMap = map;
            GameObject view = Ui.Panel(map.transform, "MapView");
            // The visible map window is 960 by 540.
            view.GetComponent<RectTransform>().sizeDelta = new Vector2(960, 540);
            ScrollRect scroll = view.AddComponent<ScrollRect>();
            GameObject content = Ui.Panel(view.transform, "MapContent");
            scroll.content = content.GetComponent<RectTransform>();
            Image image = Ui.Image(content.transform, "MapImage");
            // Top-left pivot, so a point on it is the markers' anchoredPosition.
            image.rectTransform.pivot = new Vector2(0, 1);
            image.material = new Material((Shader)null);
            MapClick click = image.gameObject.AddComponent<MapClick>();
            click.reportObject = mapDrawer.gameObject;
            // MapClick gets the drawer's object and a method name, passed as a string.
            click.reportFunction = "MoveCustomMarker";
            Ui.Button(map.transform, "ButtonCloseMap", inventory.CloseMap, "Закрыть");

            mapDrawer.mapGraphicObject = image.gameObject;
            mapDrawer.scrollRect = scroll;
            mapDrawer.contentRect = scroll.content;
            // Half the view, down from its top: FocusViewOnMarker puts the marker there.
            mapDrawer.scrollViewSize = new Vector2(480, -270);
            // The on-screen pointer to the waypoint.
            mapDrawer.mapMarkerImage = Ui.Image(root, "WaypointPointer");
            mapDrawer.mapMarkerImage.sprite = Resources.Load<Sprite>("pointer_waypoint");
            mapDrawer.mapMarkerImage.gameObject.SetActive(false);
        }

        // The quest journal, the reward panel and the dialogue panel with its six options.
        static void QuestPanels(Transform root, CGameManager gm, CPlayerInventory inventory, GameObject cell, BIUIDrag drag, GameObject player)
        {
            GameObject quests = Ui.Panel(root, "PanelQuests", false);
            inventory.uiQuests = quests;
            gm.uiQuestsContainer = quests;
            CQuestDataBase questBase = gm.questDataBase;
            // The quest table, its info panel and the name text are handed to gm.questDataBase.
            questBase.questsTableContent = Ui.Panel(quests.transform, "QuestsTable").transform;
            questBase.questInfo = Info(quests.transform, "InfoQuest", ESelectionInfoType.selectionBox);
            questBase.questNameText = Ui.Text(quests.transform, "TextQuestName");
            Ui.Button(quests.transform, "ButtonCloseQuests", inventory.CloseQuests, "Закрыть");

            GameObject rewards = Ui.Panel(root, "PanelRewards", false);
            inventory.uiQuestRewards = rewards;
            // The reward grid gets no report targets, and dragging is turned off on the next line.
            inventory.inventoryReward.uiContainer = Grid(rewards.transform, "GridRewards", inventory.inventoryReward, cell, drag);
            inventory.inventoryReward.uiContainer.isDragAllowed = false;
            // The close button only hides the panel.
            Ui.Button(rewards.transform, "ButtonCloseRewards", () => rewards.SetActive(false), "Хорошо");

            GameObject dialogue = Ui.Panel(root, "PanelDialogue", false);
            gm.uiQuestDialogue = dialogue;
            gm.uiQuestDialogueStoryText = Ui.Text(dialogue.transform, "TextStory");
            GameObject[] options = new GameObject[6];
            Text[] texts = new Text[6];
            CUIQuestDialogueControls[] controls = new CUIQuestDialogueControls[6];
            for (int i = 0; i < 6; i++)
            {
                // A for loop's variable is shared across iterations. Copying it into option and
                // control gives each lambda its own values. For example, i = 2 makes
                // ButtonOption3, which calls OptionClick(3) and lands in options[2], the field
                // uiQuestDialogueOption3.
                int option = i + 1;
                Button button = Ui.Button(dialogue.transform, "ButtonOption" + option, null);
                texts[i] = Ui.Text(button.transform, "TextOption" + option);
                controls[i] = button.gameObject.AddComponent<CUIQuestDialogueControls>();
                CUIQuestDialogueControls control = controls[i];
                button.onClick.AddListener(() => control.OptionClick(option));
                options[i] = button.gameObject;
            }
            // Options, texts and controls with index n - 1 go to the fields numbered n.
            gm.uiQuestDialogueOption1 = options[0];
            gm.uiQuestDialogueOption2 = options[1];
            gm.uiQuestDialogueOption3 = options[2];
            gm.uiQuestDialogueOption4 = options[3];
            gm.uiQuestDialogueOption5 = options[4];
            gm.uiQuestDialogueOption6 = options[5];
            gm.uiQuestDialogueOption1Text = texts[0];
            gm.uiQuestDialogueOption2Text = texts[1];
            gm.uiQuestDialogueOption3Text = texts[2];
            gm.uiQuestDialogueOption4Text = texts[3];
            gm.uiQuestDialogueOption5Text = texts[4];
            gm.uiQuestDialogueOption6Text = texts[5];
            gm.uiQuestDialogueControls1 = controls[0];
            gm.uiQuestDialogueControls2 = controls[1];
            gm.uiQuestDialogueControls3 = controls[2];
            gm.uiQuestDialogueControls4 = controls[3];
            gm.uiQuestDialogueControls5 = controls[4];
            gm.uiQuestDialogueControls6 = controls[5];
        }

        // Notes, banners, the enemy's health, death, loading and saving.
        static void Messages(Transform root, CGameManager gm)
        {
            // The note panel starts hidden, and its close button only hides it again.
            gm.uiNote = Ui.Panel(root, "PanelNote", false);
            gm.uiNoteText = Ui.Text(gm.uiNote.transform, "TextNote");
            Ui.Button(gm.uiNote.transform, "ButtonCloseNote", () => gm.uiNote.SetActive(false), "Закрыть");

            gm.territoryTextObject = Ui.Panel(root, "TerritoryBanner", false);
            gm.territoryTextText = Ui.Text(gm.territoryTextObject.transform, "TextTerritory");

            gm.questInfoMessageObject = Ui.Panel(root, "QuestMessage", false);
            gm.questInfoMessageText = Ui.Text(gm.questInfoMessageObject.transform, "TextQuestMessage");

            // The outer EnemyHealth panel stays active while its inner HealthUI panel starts
            // hidden.
            GameObject enemy = Ui.Panel(root, "EnemyHealth");
            CEnemyHealthBar enemyBar = enemy.AddComponent<CEnemyHealthBar>();
            enemyBar.HealthUI = Ui.Panel(enemy.transform, "EnemyHealthPanel", false);
            enemyBar.uiEnemyHealthBar = Bar(enemyBar.HealthUI.transform, "BarEnemyHealth");
            enemyBar.enemyNameText = Ui.Text(enemyBar.HealthUI.transform, "TextEnemyName");
            gm.enemyHealthBarShower = enemyBar;

            gm.uiDeathScreen = Ui.Panel(root, "PanelDeath", false);
            // The death screen starts hidden and carries a fixed message.
            Ui.Text(gm.uiDeathScreen.transform, "TextDeath", "Вы погибли.");

            // CWorld hides the loading screen once the world is up; the dawn save shows the saving
            // message.
            gm.uiLoadingScreen = Ui.Panel(root, "PanelLoading");
            Ui.Text(gm.uiLoadingScreen.transform, "TextLoading", "Загрузка...");
            gm.uiSavingMessage = Ui.Panel(root, "SavingMessage", false);
            Ui.Text(gm.uiSavingMessage.transform, "TextSaving", "Сохранение...");
        }
    }
}
