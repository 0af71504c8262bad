/*
 * Shows a floating reward text with the coin and score amounts, restarting every UITweener on the
 * object from its beginning. On a perfect result it also spawns an effect prefab under the game
 * UI.
 */
using UnityEngine;

public class EarnedLabel : MonoBehaviour {
	UITweener[] tweeners;
	UILabel label;
	
	// Use this for initialization
	void Start () {
		tweeners = GetComponents<UITweener>();
		label = GetComponent<UILabel>();
	}
	
	public void ShowEffect(int coin, int score, bool isPerfect) {
		label.text = "[FFFF00]+" + coin + " " + SB.GET("coin") + "[-]\n+" + score + " " + SB.GET("score");
		
		foreach(UITweener tween in tweeners) {
			tween.ResetToBeginning();
			tween.PlayForward();
		}
		
		if(isPerfect) {
			GameObject effect = Instantiate(Resources.Load("Prefab/Effect/PerfectEffect")) as GameObject;
			effect.transform.parent = PlayManager.Instance.gameUI.transform;
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// May run before Start, so it fetches the components itself when they are missing. It stops
	/// all tweens and hides the label by setting its alpha to zero.
	/// </summary>
	public void Reset() {
		if(tweeners == null) {
			tweeners = GetComponents<UITweener>();
			label = GetComponent<UILabel>();
		}
		
		foreach(UITweener tween in tweeners) {
			tween.enabled = false;
		}
		label.alpha = 0f;
		// 리셋
	}
}
