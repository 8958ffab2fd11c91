using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Keeps the player's quests, on the object named "QUEST_BASE". The definitions come from a data
/// file under Resources; a taken quest is a copy of its definition in questsActive, and a handed-in
/// one sits in questsDone. Both lists are what the world save keeps.
/// </summary>
public class CQuestDataBase : MonoBehaviour
{
    public string questsFileName = "quests";

    [Header("Журнал квестов:")]
    public Transform questsTableContent;
    public GameObject questButtonPrefab;
    public BISimpleSelectionInfo questInfo;
    public Text questNameText;

    public List<CQuest> questsActive = new List<CQuest>();
    public List<CQuest> questsDone = new List<CQuest>();

    private CQuest[] quests;
    private CGameManager gameManager;

    void Awake()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

        // A missing file throws, as the item collection does.
        TextAsset file = Resources.Load(questsFileName) as TextAsset;
        quests = JsonUtility.FromJson<JQuestsData>(file.ToString()).quests;
    }

    /// <summary>
    /// The dialogue command addquest:ID sends the id as a string.
    /// </summary>
    public void AddQuest(string id)
    {
        int questId = 0;
        if (int.TryParse(id, out questId))
        {
            AddQuest(questId);
        }
    }

    /// <summary>
    /// A quest already taken or done is not added again. A get quest is checked against the
    /// backpack at once.
    /// </summary>
    public void AddQuest(int id)
    {
        if (GetQuest(questsActive, id) != null || GetQuest(questsDone, id) != null)
            return;

        CQuest quest = null;
        foreach (CQuest item in quests)
        {
            if (item.id == id)
            {
                // a copy, so the definition keeps no progress
                quest = JsonUtility.FromJson<CQuest>(JsonUtility.ToJson(item));
                break;
            }
        }

        if (quest == null)
        {
            Debug.LogError("No quest with id " + id);
            return;
        }

        questsActive.Add(quest);
        ShowNews("Новый квест: " + quest.name);

        PlayerInventoryUpdated();
    }

    /// <summary>
    /// Hands the quest in, whether or not its goal was reached: it moves to the done list and its
    /// reward goes to the player. Quests not taken are ignored.
    /// </summary>
    public void QuestComplete(int id)
    {
        CQuest quest = GetQuest(questsActive, id);
        if (quest == null)
            return;

        quest.status = ECQuestStatusDialogueStatus.complete;
        questsActive.Remove(quest);
        questsDone.Add(quest);

        GiveReward(quest);
    }

    /// <summary>
    /// Taken and not handed in yet, whether its goal is reached or not.
    /// </summary>
    public bool IsQuestActiveOrComplete(int id)
    {
        return GetQuest(questsActive, id) != null;
    }

    /// <summary>
    /// Goal reached, not handed in yet.
    /// </summary>
    public bool IsQuestComplete(int id)
    {
        CQuest quest = GetQuest(questsActive, id);
        return quest != null && quest.status == ECQuestStatusDialogueStatus.complete;
    }

    /// <summary>
    /// Handed in.
    /// </summary>
    public bool IsQuestDone(int id)
    {
        return GetQuest(questsDone, id) != null;
    }

    /// <summary>
    /// eventId is the id of a cleared game event (a zombie horde).
    /// </summary>
    public void InformKill(int eventId)
    {
        foreach (CQuest quest in questsActive)
        {
            if (quest.type == EQuestType.kill && quest.targetId == eventId)
            {
                quest.progress++;
                UpdateStatus(quest);
            }
        }
    }

    public void InformItemPlaced(int itemId)
    {
        foreach (CQuest quest in questsActive)
        {
            if (quest.type == EQuestType.place && quest.targetId == itemId)
            {
                quest.progress++;
                UpdateStatus(quest);
            }
        }
    }

    /// <summary>
    /// A get quest's progress is the count of its item in the backpack, so dropping items can take
    /// a complete quest back to inprogress.
    /// </summary>
    public void PlayerInventoryUpdated()
    {
        BIItem item = new BIItem();
        foreach (CQuest quest in questsActive)
        {
            if (quest.type == EQuestType.get)
            {
                item.id = quest.targetId;
                quest.progress = gameManager.playerInventory.inventoryBackpack.CountItems(item);
                UpdateStatus(quest);
            }
        }
    }

    /// <summary>
    /// One row per active quest under questsTableContent; the old rows are removed.
    /// </summary>
    public void LoadActiveToTable()
    {
        foreach (Transform row in questsTableContent)
        {
            Destroy(row.gameObject);
        }

        foreach (CQuest quest in questsActive)
        {
            GameObject row = Instantiate(questButtonPrefab, questsTableContent);
            CUIQuestButton button = row.GetComponent<CUIQuestButton>();
            button.questId = quest.id;
            button.infoText = quest.info + "\n" + quest.progress + " / " + quest.count;
            button.info = questInfo;
            button.SetName(quest.name);
        }
    }

    /// <summary>
    /// Shows the quest's name over the info panel, which the row fills with its text.
    /// </summary>
    public void SelectQuest(int questId)
    {
        CQuest quest = GetQuest(questsActive, questId);
        if (quest != null && questNameText)
        {
            questNameText.text = quest.name;
        }
    }

    CQuest GetQuest(List<CQuest> list, int id)
    {
        foreach (CQuest quest in list)
        {
            if (quest.id == id)
                return quest;
        }
        return null;
    }

    void UpdateStatus(CQuest quest)
    {
        if (quest.progress >= quest.count)
        {
            if (quest.status != ECQuestStatusDialogueStatus.complete)
            {
                quest.status = ECQuestStatusDialogueStatus.complete;
                ShowNews("Квест выполнен: " + quest.name);
            }
        }
        else
        {
            quest.status = ECQuestStatusDialogueStatus.inprogress;
        }
    }

    /// <summary>
    /// Marks the quests button and shows the short message, when the scene has them.
    /// </summary>
    void ShowNews(string message)
    {
        if (gameManager.unseenUpdatesQuests)
        {
            gameManager.unseenUpdatesQuests.UnseenAdded();
        }

        if (gameManager.questInfoMessageObject)
        {
            gameManager.questInfoMessageText.text = message;
            gameManager.questInfoMessageObject.SetActive(true);
        }
    }

    /// <summary>
    /// As the dialogue's additem: each reward item goes into the inventory, what does not fit is
    /// dropped at the player, and the reward panel shows the full counts.
    /// </summary>
    void GiveReward(CQuest quest)
    {
        List<BIItem> rewardList = new List<BIItem>();

        foreach (BIITemShort reward in quest.reward)
        {
            BIItem item = new BIItem(gameManager.objectsCollection.GetItemById(reward.id));
            item.count = reward.count;
            item.durabilityCurrent = item.durability;

            gameManager.playerInventory.Additem(item);

            if (item.count > 0)
            {
                if (item.worldRepresentationPrefab)
                {
                    GameObject instance = Instantiate(item.worldRepresentationPrefab);
                    instance.transform.position = gameManager.playerObjectTransform.position;
                    CPickableItem pItem = instance.GetComponent<CPickableItem>();
                    if (pItem)
                    {
                        pItem.item.CopyValuesFrom(item);
                        pItem.itemId = item.id;
                        pItem.itemCount = item.count;
                    }
                    else
                        Debug.LogError("And we spawned not pickable item");
                }
                else
                {
                    Debug.LogError("And no prefab to spawn item");
                }
            }

            item.count = reward.count;
            rewardList.Add(item);
        }

        gameManager.playerInventory.AddRewardAndShow(rewardList);
    }
}
