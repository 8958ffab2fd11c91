/*
 * Drifts the object 0.01 units along its local forward axis each frame.
 */
using UnityEngine;

public class CCloud : MonoBehaviour {

	void Update () {
        	transform.Translate(Vector3.forward * 0.01f);
	}
}
