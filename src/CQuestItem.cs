/*
 * Lets a collectable object add or complete one quest in the game manager's quest database.
 */
using UnityEngine;

public class CQuestItem : MonoBehaviour
{

    public int questID;

    public ECQuestItemType actionType;

    private CGameManager gameManager;

	void Awake ()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
    }

    /// <summary>
    /// complete finishes questID, add starts it, and any other action type does nothing.
    /// </summary>
    public void ItemCollected()
    {
        if (actionType == ECQuestItemType.complete)
            gameManager.questDataBase.QuestComplete(questID);
        else
        if (actionType == ECQuestItemType.add)
            gameManager.questDataBase.AddQuest(questID);
    }

}
