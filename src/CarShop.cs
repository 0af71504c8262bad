/*
 * Car shop screen: AttachCars builds one grid entry with a 3D model for each car in
 * CarDataManager.cars, once. Whenever the scroll view centres an entry, OnCentered shows that
 * car's stats and makes it the player's car if it is owned. A draw spends 1000 coins on a random
 * car, unlocking it or counting a fail, then centres on it. OK or Escape returns to the menu.
 */
using UnityEngine;

public class CarShop : MonoBehaviour {

	const int DRAW_CAR_PRICE = 1000;

	public GameObject parentObj;

	/// <summary>
	/// Set in Awake; its onCenter callback runs OnCentered each time the scroll view settles on an
	/// entry.
	/// </summary>
	UICenterOnChild centerOn;

	bool isInitialized = false;
	int currentIndex;

	public UILabel nameLabel;
	public UILabel classLabel;
	public UILabel statsLabel;
	public UILabel contentsLabel;

	void Awake() {
		centerOn = GetComponentInChildren<UICenterOnChild>();
		centerOn.onCenter = OnCentered;
	}

	void Update() {
		// Escape acts as the OK button.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnClickOk();
		}
	}

	/// <summary>
	/// Centres the car that is driven now.
	/// </summary>
	public void Enter() {
		currentIndex = CarDataManager.GetCarIndexByUCID(PlayManager.Instance.CurrentCarData.UCID);
		// Entries are found in hierarchy order and indexed by car-table position, so AttachCars
		// must have built them first, in table order.
		CarShopContent[] csc = GetComponentsInChildren<CarShopContent>();
		centerOn.CenterOn(csc[currentIndex].transform);
	}

	void OnCentered(GameObject centeredObject) {
		// Callbacks before AttachCars finishes are ignored, so the labels and the current car
		// change only once every entry exists.
		if(isInitialized == false) return;

		currentIndex = centeredObject.GetComponent<CarShopContent>().carIndex;
		CarData car = CarDataManager.cars[currentIndex];

		nameLabel.text = car.carName;
		classLabel.text = SB.GET(car.carClass.ToString());
		statsLabel.text = SB.GET("car_stats");
		// Bonuses are fractions shown as truncated percents: a coinBonus of 0.25 gives "+25%".
		contentsLabel.text = car.speed.ToString() + "\n" + car.fuelTankAmount.ToString() + "\n" + car.seatingCapacity.ToString() + "\n"
			+ SB.GET("coin") + " +" + ((int)(car.coinBonus * 100)).ToString() + "% " + SB.GET("score") + " +" + ((int)(car.scoreBonus * 100)).ToString() + "%\n"
			+ car.skillDesc;

		// Only an owned car becomes the current car; a locked one is just shown.
		if(CarDataManager.unlockCars[currentIndex]) {
			PlayManager.Instance.SetPlayerCar(car.UCID, false);
		}
	}

	public void AttachCars() {

		// Runs once; the car models and grid entries are built only on the first call.
		if(isInitialized == true) return;

		int index = 0;

		foreach(CarData carData in CarDataManager.cars) {
			// Each car's entry gets carIndex equal to its position in CarDataManager.cars, which
			// OnCentered and OnClickDraw rely on.
			GameObject car = (GameObject)Instantiate(Resources.Load("Prefab/PlayerCar/"+carData.modelName));
			car.layer = LayerMask.NameToLayer("UI");

			GameObject carUI = (GameObject)Instantiate(Resources.Load("UI/passenger_ui_temp"));
			carUI.GetComponent<CarShopContent>().carIndex = index;
			carUI.transform.parent = parentObj.transform;
			carUI.transform.localPosition = Vector3.zero;
			carUI.transform.localScale = Vector3.one;
			carUI.name = carData.carName;

			carUI.transform.Find("stars").gameObject.SetActive(false);
			SetLock(carUI, CarDataManager.unlockCars[index] == false);

			car.transform.parent = carUI.transform.FindChild("position");
			car.transform.localPosition = Vector3.zero;
			car.transform.localRotation = Quaternion.Euler(0, 180, 0);
			car.transform.localScale = Vector3.one;
			Renderer[] renderers = car.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				// Reading r.material gives each renderer its own material copy, so the unlit
				// shader changes only these shop models.
				r.material.shader = Shader.Find("Unlit/Texture");
			}
			index++;
		}

		parentObj.GetComponent<UIGrid>().Reposition();

		isInitialized = true;
	}

	void SetLock(GameObject carUI, bool isLocked) {
		// A locked car's name is shown in grey.
		string carName = CarDataManager.cars[carUI.GetComponent<CarShopContent>().carIndex].carName;
		carUI.GetComponentInChildren<UILabel>().text = isLocked ? "[808080]" + carName + "[-]" : carName;
	}

	void OnClickDraw() {
		// A false return from UseCoin ends the draw with nothing changed.
		if(PlayManager.Instance.UseCoin(DRAW_CAR_PRICE) == false) return;

		SoundManager.Instance.PlaySound("Success");

		int index = CarDataManager.GetRandomCar();
		CarData car = CarDataManager.cars[index];
		CarShopContent[] csc = GetComponentsInChildren<CarShopContent>();

		// An owned car counts a draw fail, which raises the chance of a new car next time.
		if(CarDataManager.unlockCars[index]) {
			MyPlayerPrefs.SetInt("DrawCarFailCount", MyPlayerPrefs.GetInt("DrawCarFailCount", 0) + 1, true);
			DialogManager.Instance.ShowSimpleMessage(car.carName, 2);
		} else {
			// The unlock is saved under "car" plus the UCID and mirrored in unlockCars, so SetLock
			// and OnCentered see it at once.
			MyPlayerPrefs.SetInt("car" + car.UCID, 1, true);
			MyPlayerPrefs.SetInt("DrawCarFailCount", 0, true);
			CarDataManager.unlockCars[index] = true;
			SetLock(csc[index].gameObject, false);
			DialogManager.Instance.ShowSimpleMessage(SB.GET("NEW_CAR") + "\n" + car.carName, 2);
		}

		// The drawn car is owned either way now, so centring on it lets OnCentered make it the
		// current car.
		centerOn.CenterOn(csc[index].transform);
	}

	public void OnClickOk() {
		SoundManager.Instance.PlaySound("Click");
		PlayManager.Instance.carUI.gameObject.SetActive(false);
		PlayManager.Instance.menuUI.gameObject.SetActive(true);

		PlayManager.Instance.SetFreeCoinButton();
	}
}
