/*
 * Passes a UI button's option clicks and its reset request to the dialogue that ShowDialogue last
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIQuestDialogueControls : MonoBehaviour
{

    public CQuestDialogueDataBase currentQuestDialogueBase;

    public void OptionClick(int opt)
    {
        // Until a dialogue has been opened the field is null, and clicks do nothing.
        if (currentQuestDialogueBase != null)
            currentQuestDialogueBase.OptionClick(opt);
    }

    public void DropCurrentDialogueToStart()
    {
        if(currentQuestDialogueBase!=null)
        {
            currentQuestDialogueBase.DropCurrentDialogueToStart();
        }
    }
}
