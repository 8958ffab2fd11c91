/*
 * Shows text once when a collider tagged PlayerWatch enters the trigger. A plain zone sends
 * textToShow to the player's speech. An NPC zone shouts a random line from textsToShowList through
 * npcSpeech. The triggered flag blocks repeats, and it is cleared after untriggerTimer seconds
 * when that is positive, otherwise it stays set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSpeechZone : MonoBehaviour
{
    public string textToShow;
    public List<string> textsToShowList;
    private bool triggered = false;
    public bool isNPC = false;
    public CSpeech npcSpeech;
    CGameManager gameManager;

    private void Awake()
    {
        GameObject manager = GameObject.Find("GAMEMANAGER");
        if (manager)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }
    }

    public float untriggerTimer = 0;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerWatch")
        {
            if (!triggered)
            {
                if (!isNPC)
                {
                    gameManager.speechPlayer.ShowText(textToShow);
                    triggered = true;
                    if (untriggerTimer > 0)
                    {
                        StartCoroutine(untrigger(untriggerTimer));
                    }
                }
                else
                {
                    if (npcSpeech != null)
                    {
                        // Random.Range with integers excludes the upper bound, so any index can be
                        // picked. The list needs at least one entry.
                        npcSpeech.ShowText(textsToShowList[Random.Range(0, textsToShowList.Count)], true);
                        // An NPC zone with no npcSpeech never sets triggered, so each later entry
                        // tries again.
                        triggered = true;
                        if (untriggerTimer > 0)
                        {
                            StartCoroutine(untrigger(untriggerTimer));
                        }
                    }
                }
            }
        }
    }

    IEnumerator untrigger(float time)
    {
        yield return new WaitForSeconds(time);
        triggered = false;
    }
}
