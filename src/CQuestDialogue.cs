using UnityEngine;

/// <summary>
/// The dialogue data of one CQuestDialogueDataBase.
/// </summary>
public class CQuestDialogue
{
    public JSONQuestData quest;

    /// <summary>
    /// name is a resource name (a TextAsset under Resources) holding a JSONQuestData. The first file
    /// becomes the data; every later one is merged into it by story id (JSONQuestData.UpdateData).
    /// A missing asset throws.
    /// </summary>
    public void LoadFromJson(string name)
    {
        TextAsset file = Resources.Load(name) as TextAsset;
        JSONQuestData data = JsonUtility.FromJson<JSONQuestData>(file.ToString());

        if (quest == null)
            quest = data;
        else
            quest.UpdateData(data);
    }
}
