/*
 * Spins the assigned model about its local up axis at 50 degrees per second in physics steps, and
 * does nothing while itemModel is null.
 */
using UnityEngine;

public class Item : MonoBehaviour {
	public int positionIndex;
	public GameObject itemModel;

	void FixedUpdate() {
		if (itemModel != null)
			itemModel.transform.Rotate(Vector3.up * Time.fixedDeltaTime * 50f);
	}
}
