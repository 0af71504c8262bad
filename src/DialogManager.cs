using UnityEngine;
using System.Collections;

public class DialogManager : MonoBehaviour {
	static DialogManager instance;

	public static DialogManager Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType(typeof(DialogManager)) as DialogManager;
			}
			return instance;
		}
	}

	public GameObject messageObject;
	public UILabel messageLabel;

	/// <summary>
	/// Shows the message for the given seconds; a new message replaces the one still showing.
	/// </summary>
	public void ShowSimpleMessage(string message, float time) {
		StopCoroutine("IShowSimpleMessage");
		messageLabel.text = message;
		messageObject.SetActive(true);
		StartCoroutine("IShowSimpleMessage", time);
	}

	IEnumerator IShowSimpleMessage(float time) {
		yield return new WaitForSeconds(time);
		messageObject.SetActive(false);
	}
}
