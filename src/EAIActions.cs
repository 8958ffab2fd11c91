/*
 * Lists the actions an AI character can be in, from idle through speak.
 */
using UnityEngine;
using UnityEngine.AI;

public enum EAIActions
{
    idle,
    walk,
    attack,
    death,
    stagger,
    search,
    eat,
    speak
}
