/*
 * Checks the day-night cycle every four seconds. At night with no light near the player it may
 * spawn an enemy aimed at the player, and every check removes tracked enemies more than 100 units
 * from the player. The loop restarts itself each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CEnemySpawner : MonoBehaviour
{
    private CGameManager gameManager;
    public GameObject enemyToSpawn;
    /// <summary>
    /// One instance reused by every cycle.
    /// </summary>
    private WaitForSeconds longWait = new WaitForSeconds(4.0f);
    /// <summary>
    /// Enemies spawned here; its count caps spawning at four.
    /// </summary>
    private List<GameObject> enemies = new List<GameObject>();

    // Use this for initialization
    void Awake()
    {
        GameObject gameManagerObject = GameObject.Find("GAMEMANAGER");
        if (gameManagerObject)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }

        StartCoroutine(CheckIfNeedSpawnAnythingCycle());
    }

    IEnumerator CheckIfNeedSpawnAnythingCycle()
    {
        yield return longWait;
        // Without a cycle nothing spawns or despawns, but the loop still restarts.
        if (gameManager.dayNightCycle)
        {
            if (gameManager.dayNightCycle.IsNight())
            {
                if (!gameManager.dayNightCycle.lightNearby)
                {
                    SpawnEnemy();
                }

                DespawnEnemies(false);
            }
            else
            {
                DespawnEnemies(false);
            }
        }

        StartCoroutine(CheckIfNeedSpawnAnythingCycle());
    }

    private void SpawnEnemy()
    {
        // Int ranges exclude the top: 6 to 19 of -20..19 is a 14-in-40 spawn chance, and the
        // speech line shows 9 times in 35.
        if (enemies.Count < 4 && Random.Range(-20, 20) > 5)
        {
            if (Random.Range(-20, 15) > 5)
            {
                gameManager.speechPlayer.ShowText("КАЖЕТСЯ Я ЧТО ТО СЛЫШАЛ", false);
            }

            GameObject enemy = Instantiate(enemyToSpawn, transform);
            enemies.Add(enemy);
            // The flattened direction puts the enemy 20 units from the player; if both rolls are
            // 0, Normalize yields zero and it spawns on the player.
            Vector3 randomVector = new Vector3(Random.Range(-20, 20), 0.0f, Random.Range(-20, 20));
            randomVector.Normalize();
            enemy.transform.position = gameManager.playerObjectTransform.position + randomVector * 20;
            CAIZombie aiController = enemy.GetComponent<CAIZombie>();
            if (aiController)
            {
                aiController.onEnablePosition = enemy.transform.position;
                aiController.ForceTarget(gameManager.playerObject);
                aiController.isAlarmed = true;
                gameManager.dayNightCycle.EnemySpotted();
            }
        }
    }

    private void DespawnEnemies(bool forced)
    {
        int enemiesTotal = enemies.Count;
        if (enemiesTotal == 0)
        {
            return;
        }

        // Walks backward so RemoveAt does not shift unvisited entries.
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (forced || Vector3.Distance(enemies[i].transform.position, gameManager.playerObjectTransform.position) > 100)
            {
                Destroy(enemies[i]);
                enemies.RemoveAt(i);
            }
        }
    }
}
