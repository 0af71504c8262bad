/*
 * Shows a carousel of passengers in which the centered one is enlarged, animated and described,
 * and lets the player spend coins to level it up. AttachPassengers builds one entry per
 * PassengerDataManager.passengers item, only once, tagging each with its list position in
 * CarShopContent.carIndex. OnCentered, registered in Awake, uses that index to fill the name,
 * level bonus, earnings, kill count and experience bar from MyPlayerPrefs keys prefixed by the
 * passenger's UPID. OnClickLevelUp charges the level's cost, levels the passenger up, re-centers
 * to refresh the details and updates the stars.
 */
using UnityEngine;

public class PassengerView : MonoBehaviour {
	
	public GameObject parentObj;
	
	UICenterOnChild centerOn;
	
	bool isInitialized = false;
	/// <summary>
	/// Kept so its scale and animation can be reset when another entry is centered.
	/// </summary>
	GameObject lastCenteredObject;
	/// <summary>
	/// Index into PassengerDataManager.passengers for the centered entry; it starts at 0, so the
	/// first attach centers the first passenger.
	/// </summary>
	int currentIndex;
	
	public UILabel nameLabel;
	public UILabel contentsLabel;
	public UITexture expBar;
	public GameObject levelupButton;
	
	void Awake() {
		centerOn = GetComponentInChildren<UICenterOnChild>();
		// The center callback is registered before the passengers are attached, but it ignores
		// events until AttachPassengers has built the grid.
		centerOn.onCenter = OnCentered;
	}

