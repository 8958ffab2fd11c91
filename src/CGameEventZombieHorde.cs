/*
 * Runs a zombie horde as a marker that drifts toward a destination and spawns zombiesCount
 * zombies, locked onto the player, once the player comes within spawnDistance. A coroutine that
 * restarts itself ticks about once per second. It first counts countDown down on the marker. After
 * that, it reports the event id as a kill and destroys itself once every spawned zombie is dead,
 * spawns the horde when the player is close, and otherwise moves the marker and either carries the
 * zombies along or despawns them, keeping only survivors for the next spawn.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class CGameEventZombieHorde : CGameEvent
{
    public List<GameObject> zombiesPrefabs;
    public float spawnDistance;

    public int zombiesCount;
    public int countDown;
    public Vector3 hordeDestination;

    /// <summary>
    /// One entry per spawned zombie, in spawn order; entries become null when a dead zombie is
    /// removed, and the list is cleared on despawn.
    /// </summary>
    private List<GameObject> spawnedZombies = new List<GameObject>();
    private bool spawned;
    private CGameManager gameManager;

    public float hordeSpeed = 0.002f;

    /// <summary>
    /// How far the marker moved this tick (old minus new position); it is subtracted from each
    /// zombie so the group keeps its layout around the marker.
    /// </summary>
    private Vector3 shift;

    // Use this for initialization
    void Awake()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        // Replaces any inspector value of hordeDestination with a fixed point.
        hordeDestination = new Vector3(500, 1, 500);
        StartCoroutine(PlayerDistanceCheck());
    }

    IEnumerator PlayerDistanceCheck()
    {
        yield return new WaitForSeconds(1f);

        // While counting down, nothing else happens this tick. Example: countDown 3 shows 2, 1 and
        // 0 on the next three ticks, and the fourth tick runs the horde logic.
        if (countDown > 0)
        {
            countDown--;
            GetComponent<CSimpleMarkerPlacer>().SetMarkerText(countDown.ToString());
        }
        else
        {
            if (spawnedZombies.Count > 0)
            {
                // Null entries count as dead, so the event ends once every entry is null, lacks
                // CAIBase, or has health 0 or less.
                bool eventDone = true;
                for (int i = 0; i < zombiesCount; i++)
                {
                    if (spawnedZombies[i] == null) continue;
                    CAIBase zombieAI = spawnedZombies[i].GetComponent<CAIBase>();
                    if (zombieAI && zombieAI.parameters.health > 0)
                    {
                        eventDone = false;
                        break;
                    }
                }

                if (eventDone)
                {
                    gameManager.questDataBase.InformKill(id);
                    Destroy(this.gameObject);
                }
            }

            GetComponent<CSimpleMarkerPlacer>().SetMarkerText(string.Empty);
            // Distance from the player to the marker, lowered to the nearest live zombie when the
            // full list exists; every decision below uses it.
            float distance = Vector3.Distance(gameManager.playerObject.transform.position, transform.position);

            if (spawnedZombies.Count >= zombiesCount)
            {
                for (int i = zombiesCount - 1; i >= 0; --i)
                {
                    if (spawnedZombies[i] != null)
                    {
                        float spZDist = Vector3.Distance(gameManager.playerObject.transform.position, spawnedZombies[i].transform.position);
                        if (distance > spZDist) distance = spZDist;
                    }
                }
            }

            if (distance < spawnDistance)
            {
                if (!spawned)
                {
                    // Each zombie lands within 3 units of the marker on x and z, faces the
                    // destination and is forced onto the player without losing it; EnemySpotted
                    // runs once per zombie.
                    for (int i = 0; i < zombiesCount; i++)
                    {
                        GameObject newZombie = Instantiate(zombiesPrefabs[Random.Range(0, zombiesPrefabs.Count)]);
                        newZombie.transform.position = transform.position + new Vector3(Random.Range(-3f, 3f), 0, Random.Range(-3f, 3f));
                        newZombie.transform.LookAt(hordeDestination);

                        //Set as activated
                        gameManager.dayNightCycle.EnemySpotted();

                        spawnedZombies.Add(newZombie);

                        CAIZombie ai = newZombie.GetComponent<CAIZombie>();
                        if (ai)
                        {
                            ai.ForceTarget(gameManager.playerObject);
                            ai.neverLooseTarget = true;
                        }

                    }
                    gameManager.world.UpdateNavigation(1.5f);
                    spawned = true;
                }
            }
            else
            {
                // Example: with hordeSpeed 0.002 and the destination 1000 units away, the marker
                // moves 2 units this tick.
                shift = transform.position;
                this.transform.position = Vector3.Lerp(this.transform.position, hordeDestination, hordeSpeed);
                shift -= transform.position;

                // Within twice spawnDistance the zombies travel with the marker: dead ones are
                // destroyed and nulled, and the rest have NavMeshAgent turned off and are moved by
                // shift.
                if (spawnedZombies.Count == zombiesCount && distance < spawnDistance * 2)
                {
                    for (int i = zombiesCount - 1; i >= 0; --i)
                    {
                        if (spawnedZombies[i] != null)
                        {
                            NavMeshAgent nma = spawnedZombies[i].GetComponent<NavMeshAgent>();
                            CAIBase cai = spawnedZombies[i].GetComponent<CAIBase>();

                            if (cai != null && cai.parameters.health <= 0)
                            {
                                Destroy(spawnedZombies[i].gameObject);
                                spawnedZombies[i] = null;
                            }

                            if (nma != null)
                            {
                                nma.enabled = false;
                            }

                            if (spawnedZombies[i] != null)
                            {
                                spawnedZombies[i].transform.position -= shift;
                            }
                        }
                    }
                }
                else
                {
                    // Between two and four times spawnDistance the group is despawned, and
                    // zombiesCount drops to the survivors so a later spawn recreates only those.
                    // Example: 10 zombies with 3 null entries give 7.
                    if (spawnedZombies.Count == zombiesCount && distance < spawnDistance * 4)
                    {
                        //If the horde is far enough, zombies are destroyed for optimization
                        int survivors = zombiesCount;
                        for (int i = zombiesCount - 1; i >= 0; --i)
                        {
                            if (spawnedZombies[i] != null)
                            {
                                Destroy(spawnedZombies[i].gameObject);
                            }
                            else
                            {
                                survivors--;
                            }
                        }
                        zombiesCount = survivors;
                        spawnedZombies.Clear();
                        spawned = false;
                    }
                }

            }
        }

        // Restarts the coroutine, giving a loop of about one second for the life of the object.
        StartCoroutine(PlayerDistanceCheck());
    }

}
