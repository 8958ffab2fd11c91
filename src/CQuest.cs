using UnityEngine;

/// <summary>
/// One quest: a definition in the quests data file, and a copy of it in the quest base's active or
/// done list, which the world save keeps. A quest in the active list is inprogress until its goal
/// is reached, then complete; handing it in moves it to the done list.
/// </summary>
[System.Serializable]
public class CQuest
{
    public int id;
    public string name = string.Empty;
    public string info = string.Empty;

    public EQuestType type;
    // item id for get/craft/place, game event id for kill
    public int targetId;
    public int count = 1;
    public int progress;

    public ECQuestStatusDialogueStatus status = ECQuestStatusDialogueStatus.inprogress;

    // item ids and counts, resolved through the item collection when rewarded
    public BIITemShort[] reward;
}
