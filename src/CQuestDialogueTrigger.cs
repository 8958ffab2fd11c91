/*
 * Opens the assigned quest dialogue when MouseClick runs while the Player-tagged object is within
 * 5 world units. Awake caches the renderer of materialObject, the player and the hover listener on
 * CanvasPlayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class CQuestDialogueTrigger : MonoBehaviour
{
    //world basic quest trigger (for example entry to cave, witch near hose...)

    public CQuestDialogueDataBase questDialogue;

    public GameObject materialObject;
    public Color colorFrom;
    public Color colorTo;

    private Renderer rend;

    private GameObject player;

    private MyUIHoverListener uiListener;

	private void Awake()
    {
        rend = materialObject.GetComponent<Renderer>();

        player = GameObject.FindGameObjectWithTag("Player");

        uiListener = GameObject.Find("CanvasPlayer").GetComponent<MyUIHoverListener>();
    }

    private void MouseClick()
    {
        // Strictly less than 5 units. ShowDialogue toggles, so a second click in range closes the
        // dialogue.
        if(Vector3.Distance(player.transform.position, transform.position) < 5)
        {
            questDialogue.ShowDialogue();
        }
    }

    private void OnMouseDown()
    {
    }
}
