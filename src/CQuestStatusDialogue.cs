/*
 * Pairs a quest ID and the quest status it needs with a story JSON string.
 */
using UnityEngine;

[System.Serializable]
public enum ECQuestStatusDialogueStatus
{
    complete,
    inprogress,
    none
}

[System.Serializable]
public struct CQuestStatusDialogue
{
    public int questID;
    public ECQuestStatusDialogueStatus statusNeeded;
    public string storyJSON;
}
