/*
 * Each time an object tagged Player enters, waits timer seconds, then activates every object in
 * one list and deactivates every object in the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CTriggerObjectActivator : MonoBehaviour {

    public List<GameObject> objectsToActivate;
    public List<GameObject> objectsToDeactivate;
    public float timer;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Each entry starts its own coroutine, so repeated entries repeat the switch; an
            // object in both lists ends inactive because deactivation runs last.
            StartCoroutine(StartTimer(timer));
            
        }
    }

    IEnumerator StartTimer(float time)
    {
        yield return new WaitForSeconds(time);

        foreach (GameObject obj in objectsToActivate)
        {
            obj.SetActive(true);
        }

        foreach (GameObject obj in objectsToDeactivate)
        {
            obj.SetActive(false);
        }
    }
    
}
