/*
 * Destroys its own GameObject once delay seconds have passed after Start.
 */
using UnityEngine;
using System.Collections;

public class DelayedDestroy : MonoBehaviour {
	public float delay;
	
	IEnumerator Start () {
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}
