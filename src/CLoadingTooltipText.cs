/*
 * When the object wakes, shows one randomly picked tip: its text goes to whichever of the UI Text
 * and TextMesh are assigned, and its model, if set, is spawned as a child of objectPlace.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class CLoadingTooltipTextAndModel
{
	[TextArea(3,10)]
	public string toolTipText;
	public GameObject obj;
};

public class CLoadingTooltipText : MonoBehaviour
{
	public Text textObject;
	public TextMesh textMesh;
	public Transform objectPlace;
	public List<CLoadingTooltipTextAndModel> tooltips;

	void Awake()
	{
		int r = Random.Range(0, tooltips.Count);
		if(textMesh)
			textMesh.text = tooltips[r].toolTipText;
		if(textObject)
			textObject.text = tooltips[r].toolTipText;
		if(objectPlace && tooltips[r].obj)
			Instantiate(tooltips[r].obj, objectPlace);
	}
}
