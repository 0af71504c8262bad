/*
 * Shows and hides a loading panel with a message; the instance is found in the scene on first
 * access.
 */
using UnityEngine;
using System.Collections;

public class LoadingUI : MonoBehaviour {
	public UIPanel myPanel;
	public UILabel label;
	static LoadingUI instance;
	
	public static LoadingUI Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType<LoadingUI>();
			}
			
			return instance;
		}
	}

	/// <summary>
	/// While set, EndLoading leaves the panel up, so a timed loading stays visible for its full
	/// time even if other code ends loading early.
	/// </summary>
	bool duringForcedLoading = false;
	
	public void StartLoading(string loadingMessage = null) {
		// A null or empty message falls back to SB.GET("Loading").
		if(!string.IsNullOrEmpty(loadingMessage)) {
			label.text = loadingMessage;
		} else {
			label.text = SB.GET("Loading");
		}
		myPanel.gameObject.SetActive(true);
	}
	
	public void EndLoading() {
		if(duringForcedLoading == false) {
			myPanel.gameObject.SetActive(false);
		}
	}
	
	public void StartLoadingWithTime(float time, string loadingMessage = null) {
		StartCoroutine(ILoadingWithTime(loadingMessage, time));
	}
	
	IEnumerator ILoadingWithTime(string loadingMessage, float time) {
		duringForcedLoading = true;
		StartLoading(loadingMessage);
		yield return new WaitForSeconds(time);
		duringForcedLoading = false;
		EndLoading();
	}
}
