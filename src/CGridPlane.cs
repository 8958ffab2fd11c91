/*
 * Moves the build marker to a clicked point and snaps it, unless the marker has started.
 */
using UnityEngine;

public class CGridPlane : MonoBehaviour
{
	public CDraggableBuildMarker buildMarker;

	private void MouseClick(Vector3 pos)
	{
		if( !buildMarker.started )
		{
			pos.y = buildMarker.transform.position.y;
			pos.x -= 1;
			pos.z -= 1;
			buildMarker.transform.position = pos;
			buildMarker.SnapToGrid();
		}
	}
}
