/*
 * Shows a speech bubble. ShowText sizes the font by text length, sets the text, activates the
 * bubble, optionally flags a shout, and schedules an automatic hide after 3 s. If lookAtCam is
 * set, a repeating coroutine keeps the bubble turned with the camera while it is shown. A call
 * while a bubble is already showing stops all running coroutines first, so an earlier hide timer
 * cannot close the new text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class CSpeech : MonoBehaviour
{
    public GameObject speechController;
    public Animator speechAnimator;
    public Text speechText;
    private bool alreadyRunning = false;
    public bool lookAtCam=false;
    CGameManager gameManager;

    private void Awake()
    {
        GameObject manager = GameObject.Find("GAMEMANAGER");
        if (manager)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }
    }

    public void ShowText(string text, bool shout = false)
    {
        TextScale(text.Length);
        speechText.text = text;
        speechController.SetActive(true);
        if (speechAnimator)
        {//если есть аниматор у плашки, задаем в нем переменную Shout
            speechAnimator.SetBool("Shout", shout);
        }

        if (alreadyRunning)
        {
            StopAllCoroutines();
            speechController.SetActive(true);
            if (lookAtCam)
            {
                StartCoroutine(Facing(0.01f));
            }
            StartCoroutine(AutoHide(3.0f));
        }
        else
        {
            if (lookAtCam)
            {
                StartCoroutine(Facing(0.01f));
            }
            StartCoroutine(AutoHide(3.0f));
        }
    }

    /// <summary>
    /// Longer text gets smaller type. 44 or more characters give 20, 30 characters give 30, and 6
    /// or fewer give 80.
    /// </summary>
    private void TextScale(int length)
    {
        if (length >= 44)
        {
            speechText.fontSize = 20;
        }
        else if (length >= 34)
        {
            speechText.fontSize = 25;
        }
        else if (length >= 26)
        {
            speechText.fontSize = 30;
        }
        else if (length >= 12)
        {
            speechText.fontSize = 40;
        }
        else if (length >= 11)
        {
            speechText.fontSize = 50;
        }
        else if (length >= 9)
        {
            speechText.fontSize = 50;
        }
        else if (length >= 8)
        {
            speechText.fontSize = 60;
        }
        else if (length >= 7)
        {
            speechText.fontSize = 70;
        }
        else if (length <= 6)
        {
            speechText.fontSize = 80;
        }
    }

    IEnumerator AutoHide(float time)
    {
        // The flag stays true for the whole display and tells ShowText and Facing that a bubble is
        // showing.
        alreadyRunning = true;
        yield return new WaitForSeconds(time);

        speechController.SetActive(false);
        alreadyRunning = false;
    }
    IEnumerator Facing(float time)
    {
        if (lookAtCam)
        {
            // Matches the camera's rotation rather than pointing at its position, so the bubble
            // stays parallel to the screen. This needs gameManager, which Awake sets only if
            // GAMEMANAGER exists.
            transform.LookAt(transform.position + gameManager.playerCamera.transform.rotation * Vector3.forward, gameManager.playerCamera.transform.rotation * Vector3.up);
        }
        yield return new WaitForSeconds(time);
        // Each pass starts the next one until AutoHide clears the flag or StopAllCoroutines ends
        // the chain.
        if (alreadyRunning)
        {
            StartCoroutine (Facing(time));
        }
    }
}
