/*
 * Turns the listed objects on one at a time, one short wait apart, each time this component is
 * enabled. On disable it stops any activation still running and turns every object off at once,
 * skipping missing entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CMonumentCoroutinedActivation : MonoBehaviour {

    public GameObject[] objects;
    WaitForSeconds shortWait = new WaitForSeconds(0.01f);

    void OnDisable()
    {
        StopAllCoroutines();
        foreach (GameObject obj in objects)
        {
            if (obj)
            {
                obj.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        StartCoroutine(ActivationCoroutine(true));
    }

    IEnumerator ActivationCoroutine(bool activate)
    {
        foreach (GameObject obj in objects)
        {
            yield return shortWait;
            if (obj)
            {
                obj.SetActive(activate);
            }
        }
    }
}
