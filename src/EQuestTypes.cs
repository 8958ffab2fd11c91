/*
 * Quest goal kinds, plus a choice between complete and add for quest items.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum EQuestType
{
    kill, get, craft, place
}

[System.Serializable]
public enum ECQuestItemType
{
    complete, add
}
