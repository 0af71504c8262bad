/*
 * While playing, turns the turret toward the first police car in list order that is closer than 30
 * units. Aiming at the turret's own height limits it to yaw, and Slerp with t = fixedDeltaTime*10
 * (0.2 at a 0.02 step) eases the turn. With no car in range it idles by spinning 20 degrees per
 * second.
 */
using UnityEngine;

public class TankTurret : MonoBehaviour {
		
	void FixedUpdate () {
		if(PlayManager.Instance.State != GAME_STATE.PLAYING) {
			return;
		}

		bool hasTarget = false;
		foreach(PoliceCar car in PlayManager.Instance.policeCars) {
			if(car != null) {
				float distance = Vector3.Distance(transform.position, car.transform.position);
				
				// NPC의 차를 비추어라!
				if(distance < 30f) {
					hasTarget = true;
					Vector3 realTargetPos = new Vector3(car.transform.position.x, transform.position.y, car.transform.position.z);
					Vector3 dir = (realTargetPos - transform.position).normalized;
					
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), Time.fixedDeltaTime * 10f);
					break;
				}
			}
		}

		if(!hasTarget) {
			transform.Rotate(Vector3.up, Time.fixedDeltaTime * 20f);
		}
	}
}
