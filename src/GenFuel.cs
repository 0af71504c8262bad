/*
 * Stops a falling object once it sinks below height 1.5 by putting its rigidbody to sleep, pinning
 * y at 1.5 and turning its collider on.
 */
using UnityEngine;

public class GenFuel : MonoBehaviour {
	Rigidbody rigidBody;

	void Start() {
		rigidBody = GetComponent<Rigidbody>();
	}

	void Update() {
		// After the snap, y equals 1.5 and this test fails, so the block runs again only if the
		// object is pushed lower.
		if (transform.position.y < 1.5f) {
			rigidBody.Sleep();
			transform.position = new Vector3(transform.position.x, 1.5f, transform.position.z);
			GetComponent<Collider>().enabled = true;
		}
	}
}
