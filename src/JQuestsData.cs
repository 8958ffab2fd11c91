using UnityEngine;

/// <summary>
/// The quests data file read by CQuestDataBase: {"quests":[{...CQuest...}]}.
/// </summary>
[System.Serializable]
public class JQuestsData
{
    public CQuest[] quests;
}
