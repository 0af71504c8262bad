/*
 * Spins the first child about the vertical axis at 20 degrees per second of physics time.
 */
using UnityEngine;

public class MainCarHolder : MonoBehaviour {

	void FixedUpdate () {
		if( transform.childCount > 0 && transform.GetChild(0) != null )
			transform.GetChild(0).gameObject.transform.Rotate(Vector3.up, Time.fixedDeltaTime * 20f);
	}
	
}
