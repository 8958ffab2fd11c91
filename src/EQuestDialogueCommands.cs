/*
 * Serializable commands for quest dialogue, with none as the default zero value.
 */
using UnityEngine;

[System.Serializable]
public enum EQuestDialogueCommands {
    none, move, addquest, exit
}
