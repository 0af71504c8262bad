/*
 * Pages through the localized texts "tutorial1" to "tutorial3" and hides itself after the last;
 * Enter restarts at page one.
 */
using UnityEngine;

public class TutorialUI : MonoBehaviour {
	const int PAGE_COUNT = 3;

	public UILabel titleLabel;
	public UILabel contentsLabel;

	int page;

	public void Enter() {
		page = 1;
		titleLabel.text = SB.GET("tutorial");
		contentsLabel.text = SB.GET("tutorial" + page);
	}

	void OnClickNext() {
		SoundManager.Instance.PlaySound("Click");
		page++;

		// After the last page the tutorial closes.
		if(page > PAGE_COUNT) {
			gameObject.SetActive(false);
			return;
		}
		contentsLabel.text = SB.GET("tutorial" + page);
	}
}
