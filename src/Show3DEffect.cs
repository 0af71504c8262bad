/*
 * Each frame, projects a point on the target, offset along the target's own axes, into screen
 * space with the game camera. It then places this object at that screen point through its own
 * camera, so an effect drawn by a second camera follows a world object.
 */
using UnityEngine;

public class Show3DEffect : MonoBehaviour {

	public Camera gameCamera;
	public Camera myCamera;
	public GameObject target;
	public Vector3 offset = Vector3.zero;
	
	void Update () {
		if(target == null)
			return;
		
		Vector2 vec = gameCamera.WorldToScreenPoint(target.transform.position + target.transform.right * offset.x + target.transform.up * offset.y + target.transform.forward * offset.z);
		transform.position = myCamera.ScreenToWorldPoint(vec);
	}
}
