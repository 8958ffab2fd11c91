/*
 * Base component that holds an event's id, type and description; CGameEventZombieHorde derives
 * from it.
 */
using UnityEngine;

public class CGameEvent : MonoBehaviour
{
    public int id;
    public EGameEventType type;
    public string description;
}