	void Update() {
		// Escape does the same as OnClickOk and returns to the menu.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			PlayManager.Instance.passengerUI.gameObject.SetActive(false);
			PlayManager.Instance.menuUI.gameObject.SetActive(true);

			PlayManager.Instance.SetFreeCoinButton();
		}
	}
	
	public void Enter() {
	}

	void OnCentered(GameObject centeredObject) {
		
		// Ignores centering until the grid is built, since before that the entries and their
		// CarShopContent do not exist.
		if(isInitialized == false) return;

		currentIndex = centeredObject.GetComponent<CarShopContent>().carIndex;
		
		if(lastCenteredObject != null) {
			lastCenteredObject.GetComponentInChildren<Animator>().CrossFade("Idle", .5f);
			// The previous entry shrinks back and returns to idle before the new one is enlarged
			// to 1.5 times.
			lastCenteredObject.transform.Find("position").GetChild(0).localScale = Vector3.one;
		}
		
		centeredObject.transform.Find("position").GetChild(0).localScale = Vector3.one*1.5f;

		centeredObject.GetComponentInChildren<Animator>().CrossFade("Idle_SexyDance", .5f);
		lastCenteredObject = centeredObject;	

		PassengerData passenger = PassengerDataManager.passengers[currentIndex];
		nameLabel.text = SB.GET(passenger.name);

		// Levels start at 1 and are used as level-1 indexes into the per-level tables, so level 1
		// reads entry 0.
		int level = MyPlayerPrefs.GetInt(passenger.UPID+"passengerLevel", 1);


		// The bonus fraction is shown as a whole percent; for example, 0.25 becomes 25%.
		contentsLabel.text = level.ToString()+"  +"+SB.GET("score")+" "+((int)(PassengerDataManager.bonusByLevel[level-1]*100)).ToString()+"%\n";

		contentsLabel.text = contentsLabel.text + (passenger.wantType == PERSON_WANT_TYPE.TIME ? SB.GET("Fast_transport") : passenger.wantType == PERSON_WANT_TYPE.DO_NOT_COLLISION ? SB.GET("Do_not_bump") : SB.GET("Give_close_down"));

		contentsLabel.text = contentsLabel.text + "\n" + MyPlayerPrefs.GetInt(passenger.UPID+"earnedCoin", 0).ToString("#,##0") + " "+SB.GET("coin")+"\n"+MyPlayerPrefs.GetInt(passenger.UPID+"killCount", 0);

		// Level 5 is the cap, so the bar and the level-up button appear only below it.
		expBar.gameObject.SetActive(level < 5);

		if(level < 5) {
			levelupButton.SetActive(true);
			expBar.fillAmount = MyPlayerPrefs.GetInt(passenger.UPID+"Exp", 0)/PassengerDataManager.expCapByLevel[level-1];

			Color readyColor = new Color(1f, 68f/255f, 0);
			// When the bar is full, the button turns orange, accepts clicks and shows the cost;
			// otherwise it is gray, ignores clicks and reports not enough experience.
			levelupButton.transform.Find("Texture").GetComponent<UITexture>().color = expBar.fillAmount >= 1 ? readyColor : Color.gray;
			levelupButton.GetComponent<Collider>().enabled = expBar.fillAmount >= 1;
			levelupButton.GetComponentInChildren<UILabel>().text = expBar.fillAmount < 1 ? SB.GET("Not_enough_EXP") : SB.GET("LevelUp")+"\n[FFFF00]"+((int)PassengerDataManager.levelUpCoinByLevel[level-1]).ToString()+" "+SB.GET("coin")+"[-]";
		} else {
			// 레벨이 최대값(5)인 경우
			levelupButton.SetActive(false);
		}
	}
	
	public void AttachPassengers() {
		
		// Builds the list only once; later calls return straight away.
		if(isInitialized == true) return;
		
		int index = 0;
		
		foreach(PassengerData passenger in PassengerDataManager.passengers) {
			GameObject person = (GameObject)Instantiate(Resources.Load("Prefab/Person/"+passenger.model));
			person.layer = LayerMask.NameToLayer("UI");
			
			GameObject personUI = (GameObject)Instantiate(Resources.Load("UI/passenger_ui_temp"));
			// The list position is stored so OnCentered and OnClickLevelUp can map an entry back
			// to its passenger data.
			personUI.GetComponent<CarShopContent>().carIndex = index;
			personUI.transform.parent = parentObj.transform;
			personUI.transform.localPosition = Vector3.zero;
			personUI.transform.localScale = Vector3.one;
			
			int level = MyPlayerPrefs.GetInt(passenger.UPID+"passengerLevel", 1);

			// One star per level reached; for example, level 3 shows star1 to star3.
			personUI.transform.Find("stars").Find("star1").gameObject.SetActive(level >= 1);
			personUI.transform.Find("stars").Find("star2").gameObject.SetActive(level >= 2);
			personUI.transform.Find("stars").Find("star3").gameObject.SetActive(level >= 3);
			personUI.transform.Find("stars").Find("star4").gameObject.SetActive(level >= 4);
			personUI.transform.Find("stars").Find("star5").gameObject.SetActive(level >= 5);

			person.transform.parent = personUI.transform.FindChild("position");
			person.transform.localPosition = Vector3.zero;
			person.transform.localRotation = Quaternion.Euler(0, 180, 0);
			person.transform.localScale = Vector3.one;
			Renderer[] renderers = person.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				// The unlit texture shader draws the models without scene lighting.
				r.material.shader = Shader.Find("Unlit/Texture");
			}
			index++;
		}
		
		parentObj.GetComponent<UIGrid>().Reposition();
		CarShopContent[] csc = GetComponentsInChildren<CarShopContent>();
		// isInitialized is set before CenterOn, so OnCentered fills the details instead of
		// returning early when centering calls it.
		isInitialized = true;
		centerOn.CenterOn(csc[currentIndex].transform);
	}

	public void OnClickOk() {
		SoundManager.Instance.PlaySound("Click");
		PlayManager.Instance.passengerUI.gameObject.SetActive(false);
		PlayManager.Instance.menuUI.gameObject.SetActive(true);

		PlayManager.Instance.SetFreeCoinButton();
	}

	public void OnClickLevelUp() {

		int level = MyPlayerPrefs.GetInt(PassengerDataManager.passengers[currentIndex].UPID+"passengerLevel", 1);
		// The cost uses the level before the upgrade; for example, a level-2 passenger pays
		// levelUpCoinByLevel[1].
		int coin = (int)(PassengerDataManager.levelUpCoinByLevel[level-1]);

		// Nothing happens when UseCoin reports that the player cannot pay.
		if(PlayManager.Instance.UseCoin(coin)) {
			SoundManager.Instance.PlaySound("Success");

			PassengerDataManager.Levelup(currentIndex);

			CarShopContent[] csc = GetComponentsInChildren<CarShopContent>();
			// Centering again refreshes the labels and the bar for the new level.
			centerOn.CenterOn(csc[currentIndex].transform);

			// The stars use the level read above plus one instead of reading the prefs again.
			level++;

			csc[currentIndex].transform.Find("stars").Find("star1").gameObject.SetActive(level >= 1);
			csc[currentIndex].transform.Find("stars").Find("star2").gameObject.SetActive(level >= 2);
			csc[currentIndex].transform.Find("stars").Find("star3").gameObject.SetActive(level >= 3);
			csc[currentIndex].transform.Find("stars").Find("star4").gameObject.SetActive(level >= 4);
			csc[currentIndex].transform.Find("stars").Find("star5").gameObject.SetActive(level >= 5);
		}
	}
}
