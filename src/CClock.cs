/*
 * Colours the hour segments of a dial: night hours get the night material with an evening segment
 * on each side, day hours get the day material, and SetTime turns the hand.
 */
using UnityEngine;
using System.Collections.Generic;

public class CClock : MonoBehaviour {

	public GameObject clockTimeRotator;

	public List<Renderer> timeSegmetRenderers;

	public Material nightMaterial;
	public Material eveningMaterial;
	public Material dayMaterial;

	public void SetNightHours(List<int> hours)
	{
		// Evening neighbours wrap round: night hours 0 to 3 give evening segments 11 and 4.
		int eve1 = hours[0] - 1;
		if (eve1 < 0) eve1 = 11;

		int eve2 = hours[hours.Count-1] + 1;
		if (eve2 > 11) eve2 = 0;

		for (int i = 0; i < hours.Count; i++)
		{
			timeSegmetRenderers[hours[i]].material = nightMaterial;
		}

		timeSegmetRenderers[eve1].material = eveningMaterial;
		timeSegmetRenderers[eve2].material = eveningMaterial;
	}

	public void SetDayHours(List<int> hours)
	{
		for (int i = 0; i < hours.Count; i++)
		{
			timeSegmetRenderers[hours[i]].material = dayMaterial;
		}
	}

	public void SetTime(float time)
	{
		// This turns 15 degrees per unit, with time 1 at zero: time 3 gives 7.5 * (6 - 2) = 30
		// degrees about z.
		clockTimeRotator.transform.rotation = Quaternion.Euler(0,0,7.5f*(time*2-2));
	}
}
