/*
 * Each frame, stores whether the pointer is over a UI element so other code can read isUIOverride;
 * this needs a current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyUIHoverListener : MonoBehaviour {

    public bool isUIOverride { get; private set; }

	void Update ()
    {
        isUIOverride = EventSystem.current.IsPointerOverGameObject();
    }
}
