/*
 * Each physics step, points the arrow at the first passenger's destination and labels it with that
 * destination's name and distance. The direction is measured flat on the ground, relative to where
 * the camera faces. When there is no player or the player is not boarding, every child renderer
 * and the label are switched off. They are switched on again once boarding resumes.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	Transform targetPosition;
	
	public UILabel distanceLabel;
	public Renderer arrowModel;
	
	/// <summary>
	/// Holds whether the renderers are on, so the GetComponentsInChildren toggle runs only when the
	/// state changes and not on every step.
	/// </summary>
	bool visible = true;
	
	void Start () {
		
	}

	void FixedUpdate() {
		if(PlayManager.Instance.player == null || !PlayManager.Instance.player.IsBoarding) {
			if(visible) {
				Renderer[] arr = gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in arr) {
					r.enabled = false;
				}
				distanceLabel.enabled = false;
				visible = false;
			}
			return;
		}
		
		if(!visible) {
			Renderer[] arr = gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in arr) {
				r.enabled = true;
			}
			distanceLabel.enabled = true;
			visible = true;
		}
		
		targetPosition = PlayManager.Instance.player.passengers[0].destination.transform;
		
		Vector3 cameraForward = new Vector3(PlayManager.Instance.targetCamera.transform.forward.x, 0f, PlayManager.Instance.targetCamera.transform.forward.z);
		Vector3 towardTheTarget = targetPosition.position - PlayManager.Instance.targetCamera.transform.position;
		towardTheTarget = (new Vector3(towardTheTarget.x, 0f, towardTheTarget.z)).normalized;
		// Vector3.Angle is unsigned (0 to 180 degrees), so the dot with the camera's right vector
		// picks the side. A target 90 degrees to the left gives a yaw of -90.
		float dotToTarget = Vector3.Dot(PlayManager.Instance.targetCamera.transform.right, towardTheTarget);
		float rot = ((dotToTarget < 0f) ? -1f : 1f) * Vector3.Angle(cameraForward, towardTheTarget);
		transform.localRotation = Quaternion.Euler(0f, rot, 0f);
		
		// Measured from the player, not the camera, and scaled by 1.5 for display. A world
		// distance of 20 shows as "30m".
		float distance = Vector3.Distance(PlayManager.Instance.player.transform.position, targetPosition.position);
		distance *= 1.5f; // 미터단위변경
		
		distanceLabel.text = SB.GET(PlayManager.Instance.player.passengers[0].destination.gameObject.name) + "\n" + distance.ToString("0") + "m";
	}
}
