/*
 * On Awake it looks up the object named GAMEMANAGER and reports to its dayNightCycle. A despot
 * instance makes one EnemyDespotted call. Any other instance makes one EnemySpotted call at once,
 * then after delay seconds makes 22 more and turns off scene fog. An object named GAMEMANAGER that
 * carries a CGameManager must exist before this Awake runs.
 */
using UnityEngine;
using System.Collections;

public class CEnemyAutoSpot : MonoBehaviour {
    [HideInInspector]
    public CGameManager gameManager;
    public float delay;
    public bool despot;

	void Awake ()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        if (!despot)
        {
            gameManager.dayNightCycle.EnemySpotted();
            StartCoroutine(DelayCoroutine(delay));
        }
        else
        {
            gameManager.dayNightCycle.EnemyDespotted();
        }
	}

    /// <summary>
    /// This runs as a coroutine on this component. If the object is deactivated or destroyed before
    /// timer seconds pass, the coroutine stops, and neither the extra calls nor the fog change
    /// happen.
    /// </summary>
    IEnumerator DelayCoroutine(float timer)
    {
        //Spotting 22 enemies to prevent despot
        yield return new WaitForSeconds(timer);
        gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted();
        gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted();
        gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted(); gameManager.dayNightCycle.EnemySpotted();
        RenderSettings.fog = false;
    }
}
