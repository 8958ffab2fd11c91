/*
 * Passes damage received here on to the CAIPigeon on resendTo, ignoring it when there is none.
 */
using UnityEngine;

public class CDamageResender : MonoBehaviour {

	public GameObject resendTo;

	private void TakeDamage(CDamage damage)
	{
		CAIPigeon AIscript = resendTo.GetComponent<CAIPigeon>();

		if(AIscript)
		{
			AIscript.TakeDamage(damage);
		}
	}
}
