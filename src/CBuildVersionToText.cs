/*
 * Shows the build's version, prefixed with "v.", in the assigned UI Text once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBuildVersionToText : MonoBehaviour {

	public Text versionToText;

	void Start () {
		versionToText.text = "v." + Application.version;
	}
	
}
