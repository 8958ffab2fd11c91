/*
 * At Awake, caches the CGameManager found on the GAMEMANAGER object and holds two inspector lists
 * of events; Update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGameEventManager : MonoBehaviour
{
    private CGameManager gameManager;
    public List<CGameEvent> gameEventsBase = new List<CGameEvent>();
    public List<CGameEvent> gameEventsCurrent = new List<CGameEvent>();

    void Awake()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
    }

    void Update()
    {

    }
}
