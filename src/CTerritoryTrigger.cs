/*
 * When an object tagged Player enters, shows territoryText through the game manager's territory
 * text object. Further entries are then ignored for 60 seconds, using a flag that a coroutine sets
 * and clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CTerritoryTrigger : MonoBehaviour {

    CGameManager gameManager;
    public string territoryText;
    bool deactivated;

    void Awake()
    {
        GameObject GMObj = GameObject.Find("GAMEMANAGER");
        if (GMObj)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!deactivated && other.gameObject.tag == "Player")
        {
            gameManager.territoryTextText.text = territoryText;
            gameManager.territoryTextObject.SetActive(true);
            // Re-entering within that minute shows nothing.
            StartCoroutine(Deactivated(60));
        }
    }

    IEnumerator Deactivated(float timer)
    {
        deactivated = true;
        yield return new WaitForSeconds(timer);
        deactivated = false;
    }
}
