/*
 * Every two seconds while enabled, sets the item's _XRayColor to the near colour when the player
 * is within five units and to the away colour otherwise.
 */
using UnityEngine;
using System.Collections;

public class CItemGlowNearPlayer : MonoBehaviour {

	[HideInInspector]
	public CGameManager gameManager;

	public Color nearPlayerXRayColor;
	public Color awayFromPlayerXRayColor;
	Material itemMaterial;
	float checkTimer = 2;
	float glowDistance = 5;

	public GameObject graphicObject;

	void Awake()
	{
		gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

		Renderer r = graphicObject.GetComponent<Renderer>();
		if (r != null)
		itemMaterial = r.material;
	}

	void OnEnable()
	{
		StartCoroutine(CheckGlow());
	}

	void OnDisable()
	{
		// Disabling the component alone stops no coroutine, and each check chains a new one.
		StopAllCoroutines();
	}

	IEnumerator CheckGlow()
	{
		// Without a renderer on graphicObject the loop ends at once and nothing is tinted.
		if (itemMaterial != null)
		{
		if (Vector3.Distance(gameManager.playerObject.transform.position, transform.position) < glowDistance)
		{
			itemMaterial.SetColor("_XRayColor", nearPlayerXRayColor);
		} else itemMaterial.SetColor("_XRayColor", awayFromPlayerXRayColor);
		yield return new WaitForSeconds(checkTimer);
		StartCoroutine(CheckGlow());
		} else yield return null;
	}
}
