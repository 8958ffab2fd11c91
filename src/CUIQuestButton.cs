/*
 * Labels a quest button and, when it has an info panel, selects its quest in the game manager's
 * quest database, then shows the panel with the button's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIQuestButton : MonoBehaviour
{
    public int questId;
    public string infoText;
    public Text nameText;
    public BISimpleSelectionInfo info;
    private CGameManager gameManager;
    

    private void Awake()
    {
        // Looks up the manager by object name once, so a scene needs an object named GAMEMANAGER
        // with a CGameManager component before ShowInfo runs.
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
    }

    public void SetName( string s )
    {
        nameText.text = s;
    }

    public void ShowInfo()
    {
        if(info != null)
        {
            gameManager.questDataBase.SelectQuest(questId);
            info.gameObject.SetActive(true);
            info.ShowText(infoText);
        }
    }
}
