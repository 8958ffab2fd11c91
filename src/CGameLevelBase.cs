/*
 * Starts a level. At Awake it chooses between a new game and a loaded one based on the main menu,
 * then hides that menu. After short delays it marks map updates as seen, shows the player controls
 * and switches the listed objects on or off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CGameLevelBase : MonoBehaviour
{
    public List<GameObject> objectsToActivate;
    public List<GameObject> objectsToDeactivate;

    private CGameManager gameManager;
    private CMainMenu mainMenu;

    void Awake()
    {
        GameObject gm = GameObject.Find("GAMEMANAGER");
        if (gm)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }
        mainMenu = null;
        GameObject mm = GameObject.Find("MAINMENU");
        if (mm)
        {
            mainMenu = mm.GetComponent<CMainMenu>();
        }

        // A new game starts only when a main menu exists and reports that no save needs loading;
        // with no menu, StartGame runs.
        if (mainMenu && !mainMenu.isLoadSaveNeeded)
        {
            gameManager.world.StartNewGame();
        }
        else
        {
            gameManager.world.StartGame();
        }

        if (mm)
        {
            mm.SetActive(false);
        }        

        StartCoroutine(LevelStartScript());
    }

    IEnumerator LevelStartScript()
    {                
        yield return new WaitForSeconds(0.1f);

        if (gameManager.unseenUpdatesMap)
        {
            gameManager.unseenUpdatesMap.SeenAll();
        }

        yield return new WaitForSeconds(1);

        gameManager.playerControlUI.SetActive(true);

        foreach(GameObject g in objectsToActivate)
        {
            g.SetActive(true);
        }

        foreach (GameObject g in objectsToDeactivate)
        {
            g.SetActive(false);
        }
    }
}
