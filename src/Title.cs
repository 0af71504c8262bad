/*
 * Loads the scene named town whenever GotoTown is invoked.
 */
using UnityEngine;

public class Title : MonoBehaviour {

	public void GotoTown()
	{
		Application.LoadLevel ("town");
	}
}
