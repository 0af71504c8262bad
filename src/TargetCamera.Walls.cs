using UnityEngine;

public partial class TargetCamera {

	/*-------------------------벽에 가려지면 카메라를 당긴다-----------------------*/
	void CompensateForWalls(Vector3 fromObject, ref Vector3 toTarget)
	{
		RaycastHit wallHit = new RaycastHit();
		// A building between the look-at point and the wanted position pulls the camera to the hit
		// point, so the target stays in view.
		if (Physics.Linecast(fromObject, toTarget, out wallHit, avoidLayerMask))
		{
			toTarget = wallHit.point;
		}
	}
}
