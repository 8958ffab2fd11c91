/*
 * Holds scene-wide references that other scripts use: player camera and object, inventory and
 * stats, day-night cycle, clock, world, weather, and the UI panels and texts for quests, dialogue,
 * map, notes and messages. CDayNightCycle and CEnemySpawner find it by the object name GAMEMANAGER
 * and read its clock, weather, world, player and speech references. Start publishes this instance
 * through the static manager field, caches the player transform and initializes floating text.
 * LeaveRaft forwards to whichever raft is stored as nearest.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is still null for any script that reads it in its own Awake.
    /// </summary>
    public static CGameManager manager;
    public Camera playerCamera;
    public Camera playerCameraBuild;
    public GameObject playerObject;
    /// <summary>
    /// Cached in Start; CEnemySpawner uses it to place spawns and to measure despawn distance.
    /// </summary>
    [HideInInspector] public Transform playerObjectTransform;
    public GameObject canvasPlayer;
    public GameObject playerControlUI;
    public CPlayerInventory playerInventory;
    public CPlayerStats playerStats;
    public ZPlayerInteraction playerInteraction;
    /// <summary>
    /// CEnemySpawner reads IsNight and lightNearby from it.
    /// </summary>
    public CDayNightCycle dayNightCycle;
    public CClock clock;
    public BIItemCollection objectsCollection;
    public CQuestDataBase questDataBase;
    public CWorld world;
    public CMapDrawer mapDrawer;

    public GameObject uiPanelStats;
    public GameObject uiContainerQuickbar;
    public GameObject uiMap;
    public GameObject uiBuildContainer;
    public GameObject uiCraftInventoryContainer;
    public GameObject uiQuestsContainer;

    public GameObject uiButtonEat;
    public GameObject uiQuestDialogue;
    public GameObject uiQuestDialogueOption1;
    public GameObject uiQuestDialogueOption2;
    public GameObject uiQuestDialogueOption3;
    public GameObject uiQuestDialogueOption4;
    public GameObject uiQuestDialogueOption5;
    public GameObject uiQuestDialogueOption6;
    public Text uiQuestDialogueStoryText;
    public Text uiQuestDialogueOption1Text;
    public Text uiQuestDialogueOption2Text;
    public Text uiQuestDialogueOption3Text;
    public Text uiQuestDialogueOption4Text;
    public Text uiQuestDialogueOption5Text;
    public Text uiQuestDialogueOption6Text;
    public CUIQuestDialogueControls uiQuestDialogueControls1;
    public CUIQuestDialogueControls uiQuestDialogueControls2;
    public CUIQuestDialogueControls uiQuestDialogueControls3;
    public CUIQuestDialogueControls uiQuestDialogueControls4;
    public CUIQuestDialogueControls uiQuestDialogueControls5;
    public CUIQuestDialogueControls uiQuestDialogueControls6;
    public CClickReporter pickLockReporterButton;
    public CClickReporter openLockReporterButton;
    public CClickReporter useReporterButton;

    public CRaftBase nearestRaft;
    public GameObject uiRaftLeaveButton;

    public CSpeech speechPlayer;
    public CameraSmoothFollow smoothCamera;

    public GameObject uiNote;
    public Text uiNoteText;

    public GameObject territoryTextObject;
    public Text territoryTextText;

    public CButtonUnseenUpdateManager unseenUpdatesQuests;
    public CButtonUnseenUpdateManager unseenUpdatesMap;
    public CButtonUnseenUpdateManager unseenUpdatesBlueprints;

    public GameObject questInfoMessageObject;
    public Text questInfoMessageText;

    public CGameEventManager gameEventManager;

    public CEnemyHealthBar enemyHealthBarShower;

    public GameObject uiDeathScreen;

    public GameObject uiLoadingScreen;
    /// <summary>
    /// Activated by CDayNightCycle just before each morning quicksave.
    /// </summary>
    public GameObject uiSavingMessage;

    public CWeather weather;

    // Use this for initialization
    public void Start()
    {
        manager = this;
        playerObjectTransform = playerObject.transform;
        FloatingTextController.Initialize();
    }

    public void LeaveRaft()
    {
        // Nothing in this class assigns nearestRaft, so it must be set before this is called.
        nearestRaft.LeaveRaft();
    }
}
