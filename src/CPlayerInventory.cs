/*
 * Drives the player's item handling and menus: incoming items are routed into typed containers,
 * and the backpack, crafting, storage, map, quest, placement and lock-pick panels are toggled,
 * each toggle also setting input locks, the camera mode and sounds. Crafting and placement both
 * check the recipe's ingredients against the backpack before taking them, then put the result into
 * the backpack or build it at the draggable marker. Awake must run first: it finds the scene's
 * GAMEMANAGER and QUEST_BASE objects, which almost every other method dereferences, and it creates
 * the FMOD instances that OnDestroy releases. A coroutine started in Awake keeps re-checking for
 * pickable or interactive colliders near the player and shows or hides the pick button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using System.Collections.Generic;

/// <summary>
/// Awake takes ZPlayerInteraction from the same GameObject, so this component must share its object
/// with one.
/// </summary>
public class CPlayerInventory : MonoBehaviour
{
    public GameObject uiQuests;

    /// <summary>
    /// These panels are usually switched as a group, with each Open method setting every one of
    /// them on or off explicitly, so a menu's look does not depend on which menu was open before.
    /// </summary>
    public GameObject uiInventoryCraft;
    public GameObject uiCraft;
    public GameObject uiInventory;
    public GameObject uiInventoryUIObject;
    public GameObject uiMap;
    public GameObject uiPlacement;
    public GameObject uiJoystick;
    public GameObject uiJoystick2;
    public GameObject uiQuestRewards;
    public GameObject uiPickButton;
    public GameObject uiWalkButton;

    public GameObject uiLocker;

    /// <summary>
    /// chestToOpenWithLocker links lock picking to storage: OpenInventoryContainer hides the
    /// container grid while it is locked, and LockUnlocked unlocks it.
    /// </summary>
    public CLocker locker;
    public CChestContainer chestToOpenWithLocker;

    public GameObject uiInventoryContainer;
    /// <summary>
    /// biUIInventoryBackpack is rebound between inventoryBackpack and inventoryQuest by
    /// ShowBackpackItems and ShowQuestItems; the use, drop and destroy actions check which one is
    /// bound before acting.
    /// </summary>
    public BIUIItemContainer biUIInventoryBackpack;
    public BIUIItemContainer biUIInventoryContainer;
    public GameObject buttonContainerObject;
    public Text buttonContainerText;

    public GameObject RHand;
    

    public BIItemCollection collection;

    /// <summary>
    /// Additem picks one of the first three containers by item type; the others are filled by
    /// crafting, equipping, recipe learning and reward code further down.
    /// </summary>
    public BITemContainer inventoryBackpack;
    public BITemContainer inventoryQuickbar;
    public BITemContainer inventoryQuickbarTool;
    public BITemContainer inventoryQuest;
    public BITemContainer inventoryHead;
    public BITemContainer inventoryTorso;
    public BITemContainer inventoryFoot;
    public BITemContainer inventoryReward;
    public BITemContainer inventoryRecepies;

    public BUISplitter splitter;
    public GameObject splitterUIButton;

    private ZPlayerInteraction c_interaction;

    /// <summary>
    /// Only read here. When null, the container button and the container grid are hidden and
    /// TakeAllFromContainer does nothing.
    /// </summary>
    public BITemContainer nearestContainer;

    private CGameManager gameManager;

    private CQuestDataBase questsDataBase;

    public GameObject veslo;

    //Build menu
    public GameObject buildingMarkerObject;
    /// <summary>
    /// Hidden from the inspector because Awake resolves it from buildingMarkerObject.
    /// </summary>
    [HideInInspector] public CDraggableBuildMarker buildingMarker;

    /// <summary>
    /// SelectionChanged tells these grids apart by reference, so each field must point to the grid
    /// it is named after or selections get the wrong handling.
    /// </summary>
    public BIUIItemContainer uiBuildingInventoryBackpackUI;
    public BIUIItemContainer uiPlacementRecepies;
    public BIUIItemContainer uiQuickbar;
    public BIUIItemContainer uiBackpack;

    public GameObject uiBuilding;
    public GameObject uiPlacing;

    /// <summary>
    /// Every event path below is turned into one reusable instance in Awake and released in
    /// OnDestroy; each play calls start() on that same instance.
    /// </summary>
    [EventRef]
    public string FMODEvent_env_open_map;
    FMOD.Studio.EventInstance FMODEventInstance_env_open_map;

    [EventRef]
    public string FMODEvent_env_open_storage;
    FMOD.Studio.EventInstance FMODEventInstance_env_open_storage;

    [EventRef]
    public string FMODEvent_env_close_storage;
    FMOD.Studio.EventInstance FMODEventInstance_env_close_storage;

    [EventRef]
    public string FMODEvent_env_open_backpack;
    FMOD.Studio.EventInstance FMODEventInstance_env_open_backpack;

    [EventRef]
    public string FMODEvent_env_close_backpack;
    FMOD.Studio.EventInstance FMODEventInstance_env_close_backpack;

    [EventRef]
    public string FMODEvent_pl_eat;
    FMOD.Studio.EventInstance FMODEventInstance_pl_eat;

    [EventRef]
    public string FMODEvent_pl_drink;
    FMOD.Studio.EventInstance FMODEventInstance_pl_drink;

    [EventRef]
    public string FMODEvent_pl_build;
    FMOD.Studio.EventInstance FMODEventInstance_pl_build;

    [EventRef]
    public string FMODEvent_pl_craft;
    FMOD.Studio.EventInstance FMODEventInstance_pl_craft;

    [EventRef]
    public string FMODEvent_pl_craft_cannot;
    FMOD.Studio.EventInstance FMODEventInstance_pl_craft_cannot;

    [EventRef]
    public string FMODEvent_button_click;
    FMOD.Studio.EventInstance FMODEventInstance_button_click;

    [EventRef]
    public string FMODEvent_drop_item;
    FMOD.Studio.EventInstance FMODEventInstance_drop_item;

    [EventRef]
    public string FMODEvent_destroy_item;
    FMOD.Studio.EventInstance FMODEventInstance_destroy_item;

    /// <summary>
    /// Built in Awake from three layer names and used by the polling coroutine's overlap test.
    /// </summary>
    int interactiveLayerMask;

    /// <summary>
    /// Hides the placement, marker and quest panels at startup so the first toggle of each takes
    /// its open branch, since OpenPlacement and OpenQuests branch on activeInHierarchy.
    /// </summary>
    void Awake()
    {
        // GameObject.Find returns null when no object has that name, and the GetComponent call on
        // it then throws, so the scene must contain GAMEMANAGER and QUEST_BASE.
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        buildingMarker = buildingMarkerObject.GetComponent<CDraggableBuildMarker>();
        c_interaction = GetComponent<ZPlayerInteraction>();

        uiPlacement.SetActive(false);
        buildingMarker.gameObject.SetActive(false);

        questsDataBase = GameObject.Find("QUEST_BASE").GetComponent<CQuestDataBase>();
        uiQuests.SetActive(false);

        // Instances are made once so repeated plays reuse them instead of creating a new instance
        // per sound.
        FMODEventInstance_env_open_map = RuntimeManager.CreateInstance(FMODEvent_env_open_map);
        FMODEventInstance_env_open_storage = RuntimeManager.CreateInstance(FMODEvent_env_open_storage);
        FMODEventInstance_pl_eat = RuntimeManager.CreateInstance(FMODEvent_pl_eat);
        FMODEventInstance_pl_drink = RuntimeManager.CreateInstance(FMODEvent_pl_drink);
        FMODEventInstance_pl_build = RuntimeManager.CreateInstance(FMODEvent_pl_build);
        FMODEventInstance_pl_craft = RuntimeManager.CreateInstance(FMODEvent_pl_craft);
        FMODEventInstance_pl_craft_cannot = RuntimeManager.CreateInstance(FMODEvent_pl_craft_cannot);
        FMODEventInstance_env_close_storage = RuntimeManager.CreateInstance(FMODEvent_env_close_storage);
        FMODEventInstance_env_open_backpack = RuntimeManager.CreateInstance(FMODEvent_env_open_backpack);
        FMODEventInstance_env_close_backpack = RuntimeManager.CreateInstance(FMODEvent_env_close_backpack);
        FMODEventInstance_button_click = RuntimeManager.CreateInstance(FMODEvent_button_click);
        FMODEventInstance_drop_item = RuntimeManager.CreateInstance(FMODEvent_drop_item);
        FMODEventInstance_destroy_item = RuntimeManager.CreateInstance(FMODEvent_destroy_item);

        // Only colliders on these three layers count as something to pick up or interact with.
        interactiveLayerMask = LayerMask.GetMask("PickableItems", "Clickable", "InteractiveContainers");
        // The first check waits one second; every later round waits 0.3 seconds.
        StartCoroutine(CheckForInteractiveObjectsAround(1f));
    }

    /// <summary>
    /// Releases every instance created in Awake; FMOD frees an instance once it is released and no
    /// longer playing.
    /// </summary>
    void OnDestroy()
    {
        FMODEventInstance_env_open_map.release();
        FMODEventInstance_env_open_storage.release();
        FMODEventInstance_pl_eat.release();
        FMODEventInstance_pl_drink.release();
        FMODEventInstance_pl_build.release();
        FMODEventInstance_pl_craft.release();
        FMODEventInstance_pl_craft_cannot.release();
        FMODEventInstance_env_close_storage.release();
        FMODEventInstance_env_open_backpack.release();
        FMODEventInstance_env_close_backpack.release();
        FMODEventInstance_button_click.release();
        FMODEventInstance_drop_item.release();
        FMODEventInstance_destroy_item.release();
    }

    /// <summary>
    /// Public so UI buttons can share one click sound.
    /// </summary>
    public void DefaultButtonClickSound()
    {
        FMODEventInstance_button_click.start();
    }

    /// <summary>
    /// Polled every frame; the OpenInventory button toggles the backpack view through
    /// OpenInventoryCraft.
    /// </summary>
    void Update()
    {
        if (Input.GetButtonDown("OpenInventory"))
        {
            OpenInventoryCraft();
        }
    }

    /// <summary>
    /// Quest and recipe items go only into their own containers. Other items go into the backpack,
    /// and the code treats the count left on the item after PutItem as what did not fit: if a stack
    /// of 10 leaves a count of 3, those 3 are offered to the quickbar. Anything that fits in
    /// neither keeps its count on the item for the caller.
    /// </summary>
    public void Additem(BIItem item)
    {
        if (item.itemType == EBIItemType.Quest)
        {
            inventoryQuest.PutItem(item);
        }
        else if(item.itemType == EBIItemType.Recipe || item.itemType == EBIItemType.AutoRecipe)
        {
            inventoryRecepies.PutItem(item);
        }
        else
        {
            inventoryBackpack.PutItem(item);
            if (item.count > 0)
            {
                inventoryQuickbar.PutItem(item);
            }
        }
    }

    public void HideSplitter()
    {
        splitter.gameObject.SetActive(false);
    }

    /// <summary>
    /// The splitter works on whatever is selected in the backpack container at the moment it is
    /// shown.
    /// </summary>
    public void ShowSplitter()
    {
        splitter.gameObject.SetActive(true);
        splitter.Setup(inventoryBackpack.GetSelectedItem(), inventoryBackpack);
    }

    /// <summary>
    /// Releases all three input locks at once, unlike CloseInventory's sound and CloseMap's partial
    /// release.
    /// </summary>
    public void QuestDialogClosed()
    {
        c_interaction.LockActions(false);
        c_interaction.LockMouse(false);
        c_interaction.LockMouseRaycast(false);
    }

    /// <summary>
    /// Toggles the map unless forced is true; forced always takes the open branch, so an open map
    /// is refreshed and refocused instead of closed. The open sound plays on both branches.
    /// </summary>
    public void OpenMap(bool forced = false)
    {
        if (uiMap.activeInHierarchy && !forced)
        {
            // The closing branch hides all other panels as well and releases the action and mouse
            // locks, so the player comes back to plain gameplay.
            uiMap.SetActive(false);

            uiInventoryCraft.SetActive(false);
            uiCraft.SetActive(false);
            uiInventory.SetActive(false);
            uiInventoryContainer.SetActive(false);
            uiInventoryUIObject.SetActive(false);
            uiPlacement.SetActive(false);
            uiQuests.SetActive(false);
            c_interaction.LockActions(false);
            c_interaction.LockMouse(false);

            gameManager.playerInteraction.LockMouseRaycast(false);
        }
        else
        {
            // While the map is shown, mouse raycasts into the world are locked.
            gameManager.playerInteraction.LockMouseRaycast(true);

            uiMap.SetActive(true);
            uiInventoryCraft.SetActive(false);
            uiCraft.SetActive(false);
            uiInventory.SetActive(false);
            uiInventoryContainer.SetActive(false);
            uiInventoryUIObject.SetActive(false);
            uiPlacement.SetActive(false);
            uiQuests.SetActive(false);

            // The world map is refreshed before the view is focused, so the focus uses current
            // data.
            gameManager.world.UpdateMap();
            gameManager.mapDrawer.FocusViewOnMarker(666);
            // Unity's null test: when no tracker is assigned, no seen-marking happens.
            if (gameManager.unseenUpdatesMap)
            {
                gameManager.unseenUpdatesMap.SeenAll();
            }
        }
        FMODEventInstance_env_open_map.start();
    }

    /// <summary>
    /// Unlike the closing branch of OpenMap, the other panels are left as they are and no sound
    /// plays.
    /// </summary>
    public void CloseMap()
    {
        c_interaction.LockActions(false);
        c_interaction.LockMouse(false);

        uiMap.SetActive(false);

        gameManager.playerInteraction.LockMouseRaycast(false);
    }

    /// <summary>
    /// Leaves builder mode first so the normal camera and joysticks come back, then shows the
    /// crafting panel inside the shared inventory frame. Input locks are not changed here.
    /// </summary>
    public void OpenCraft()
    {
        SwitchToBuilderMode(false);
        uiInventoryCraft.SetActive(true);
        uiCraft.SetActive(true);
        uiInventory.SetActive(false);
        uiInventoryContainer.SetActive(false);
        uiInventoryUIObject.SetActive(false);
        uiMap.SetActive(false);
        uiPlacement.SetActive(false);
        uiQuests.SetActive(false);
    }

    /// <summary>
    /// The grid shows the backpack with the ForcedAny filter and allows dragging. Cells are rebuilt
    /// before contents are loaded so the grid matches the newly bound container.
    /// </summary>
    public void ShowBackpackItems()
    {
        biUIInventoryBackpack.itemContainer = inventoryBackpack;
        biUIInventoryBackpack.itemTypeFilter = EBIItemType.ForcedAny;
        biUIInventoryBackpack.isDragAllowed = true;
        biUIInventoryBackpack.RecreateCells();
        biUIInventoryBackpack.LoadContainerContents();
    }

    /// <summary>
    /// Quest items are shown with dragging disabled; while this tab is bound, the backpack use,
    /// drop and destroy actions return at once.
    /// </summary>
    public void ShowQuestItems()
    {
        biUIInventoryBackpack.itemContainer = inventoryQuest;
        biUIInventoryBackpack.itemTypeFilter = EBIItemType.Any;
        biUIInventoryBackpack.isDragAllowed = false;
        biUIInventoryBackpack.RecreateCells();
        biUIInventoryBackpack.LoadContainerContents();
    }

    /// <summary>
    /// Opens the backpack view without toggling. The container grid is reloaded and the backpack is
    /// bound to the main grid before the container button is updated.
    /// </summary>
    public void OpenInventory()
    {
        c_interaction.LockMouseRaycast(true);
        SwitchToBuilderMode(false);
        uiInventoryCraft.SetActive(true);
        uiCraft.SetActive(false);
        uiInventory.SetActive(true);
        uiInventoryContainer.SetActive(false);
        uiInventoryUIObject.SetActive(true);
        uiMap.SetActive(false);
        uiPlacement.SetActive(false);
        uiQuests.SetActive(false);
        biUIInventoryContainer.LoadContainerContents();
        ShowBackpackItems();
        UpdateCOntainerButton();
        FMODEventInstance_env_open_backpack.start();
    }

    /// <summary>
    /// Toggles the backpack view on whether uiInventoryCraft is visible. attackLock is cleared on
    /// both branches, and each SwitchToBuilderMode call re-runs the scene search for buildable
    /// objects.
    /// </summary>
    public void OpenInventoryCraft()
    {
        gameManager.playerInteraction.attackLock = false;
        SwitchToBuilderMode(false);
        if (uiInventoryCraft.activeInHierarchy)
        {
            // Closing releases the raycast, action and mouse locks.
            c_interaction.LockMouseRaycast(false);
            uiInventoryCraft.SetActive(false);
            c_interaction.LockActions(false);
            c_interaction.LockMouse(false);
            uiInventoryContainer.SetActive(false);
            uiInventoryUIObject.SetActive(false);
            uiInventory.SetActive(false);
            uiMap.SetActive(false);
            uiPlacement.SetActive(false);
            uiQuests.SetActive(false);
            FMODEventInstance_env_close_backpack.start();
        }
        else
        {
            // Opening locks actions and raycasts but leaves the mouse free for the UI. The main
            // grid is not rebound here, so it keeps whichever container it showed last.
            c_interaction.LockActions(true);
            c_interaction.LockMouseRaycast(true);
            uiInventory.SetActive(true);
            uiInventoryContainer.SetActive(false);
            uiInventoryCraft.SetActive(true);
            uiInventoryUIObject.SetActive(true);
            uiMap.SetActive(false);
            uiPlacement.SetActive(false);
            uiQuests.SetActive(false);
            FMODEventInstance_env_open_backpack.start();
            SwitchToBuilderMode(false);
            uiCraft.SetActive(false);
        }
        // Whichever branch ran, the placement panel and marker end hidden and the container button
        // matches nearestContainer.
        uiPlacement.SetActive(false);
        buildingMarker.gameObject.SetActive(false);
        SwitchToBuilderMode(false);
        UpdateCOntainerButton();
    }


/// <summary>
/// Opens the storage view with the backpack on one side and nearestContainer on the other; the
/// open-storage sound plays even when no container grid is shown.
/// </summary>
public void OpenInventoryContainer()
    {
        c_interaction.LockMouseRaycast(true);
        gameManager.playerInteraction.attackLock = false;
        FMODEventInstance_env_open_storage.start();
        uiPlacement.SetActive(false);
        buildingMarker.gameObject.SetActive(false);
        SwitchToBuilderMode(false);

        uiInventoryCraft.SetActive(true);
        uiCraft.SetActive(false);
        uiInventory.SetActive(false);
        uiInventoryContainer.SetActive(true);
        uiInventoryUIObject.SetActive(true);
        uiMap.SetActive(false);
        uiPlacement.SetActive(false);
        uiQuests.SetActive(false);

        SwitchToBuilderMode(false);

        // The lock is read from chestToOpenWithLocker, not from nearestContainer: with a nearby
        // container and no locker chest set the grid shows, while a locked locker chest hides it.
        if (nearestContainer == null || (chestToOpenWithLocker != null && chestToOpenWithLocker.locked))
        {
            biUIInventoryContainer.gameObject.SetActive(false);
        }
        else
        {
            biUIInventoryContainer.gameObject.SetActive(true);
            // The container gets a link back to this grid as well as the grid getting the
            // container, so either side can reach the other.
            nearestContainer.uiContainer = biUIInventoryContainer;
            biUIInventoryContainer.itemContainer = nearestContainer;
            biUIInventoryContainer.RecreateCells();
            biUIInventoryContainer.LoadContainerContents();
        }

        ShowBackpackItems();
        UpdateCOntainerButton();
    }

    /// <summary>
    /// Unity's bool conversion also treats a destroyed container as missing, so the button is
    /// hidden for it.
    /// </summary>
    public void UpdateCOntainerButton()
    {
        if(nearestContainer)
        {
            buttonContainerObject.SetActive(true);
            buttonContainerText.text = nearestContainer.nameContainer;
        }
        else
        {
            buttonContainerObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the marker one unit below the player, shows the building tab, and rebuilds the marker
    /// preview from the current backpack selection through SelectionChanged.
    /// </summary>
    public void SwitchToBuildingInPlacementMenu()
    {
        buildingMarker.gameObject.transform.position = gameManager.world.player.gameObject.transform.position + new Vector3(0, -1f, 0);
        uiBuilding.SetActive(true);
        uiPlacing.SetActive(false);

        uiBuildingInventoryBackpackUI.LoadContainerContents();
        uiBuildingInventoryBackpackUI.itemContainer.UpdateUI();
        SelectionChanged(uiBuildingInventoryBackpackUI);
    }

    /// <summary>
    /// Frees mouse raycasts so the marker can be aimed in the world, puts the marker back under the
    /// player, and reloads both placement grids with their selection reset around slot 0 before
    /// they redraw.
    /// </summary>
    public void SwitchToPlacingInPlacementMenu()
    {
        c_interaction.LockMouseRaycast(false);
        buildingMarker.gameObject.transform.position = gameManager.world.player.gameObject.transform.position + new Vector3(0, -1f, 0);
        uiBuilding.SetActive(false);
        uiPlacing.SetActive(true);

        uiPlacementRecepies.LoadContainerContents();
        uiPlacementRecepies.DeselectOther(0);
        uiPlacementRecepies.itemContainer.UpdateUI();

        uiBuildingInventoryBackpackUI.LoadContainerContents();
        uiBuildingInventoryBackpackUI.DeselectOther(0);
        uiBuildingInventoryBackpackUI.itemContainer.UpdateUI();
    }

    /// <summary>
    /// Toggles placement on whether uiPlacement is visible; all other panels are hidden first.
    /// Because it toggles, calling it while placement is shown closes placement.
    /// </summary>
    public void OpenPlacement()
    {
        // attackLock is set for placement and cleared again on the closing branch.
        gameManager.playerInteraction.attackLock = true;
        uiInventoryCraft.SetActive(false);
        uiCraft.SetActive(false);
        uiInventory.SetActive(false);
        uiInventoryContainer.SetActive(false);
        uiInventoryUIObject.SetActive(false);
        uiMap.SetActive(false);
        uiQuests.SetActive(false);

        if (uiPlacement.activeInHierarchy)
        {
            gameManager.playerInteraction.attackLock = false;
            uiPlacement.SetActive(false);
            buildingMarker.gameObject.SetActive(false);
            SwitchToBuilderMode(false);
            c_interaction.LockActions(false);
        }
        else
        {


            uiPlacement.SetActive(true);

            // The marker keeps the player's x and z but sits at height 0: a player at (5, 2.3, -4)
            // gives a marker at (5, 0, -4).
            Vector3 markerPosition = gameManager.world.player.gameObject.transform.position;
            markerPosition.y = 0f;
            buildingMarker.gameObject.transform.position = markerPosition;
            buildingMarker.gameObject.SetActive(true);
            SwitchToBuilderMode(true);
            SelectionChanged(uiBuildingInventoryBackpackUI);
        }
        // Both grids are reloaded and the building tab is the one shown on either branch.
        uiBuildingInventoryBackpackUI.LoadContainerContents();
        uiPlacementRecepies.LoadContainerContents();
        uiBuilding.SetActive(true);
        uiPlacing.SetActive(false);
    }

    /// <summary>
    /// Toggles the quest list. Opening locks actions and the mouse, loads the active quests into
    /// the table and marks quest updates seen; closing releases those locks but not the raycast
    /// lock, which CloseQuests also releases.
    /// </summary>
    public void OpenQuests()
    {
        if (uiQuests.activeInHierarchy)
        {
            c_interaction.LockActions(false);
            c_interaction.LockMouse(false);

            uiQuests.SetActive(false);
            c_interaction.LockActions(false);
        }
        else
        {
            c_interaction.LockActions(true);
            c_interaction.LockMouse(true);

            gameManager.playerInteraction.attackLock = false;

            uiQuests.SetActive(true);

            uiInventoryCraft.SetActive(false);
            uiCraft.SetActive(false);
            uiInventory.SetActive(false);
            uiInventoryContainer.SetActive(false);
            uiInventoryUIObject.SetActive(false);
            uiMap.SetActive(false);

            SwitchToBuilderMode(false);
            questsDataBase.LoadActiveToTable();

            uiPlacement.SetActive(false);
            buildingMarker.gameObject.SetActive(false);
            SwitchToBuilderMode(false);

            if (gameManager.unseenUpdatesQuests)
            {
                gameManager.unseenUpdatesQuests.SeenAll();
            }
        }
    }

    public void CloseQuests()
    {
        c_interaction.LockMouseRaycast(false);
        c_interaction.LockActions(false);
        c_interaction.LockMouse(false);

        uiQuests.SetActive(false);
    }

    /// <summary>
    /// Reacts to a selection in one of four grids, chosen by reference. A negative selection means
    /// nothing is selected and returns before Content is indexed.
    /// </summary>
    public void SelectionChanged(BIUIItemContainer container)
    {
        //currentSelectionAlt is an index in menu's item container, selected item, not inventory cell!
        //currentSelectionAlt is the same as selected item index usually

        if (container.currentSelectionAlt < 0)
        {
            return;
        }

        // The selection indexes the grid's bound container directly, so the grid and the container
        // must share slot order.
        BIItem item = container.itemContainer.Content[container.currentSelectionAlt];

        //building marker setup
        if (container == uiPlacementRecepies)
        {
            // A recipe changes the marker preview only while its count is above 0; in the backpack
            // tab the preview changes whatever the count.
            if (buildingMarkerObject != null && item.buildingRepresentationPrefab != null)
            {
                if (item.count > 0)
                {
                    // Old preview children are destroyed before the new one is added so the marker
                    // shows one model. Destroy is deferred to the end of the frame, so removing
                    // children while iterating does not disturb the loop.
                    foreach (Transform go in buildingMarker.contentTransform.transform)
                    {
                        Destroy(go.gameObject);
                    }
                    Instantiate(item.buildingRepresentationPrefab, buildingMarker.contentTransform);
                }
            }
        }
        //in inventory tab
        else if (container == uiBuildingInventoryBackpackUI)
        {
            if (buildingMarkerObject != null && item.buildingRepresentationPrefab != null)
            {
                foreach (Transform go in buildingMarker.contentTransform.transform)
                {
                    Destroy(go.gameObject);
                }
                Instantiate(item.buildingRepresentationPrefab, buildingMarker.contentTransform);
            }
        }
        //inventory quickbar
        else if (container == uiQuickbar)
        {
            // A quickbar selection replaces the model in the right hand and sets the weapon type,
            // falling back to melee when the item has no hand model.
            if (item != null && RHand != null)
            {
                foreach (Transform go in RHand.transform)
                {
                    Destroy(go.gameObject);
                }
                if (item.handsRepresentationPrefab != null)
                {
                    Instantiate(item.handsRepresentationPrefab, RHand.transform);
                    gameManager.playerInteraction.currentWeaponType = item.playerWeaponType;
                    // Attacking is re-enabled only when a hand model was created.
                    gameManager.playerInteraction.attackLock = false;
                }
                else
                {
                    gameManager.playerInteraction.currentWeaponType = ZPlayerWeaponType.melee;
                }

                // The player's tag depends on which item is held; only the item with id 1 clears
                // it.
                if (item.id == 1)
                {
                    gameManager.playerObject.tag = "Untagged";
                }
                else
                {
                    gameManager.playerObject.tag = "Player";
                }

                // The eat button is optional; when present it is shown only for food.
                if (gameManager.uiButtonEat)
                {
                    if (item.itemType == EBIItemType.Food)
                    {
                        gameManager.uiButtonEat.SetActive(true);
                    }
                    else
                    {
                        gameManager.uiButtonEat.SetActive(false);
                    }
                }
            }
        }
        else if (container == uiBackpack)
        {
            // The split button is shown only for stacks of at least two: a count of 1 hides it, a
            // count of 2 shows it.
            if (splitterUIButton)
            {
                if (item.count > 1)
                {
                    splitterUIButton.SetActive(true);
                }
                else
                {
                    splitterUIButton.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns the quickbar selection if it holds a count, else the tool quickbar selection if that
    /// holds a count, else a new empty BIItem. Any exception returns null, so callers must handle
    /// null as well as an empty item.
    /// </summary>
    public BIItem GetItemFromHands()
    {
        try
        {
            BIItem item = inventoryQuickbar.GetSelectedItem();
            if (item == null || item.count == 0)
            {
                item = inventoryQuickbarTool.GetSelectedItem();
                if (item == null || item.count == 0)
                {
                    return new BIItem();
                }
            }
            return item;
        }
        catch(System.Exception)
        {
            return null;
        }
    }


    public void SelectQuickSlot(int id)
    {
    }

    /// <summary>
    /// Returns false for a null recipe or one with no ingredients. A tech mismatch fails without
    /// looking at ingredients; otherwise every ingredient is checked, so a recipe for 3 wood and 2
    /// stone fails against a backpack with 5 wood and 1 stone.
    /// </summary>
    public bool CheckIfCanCraft(BIItem selectedRecipe)
    {
        if (selectedRecipe == null)
        {
            return false;
        }

        BIItemIngridient[] selectedRecipeIngridients = selectedRecipe.craftingIngridients;

        if (selectedRecipeIngridients == null || selectedRecipeIngridients.Length == 0)
        {
            return false;
        }

        bool canCraft = true;

        // Recipes whose techType is not none need the player standing within reach of the matching
        // tech level.
        if (selectedRecipe.techType != EBIItemTechType.none && selectedRecipe.techType != gameManager.playerInteraction.techLevelAround)
        {
            canCraft = false;
        }
        else
        {
            for (int j = 0; j < selectedRecipeIngridients.Length; j++)
            {
                // Each ingredient is looked up by id and given the required count, so the backpack
                // is asked whether it holds that many.
                BIItem ingridient = collection.GetItemById(selectedRecipeIngridients[j].id);
                ingridient.count = selectedRecipeIngridients[j].count;

                if (!inventoryBackpack.CheckIfHasItem(ingridient))
                {
                    canCraft = false;
                }
            }
        }

        return canCraft;
    }

    /// <summary>
    /// Crafts the recipe selected in inventoryRecepies. It makes the same ingredient and tech
    /// checks as CheckIfCanCraft, ingredients first, and ingredients are taken only after both
    /// pass; a failure plays the cannot-craft sound and changes nothing.
    /// </summary>
    public void CraftItem(RectTransform re)
    {
        BIItem selectedRecipe = inventoryRecepies.GetSelectedItem();
        if (selectedRecipe == null)
        {
            return;
        }

        BIItemIngridient[] selectedRecipeIngridients = selectedRecipe.craftingIngridients;

        if (selectedRecipeIngridients == null || selectedRecipeIngridients.Length == 0)
        {
            return;
        }

        bool canCraft = true;

        for (int j = 0; j < selectedRecipeIngridients.Length; j++)
        {
            BIItem ingridient = collection.GetItemById(selectedRecipeIngridients[j].id);
            ingridient.count = selectedRecipeIngridients[j].count;

            if (!inventoryBackpack.CheckIfHasItem(ingridient))
            {
                canCraft = false;
            }
        }

        if (canCraft)
        {
            if (selectedRecipe.techType != EBIItemTechType.none && selectedRecipe.techType != gameManager.playerInteraction.techLevelAround)
            {
                canCraft = false;
            }
        }

        //final check
        if (canCraft)
        {
            // The ingredient lookup is repeated so each TakeItem gets an item set to the required
            // count.
            for (int j = 0; j < selectedRecipeIngridients.Length; j++)
            {
                BIItem ingridient = collection.GetItemById(selectedRecipeIngridients[j].id);
                ingridient.count = selectedRecipeIngridients[j].count;
                inventoryBackpack.TakeItem(ingridient);
            }

            // The crafted item starts as one unit at full durability. What the backpack cannot
            // take goes to the quickbar, and whatever is still left is spawned in the world by
            // SpawnItemIfNoSpace.
            BIItem newItem = collection.GetItemById(selectedRecipe.idCraft);
            newItem.count = 1;
            newItem.durabilityCurrent = newItem.durability;
            inventoryBackpack.PutItem(newItem);
            if (newItem.count > 0)
            {
                inventoryQuickbar.PutItem(newItem);
            }

            // The floating text appears 150 units to the right of the button that was pressed.
            FloatingTextController.CreateFloatingText("+ 1 " + selectedRecipe.name, new Vector2(re.transform.position.x + 150, re.transform.position.y));
            

            SpawnItemIfNoSpace(newItem);

            
            // The analytics report is sent only when a reporter instance exists.
            if(AppMetricaReporter.Instance)
            {
                AppMetricaReporter.Instance.ReportCraft(newItem.id);
            }
            
            FMODEventInstance_pl_craft.start();
        }
        else
        {
            
            FMODEventInstance_pl_craft_cannot.start();
        }
    }

    /// <summary>
    /// Does nothing when the item's count is 0. Otherwise it spawns the world prefab at this
    /// object's position, copies the item into its pickable and sets the passed item's count to 0,
    /// so the caller sees it as handed off; on either logged error the count stays as it was.
    /// </summary>
    public void SpawnItemIfNoSpace(BIItem item)
    {
        if (item.count > 0)
        {
            if (item.worldRepresentationPrefab)
            {
                GameObject spawnedObject = Instantiate(item.worldRepresentationPrefab);
                spawnedObject.transform.position = transform.position;
                CPickableItem pickable = spawnedObject.GetComponent<CPickableItem>();

                if (pickable)
                {
                    pickable.item.CopyValuesFrom(item);
                    pickable.itemId = item.id;
                    pickable.itemCount = item.count;
                    item.count = 0;
                }
                else
                {
                    Debug.LogError("And we spawned not pickable item");
                }
            }
            else
            {
                Debug.LogError("And no prefab to spawn item");
            }
        }
    }

    /// <summary>
    /// Places one unit of the Building item selected in the building tab at the marker. The
    /// selection indexes inventoryBackpack.Content directly, so that grid must show backpack slots
    /// in order.
    /// </summary>
    public void PlaceObjectFromInventoryToWorld()
    {
        if (uiBuildingInventoryBackpackUI == null)
        {
            return;
        }

        // Index 0 is the first backpack slot (-1 is no selection).
        if (uiBuildingInventoryBackpackUI.currentSelectionAlt >= 0 && inventoryBackpack.Content[uiBuildingInventoryBackpackUI.currentSelectionAlt].count > 0 && inventoryBackpack.Content[uiBuildingInventoryBackpackUI.currentSelectionAlt].itemType == EBIItemType.Building)
        {
            int itemId = inventoryBackpack.Content[uiBuildingInventoryBackpackUI.currentSelectionAlt].id;
            // Works on a new BIItem built from the slot, so the count can be set to 1 for TakeItem
            // without touching the slot's stack first.
            BIItem itemToPlace = new BIItem(inventoryBackpack.Content[uiBuildingInventoryBackpackUI.currentSelectionAlt]);

            // Starts false, so a prefab with no CWorldObjectBase is never placed from the
            // backpack.
            bool canBePlaced = false;

            CWorldObjectBase worldObject = itemToPlace.craftRepresentationPrefab.GetComponent<CWorldObjectBase>();
            if (worldObject)
            {
                // The surface is sampled at the marker's content position, where the preview sits.
                canBePlaced = worldObject.CheckIfCanBuildOnThisSurface(gameManager.world.GetSurfaceColorAt(buildingMarker.contentTransform.position));
            }

            if (canBePlaced)
            {

                // Navigation is rebuilt after the object is created so it takes the new object
                // into account.
                gameManager.world.CreateObject(inventoryBackpack.Content[uiBuildingInventoryBackpackUI.currentSelectionAlt].craftRepresentationPrefab, buildingMarker.contentTransform, true);
                gameManager.world.UpdateNavigation();

                itemToPlace.count = 1;
                inventoryBackpack.TakeItem(itemToPlace);

                uiBuildingInventoryBackpackUI.itemContainer.UpdateUI();

                FMODEventInstance_pl_craft.start();

                gameManager.playerInteraction.LockActions(false);
                // The id was read before TakeItem, so the quest is told even when that unit
                // emptied the slot.
                gameManager.questDataBase.InformItemPlaced(itemId);
            }
        }
    }

    /// <summary>
    /// With the recipe grid hidden, this falls through to placing from the backpack. Otherwise it
    /// crafts the selected recipe and builds the result at the marker in one step.
    /// </summary>
    public void CraftAndPlaceObjectFromInventoryToWorld()
    {
        if (!uiPlacementRecepies.gameObject.activeInHierarchy)
        {
            PlaceObjectFromInventoryToWorld();
            return;
        }

        if (uiPlacementRecepies == null)
        {
            return;
        }

        // As in the backpack path, selection 0 is the first slot.
        if (uiPlacementRecepies.currentSelectionAlt >= 0)
        {
            if (
                inventoryRecepies.Content[uiPlacementRecepies.currentSelectionAlt].itemType == EBIItemType.Building ||
                inventoryRecepies.Content[uiPlacementRecepies.currentSelectionAlt].itemType == EBIItemType.Recipe || 
                inventoryRecepies.Content[uiPlacementRecepies.currentSelectionAlt].itemType == EBIItemType.AutoRecipe
            )
            {
                // The recipe grid's selection indexes inventoryRecepies.Content directly; only
                // Building, Recipe and AutoRecipe entries go further.
                BIItem selectedRecipe = inventoryRecepies.Content[uiPlacementRecepies.currentSelectionAlt];

                if (selectedRecipe == null)
                {
                    return;
                }

                BIItemIngridient[] selectedRecipeIngridients = selectedRecipe.craftingIngridients;

                if (selectedRecipeIngridients == null || selectedRecipeIngridients.Length == 0)
                {
                    return;
                }

                bool canCraft = true;

                // Only ingredient counts are checked on this path; techType is not consulted.
                for (int j = 0; j < selectedRecipeIngridients.Length; j++)
                {

                    BIItem ingridient = collection.GetItemById(selectedRecipeIngridients[j].id);
                    ingridient.count = selectedRecipeIngridients[j].count;

                    if (!inventoryBackpack.CheckIfHasItem(ingridient))
                    {
                        canCraft = false;
                    }
                }

                if (canCraft)
                {
                    BIItem itemToPlace = collection.GetItemById(selectedRecipe.idCraft);
                    itemToPlace.count = 1;

                    // Starts true, so a prefab with no CWorldObjectBase can be placed on any
                    // surface here, unlike the backpack path.
                    bool canBePlaced = true;
                    bool noNeedToSave = false;
                    int itemId = itemToPlace.id;
                    CWorldObjectBase worldObject = itemToPlace.craftRepresentationPrefab.GetComponent<CWorldObjectBase>();
                    if (worldObject)
                    {
                        canBePlaced = worldObject.CheckIfCanBuildOnThisSurface(gameManager.world.GetSurfaceColorAt(buildingMarker.contentTransform.position));
                        noNeedToSave = worldObject.noNeedToSaveOnMap;
                    }

                    // Ingredients are taken only after both the surface check and the marker's
                    // blocked flag pass, so a failed placement costs nothing.
                    if (canBePlaced && !buildingMarker.isBlocked)
                    {
                        for (int j = 0; j < selectedRecipeIngridients.Length; j++)
                        {

                            BIItem ingridient = collection.GetItemById(selectedRecipeIngridients[j].id);
                            ingridient.count = selectedRecipeIngridients[j].count;
                            inventoryBackpack.TakeItem(ingridient);
                        }

                        // Objects flagged noNeedToSave are instantiated directly at the marker;
                        // the others go through world.CreateObject.
                        if (noNeedToSave)
                        {
                            GameObject newObject = Instantiate(itemToPlace.craftRepresentationPrefab);
                            newObject.transform.position = buildingMarker.contentTransform.position;
                        }
                        else
                        {
                            gameManager.world.CreateObject(itemToPlace.craftRepresentationPrefab, buildingMarker.contentTransform, true);
                        }
                        gameManager.world.UpdateNavigation();                        
                        gameManager.questDataBase.InformItemPlaced(itemId);
                        FMODEventInstance_pl_build.start();
                    }
                }

                // The recipe grid is redrawn even when nothing was crafted.
                uiPlacementRecepies.itemContainer.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Switches between the build and normal views. Colour correction is turned on only in build
    /// mode, the two cameras swap, and the joysticks are hidden while building.
    /// </summary>
    void SwitchToBuilderMode(bool isInBm)
    {
        //find colorCorrection camera effect component
        UnityStandardAssets.ImageEffects.ColorCorrectionCurves colorCorrectionComponent = gameManager.playerCamera.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();
        if (colorCorrectionComponent != null)
        {
            //enable it only in build mode if it exists
            colorCorrectionComponent.enabled = isInBm;
        }

        if (isInBm)
        {
            // The build camera starts from the normal camera's position so the view does not jump.
            gameManager.playerCameraBuild.transform.position = gameManager.playerCamera.transform.position;
            gameManager.playerCameraBuild.gameObject.SetActive(true);
            gameManager.playerCamera.gameObject.SetActive(false);
            uiJoystick.SetActive(false);
            uiJoystick2.SetActive(false);
        }
        else
        {
            gameManager.playerCameraBuild.gameObject.SetActive(false);
            gameManager.playerCamera.gameObject.SetActive(true);
            uiJoystick.SetActive(true);
            uiJoystick2.SetActive(true);
        }

        // Every object tagged BuildableItem is told the new mode; this scene-wide search runs on
        // each call.
        GameObject[] buildableObjects = GameObject.FindGameObjectsWithTag("BuildableItem");

        for (int i = 0; i < buildableObjects.Length; i++)
        {
            CBuildableItem buildable = buildableObjects[i].GetComponent<CBuildableItem>();
            if (buildable)
            {
                buildable.InBuilderMode(isInBm);
            }
        }
    }

    /// <summary>
    /// Dispatches click strings by exact ordinal comparison; any other string is ignored.
    /// </summary>
    void ClickReporter(string s)
    {
        if (s.Equals("openChest"))
        {
            OpenInventoryContainer();
        }
        else if (s.Equals("picklockChest"))
        {
            OpenLockPick();
        }
    }

    /// <summary>
    /// Hides the walk and pick buttons, shows the lock-pick view and sets raftLock while picking.
    /// </summary>
    public void OpenLockPick()
    {
        uiWalkButton.gameObject.SetActive(false);
        uiPickButton.gameObject.SetActive(false);
        locker.gameObject.SetActive(true);
        uiLocker.gameObject.SetActive(true);
        gameManager.playerInteraction.raftLock = true;
    }

    /// <summary>
    /// Only the walk button is restored; the pick button comes back from the polling coroutine
    /// within about 0.3 seconds.
    /// </summary>
    public void CloseLockPick()
    {
        uiWalkButton.gameObject.SetActive(true);
        locker.gameObject.SetActive(false);
        uiLocker.gameObject.SetActive(false);
        gameManager.playerInteraction.raftLock = false; 
    }

    /// <summary>
    /// Closes the lock-pick view like CloseLockPick, also releases the action lock, and unlocks
    /// chestToOpenWithLocker when one is set.
    /// </summary>
    public void LockUnlocked()
    {
        uiWalkButton.gameObject.SetActive(true);
        locker.gameObject.SetActive(false);
        uiLocker.gameObject.SetActive(false);
        gameManager.playerInteraction.LockActions(false);

        if (chestToOpenWithLocker)
        {
            chestToOpenWithLocker.UnlockChest();
        }
        gameManager.playerInteraction.raftLock = false;
    }

    /// <summary>
    /// Uses the selected quickbar item through a fresh BIItem filled by CopyValuesFrom, so count
    /// edits happen on that item, and the quickbar changes only through TakeItem.
    /// </summary>
    public void UseItemInQuickslot(RectTransform re)
    {
        BIItem itm = new BIItem();
        itm.CopyValuesFrom(inventoryQuickbar.GetSelectedItem());
        if (itm == null || itm.itemType == EBIItemType.Quest)
        {
            return;
        }

        // Any item whose textNote is longer than one character also opens the note view, whatever
        // its type.
        if (itm.textNote.Length > 1)
        {
            gameManager.uiNoteText.text = itm.textNote;
            gameManager.uiNote.SetActive(true);
        }

        if (itm.itemType == EBIItemType.Building)
        {
            // Building items open placement and go to the placing tab; since OpenPlacement
            // toggles, this closes placement if it was already shown.
            OpenPlacement();
            SwitchToPlacingInPlacementMenu();
        }
        else if (itm.itemType == EBIItemType.Food)
        {
            if (itm.count > 0)
            {
                // The count is set to 1 so one unit is consumed: with a stack of 4 berries,
                // TakeItem removes 1 and 3 remain.
                itm.count = 1;

                gameManager.playerStats.Heal(itm.healAmount);
                gameManager.playerStats.Eat(itm.foodAmount);
                gameManager.playerStats.Water(itm.waterAmount);


                inventoryQuickbar.TakeItem(itm, inventoryQuickbar.uiContainer.currentSelection);

                // A positive foodAmount picks the eat sound; anything else plays the drink sound.
                if (itm.foodAmount > 0)
                {
                    FMODEventInstance_pl_eat.start();
                }
                else
                {
                    FMODEventInstance_pl_drink.start();
                }

                // Eating can leave an item behind, created as one unit; if the backpack cannot
                // take it, it is dropped at the player.
                if (itm.itemSpawnAfterEat > 0)
                {
                    BIItem newItem = new BIItem();
                    newItem.CopyValuesFrom(gameManager.objectsCollection.GetItemById(itm.itemSpawnAfterEat));
                    newItem.count = 1;

                    inventoryBackpack.PutItem(newItem);

                    if (newItem.count > 0)
                    {
                        GameObject spawnedObject = Instantiate(newItem.worldRepresentationPrefab);
                        spawnedObject.transform.position = gameManager.playerObjectTransform.position;
                        CPickableItem pickable = spawnedObject.GetComponent<CPickableItem>();

                        if (pickable)
                        {
                            pickable.itemCount = newItem.count;
                            pickable.itemId = newItem.id;
                        }
                    }
                }
            }
        }
        else if (itm.itemType == EBIItemType.Recipe || itm.itemType == EBIItemType.AutoRecipe)
        {
            // Using a recipe moves one unit from the quickbar slot into inventoryRecepies and
            // shows a floating text with the recipe name.
            itm.count = 1;
            inventoryQuickbar.TakeItem(itm, inventoryQuickbar.uiContainer.currentSelection);

            inventoryRecepies.PutItem(itm);
            FloatingTextController.CreateFloatingText("+ Изучен рецепт " + itm.name, new Vector2(re.transform.position.x + 150, re.transform.position.y));
        }
    }

    /// <summary>
    /// Same handling as UseItemInQuickslot for the selected backpack item, with weapon equipping
    /// added.
    /// </summary>
    public void UseItemInBackpack(RectTransform re)
    {
        // On the quest-items tab the grid shows inventoryQuest: its selection is no backpack item.
        if (biUIInventoryBackpack.itemContainer != inventoryBackpack) return;
        BIItem itm = new BIItem();
        itm.CopyValuesFrom(inventoryBackpack.GetSelectedItem());

        if (itm == null || itm.itemType == EBIItemType.Quest)
        {
            return;
        }

        if (itm.textNote.Length > 1)
        {
            gameManager.uiNoteText.text = itm.textNote;
            gameManager.uiNote.SetActive(true);
        }

        //in placement menu
        if (itm.itemType == EBIItemType.Building)
        {
            OpenPlacement();
            SwitchToPlacingInPlacementMenu();
            // The building tab's selection is refreshed after switching to placing.
            uiBuildingInventoryBackpackUI.itemContainer.UpdateSelection();
        }
        else if (itm.itemType == EBIItemType.Food)
        {
            if (itm.count > 0)
            {
                itm.count = 1;
                gameManager.playerStats.Heal(itm.healAmount);
                gameManager.playerStats.Eat(itm.foodAmount);
                gameManager.playerStats.Water(itm.waterAmount);


                inventoryBackpack.TakeItem(itm, inventoryBackpack.uiContainer.currentSelection);

                if (itm.foodAmount > 0)
                {
                    FMODEventInstance_pl_eat.start();
                }
                else
                {
                    FMODEventInstance_pl_drink.start();
                }

                if (itm.itemSpawnAfterEat > 0)
                {
                    BIItem newItem = new BIItem();
                    newItem.CopyValuesFrom(gameManager.objectsCollection.GetItemById(itm.itemSpawnAfterEat));
                    newItem.count = 1;

                    inventoryBackpack.PutItem(newItem);

                    if (newItem.count > 0)
                    {
                        GameObject spawnedObject = Instantiate(newItem.worldRepresentationPrefab);
                        spawnedObject.transform.position = gameManager.playerObjectTransform.position;
                        CPickableItem pickable = spawnedObject.GetComponent<CPickableItem>();

                        if (pickable)
                        {
                            pickable.itemCount = newItem.count;
                            pickable.itemId = newItem.id;
                        }
                    }
                }
                
            }
        }
        else if (itm.itemType == EBIItemType.Recipe || itm.itemType == EBIItemType.AutoRecipe)
        {
            itm.count = 1;
            inventoryBackpack.TakeItem(itm, inventoryBackpack.uiContainer.currentSelection);

            inventoryRecepies.PutItem(itm);
            FloatingTextController.CreateFloatingText("+ Изучен рецепт " + itm.name, new Vector2(re.transform.position.x + 150, re.transform.position.y));
        }
        else if (itm.itemType == EBIItemType.Weapon)
        {
            // index stays -1 unless the quickbar reports the slot it used; when one is reported,
            // that slot becomes the selected one.
            int index = -1;
            inventoryBackpack.TakeItem(itm, inventoryBackpack.uiContainer.currentSelectionAlt);
            inventoryQuickbar.PutItem(itm, ref index);

            if (index >= 0)
            {
                inventoryQuickbar.uiContainer.DeselectOther(index);
                inventoryQuickbar.UpdateUI();
                inventoryQuickbar.UpdateSelection();
            }

            // A count left after PutItem means the quickbar was full. The weapon then swaps with
            // the selected quickbar item: that item is taken out, the new weapon goes into its
            // slot, and the old item goes back to the backpack. With no usable selection the
            // weapon goes back to the backpack.
            if (itm.count > 0)
            {
                BIItem previousEquippedWeapon = new BIItem();
                previousEquippedWeapon.CopyValuesFrom(inventoryQuickbar.GetSelectedItem());
                if (previousEquippedWeapon.count > 0 && inventoryQuickbar.uiContainer.currentSelectionAlt > -1)
                {
                    inventoryQuickbar.TakeItem(previousEquippedWeapon, inventoryQuickbar.uiContainer.currentSelectionAlt);
                    inventoryQuickbar.PutItem(itm, inventoryQuickbar.uiContainer.currentSelectionAlt);
                    inventoryBackpack.PutItem(previousEquippedWeapon);
                    inventoryQuickbar.uiContainer.DeselectOther(inventoryQuickbar.uiContainer.currentSelectionAlt);
                    inventoryQuickbar.UpdateUI();
                    inventoryQuickbar.UpdateSelection();

                }
                else
                {
                    inventoryBackpack.PutItem(itm);
                }
            }
        }
    }


    /// <summary>
    /// Only plays the close sound; the panels are hidden by other code.
    /// </summary>
    public void CloseStorageContainer()
    {
        FMODEventInstance_env_close_storage.start();
    }

    /// <summary>
    /// Releases all three input locks and plays the close sound without hiding any panel.
    /// </summary>
    public void CloseInventory()
    {
        c_interaction.LockActions(false);
        c_interaction.LockMouse(false);
        c_interaction.LockMouseRaycast(false);
        FMODEventInstance_env_close_backpack.start();
    }

    /// <summary>
    /// Drops the whole selected stack: the slot is cleared and one pickable is spawned at this
    /// object's position carrying the full count, so a stack of 12 becomes one pickable of 12.
    /// </summary>
    public void DropItemFromBackpack()
    {
        // On the quest-items tab the grid shows inventoryQuest: its selection is no backpack item.
        if (biUIInventoryBackpack.itemContainer != inventoryBackpack) return;
        BIItem itm = new BIItem();
        itm.CopyValuesFrom(inventoryBackpack.GetSelectedItem());

        if (itm == null || itm.itemType == EBIItemType.Quest)
        {
            return;
        }

        // Needs a selected slot, a non-empty stack and a world model; without the model nothing is
        // removed and only the log below runs.
        if (inventoryBackpack.uiContainer.currentSelection >= 0 && itm.count > 0 && itm.worldRepresentationPrefab != null)
        {
            inventoryBackpack.ClearItem(inventoryBackpack.uiContainer.currentSelection);
            inventoryBackpack.UpdateUI();

            GameObject spawnedObject = Instantiate(itm.worldRepresentationPrefab);
            spawnedObject.transform.position = transform.position;
            CPickableItem pickable = spawnedObject.GetComponent<CPickableItem>();

            if (pickable != null)
            {
                pickable.itemCount = itm.count;
                pickable.item.CopyValuesFrom(itm);
                pickable.item.count = pickable.itemCount;
            }

            FMODEventInstance_drop_item.start();
        }

        if (itm.worldRepresentationPrefab == null)
        {
            Debug.Log("There is no world representation model to drop this item!");
        }
    }

    /// <summary>
    /// Deletes the whole selected stack with no world object. It has the same conditions as
    /// dropping, so an item with no world model cannot be destroyed this way.
    /// </summary>
    public void DestroyItemFromBackpack()
    {
        // On the quest-items tab the grid shows inventoryQuest: its selection is no backpack item.
        if (biUIInventoryBackpack.itemContainer != inventoryBackpack) return;
        BIItem itm = new BIItem();
        itm.CopyValuesFrom(inventoryBackpack.GetSelectedItem());

        if (itm == null || itm.itemType == EBIItemType.Quest)
        {
            return;
        }

        if (inventoryBackpack.uiContainer.currentSelection >= 0 && itm.count > 0 && itm.worldRepresentationPrefab != null)
        {
            inventoryBackpack.ClearItem(inventoryBackpack.uiContainer.currentSelection);
            inventoryBackpack.UpdateUI();

            FMODEventInstance_destroy_item.start();
        }
    }

    /// <summary>
    /// The pickup sound plays only when the first slot holds something. Two passes run from slot 0:
    /// the first fills the backpack, the second the quickbar, and in each an emptied slot is
    /// cleared while the first slot with a remainder stops the pass. With [5 wood, 3 stone] and
    /// room for 6, the backpack gets 5 wood and 1 stone and the quickbar gets the other 2 stone.
    /// </summary>
    public void TakeAllFromContainer()
    {
        if(nearestContainer != null)
        {
            if (nearestContainer.Content[0].count > 0)
            {
                FMODEventInstance_env_open_backpack.start();
            }

            for (int i = 0; i < nearestContainer.Content.Length; i++)
            {
                inventoryBackpack.PutItem(nearestContainer.Content[i]);
                if (nearestContainer.Content[i].count == 0)
                {
                    nearestContainer.ClearItem(i);
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < nearestContainer.Content.Length; i++)
            {
                inventoryQuickbar.PutItem(nearestContainer.Content[i]);
                if (nearestContainer.Content[i].count == 0)
                {
                    nearestContainer.ClearItem(i);
                }
                else
                {
                    break;
                }
            }



            nearestContainer.UpdateUI();
            inventoryBackpack.UpdateUI();

            // Ends through the backpack toggle, which closes the view if it is already shown.
            OpenInventoryCraft();
        }
    }

    /// <summary>
    /// Each round starts a new coroutine instead of looping, so polling goes on for as long as the
    /// object stays active. The radius comes from playerInteraction.itemPickRadius.
    /// </summary>
    IEnumerator CheckForInteractiveObjectsAround(float timer)
    {
        yield return new WaitForSeconds(timer);
        Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, gameManager.playerInteraction.itemPickRadius, interactiveLayerMask);
        if (allOverlappingColliders.Length > 0)
        {
            uiPickButton.SetActive(true);
        }
        else
        {
            uiPickButton.SetActive(false);
        }
        StartCoroutine(CheckForInteractiveObjectsAround(0.3f));
    }

    /// <summary>
    /// While the reward panel is open, new rewards are added after the filled slots; otherwise they
    /// overwrite from slot 0. Filled slots are assumed to sit at the front. With 6 slots, 2 filled
    /// and 3 rewards, slots 2 to 4 get the rewards and slot 5 is cleared; rewards beyond the free
    /// slots are not copied.
    /// </summary>
    public void AddRewardAndShow(List<BIItem> rewards)
    {
        int itemsNow = 0;
        if(uiQuestRewards.activeInHierarchy)
        {
            foreach(BIItem itm in inventoryReward.Content)
            {
                if(itm.count > 0)
                {
                    itemsNow++;
                }
            }
        }

        int payloadSize = rewards.Count;
        for (int i = 0; i < inventoryReward.Content.Length - itemsNow; i++)
        {
            if (payloadSize > i)
            {
                inventoryReward.Content[i + itemsNow].CopyValuesFrom(rewards[i]);
            }
            else
            {
                inventoryReward.Content[i + itemsNow].Clear();
            }
        }

        inventoryReward.UpdateUI();

        uiQuestRewards.SetActive(true);
    }

}
