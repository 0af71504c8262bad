/*
 * Holds a fixed table of car definitions and per-car unlock flags loaded from MyPlayerPrefs.
 * Initialize must run first: it marks car 101 as unlocked in storage, then builds unlockCars in
 * the same order as cars, so an index into one is an index into the other. Lookups work by UCID or
 * by array position. GetRandomCar draws a car index weighted by class and by whether that car is
 * already unlocked.
 */
using UnityEngine;

public class CarData {
	public int UCID;
	public string modelName, carName;
	public CAR_CLASS carClass;
	public float speed, mass, fuelTankAmount;
	public int seatingCapacity;
	public CAR_SKILL skill;
	public string skillDesc;
	public float coinBonus, scoreBonus;

	/// <summary>
	/// coinBonus and scoreBonus default to 1 when omitted, but every entry in the table below
	/// passes both explicitly.
	/// </summary>
	public CarData(int _UCID, string _modelName, string _carName, CAR_CLASS _carClass, float _speed, float _mass, float _fuelTankAmount, int _seatingCapacity, CAR_SKILL _skill, string _skillDesc, float _coinBonus = 1f, float _scoreBonus = 1f) {
		UCID = _UCID;
		modelName = _modelName;
		carName = _carName;
		carClass = _carClass;
		speed = _speed;
		mass = _mass;
		fuelTankAmount = _fuelTankAmount;
		seatingCapacity = _seatingCapacity;
		skill = _skill;
		skillDesc = _skillDesc;
		coinBonus = _coinBonus;
		scoreBonus = _scoreBonus;
	}
}

public class CarDataManager {
	/// <summary>
	/// Order matters: array positions are the indices used by unlockCars, GetCarDataByIndex and the
	/// result of GetRandomCar, while UCIDs are the keys stored in preferences. The hundreds digit
	/// of a UCID matches its class here, e.g. every 2xx entry is SILVER.
	/// </summary>
	public static CarData[] cars = new CarData[]{
		new CarData(101, "playerCar00", "Yellow Cab", CAR_CLASS.BRONZE, 40f, 40f, 100f, 1, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(102, "playerCar03", "Green Hatchback", CAR_CLASS.BRONZE, 41f, 40f, 110f, 1, CAR_SKILL.NONE, "-", 0.05f, 0f),
		new CarData(103, "playerCar02", "Blue Gentle", CAR_CLASS.BRONZE, 45f, 42f, 104f, 1, CAR_SKILL.NONE, "-", 0f, 0.05f),
		new CarData(104, "playerCar05", "Wrecker", CAR_CLASS.BRONZE, 50f, 45f, 119f, 1, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(105, "Flatbed", "Flatbed", CAR_CLASS.BRONZE, 48f, 50f, 113f, 1, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(106, "Ute", "Sky Ute", CAR_CLASS.BRONZE, 46f, 50f, 111f, 1, CAR_SKILL.NONE, "-", 0.05f, 0.03f),
		new CarData(107, "Rubbish", "Rubbish Truck", CAR_CLASS.BRONZE, 40f, 60f, 120f, 2, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(108, "ClassicRed", "Classic Red", CAR_CLASS.BRONZE, 45f, 40f, 109f, 1, CAR_SKILL.NONE, "-", 0.1f, 0f),
		new CarData(109, "Swat", "Swat", CAR_CLASS.BRONZE, 47f, 50f, 108f, 1, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(110, "ute_yellow", "Yellow Ute", CAR_CLASS.BRONZE, 46f, 45f, 112f, 1, CAR_SKILL.NONE, "-", 0f, 0f),

		new CarData(201, "playerCar04", "Burgundy Wagon", CAR_CLASS.SILVER, 50f, 50f, 110f, 2, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(202, "playerCar06", "Milk Truck", CAR_CLASS.SILVER, 45f, 52f, 130f, 1, CAR_SKILL.NONE, "-", 0.1f, 0f),
		new CarData(203, "playerCar09", "Icecream Truck", CAR_CLASS.SILVER, 55f, 52f, 110f, 1, CAR_SKILL.NONE, "-", 0f, 0.1f),
		new CarData(204, "playerCar10", "Family Van", CAR_CLASS.SILVER, 45f, 55f, 120f, 2, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(206, "Ambulance", "Ambulance", CAR_CLASS.SILVER, 44f, 50f, 125f, 2, CAR_SKILL.HEAL, "Heal", 0f, 0f),

		new CarData(301, "playerCar08", "Black Limousine", CAR_CLASS.GOLD, 50f, 55f, 113f, 3, CAR_SKILL.NONE, "-", 0f, 0f),
		new CarData(302, "PizzaCar", "Pizza Car", CAR_CLASS.GOLD, 48f, 55f, 130f, 1, CAR_SKILL.NONE, "-", 0.3f, 0f),
		new CarData(303, "playerCar13", "Blue Bus", CAR_CLASS.GOLD, 40f, 60f, 125f, 3, CAR_SKILL.NONE, "-", 0f, 0.1f),
		new CarData(304, "forklift_prefab", "Forklift", CAR_CLASS.GOLD, 70f, 40f, 112f, 1, CAR_SKILL.NONE, "-", 0.1f, 0f),
		new CarData(305, "Tractor", "Attacker", CAR_CLASS.GOLD, 50f, 50f, 120f, 2, CAR_SKILL.DASH, "Dash Attack", 0f, 0f),
		new CarData(306, "Tractor_Classic", "Turner", CAR_CLASS.GOLD, 48f, 50f, 115f, 2, CAR_SKILL.TURN, "180 Turn", 0f, 0f),

		new CarData(401, "tank_02_a", "Tank", CAR_CLASS.PLATINUM, 30f, 100f, 100f, 2, CAR_SKILL.TANK, "Destroy", 1f, 0.2f),
		new CarData(402, "playerCar11", "Classic X", CAR_CLASS.PLATINUM, 50f, 45f, 110f, 2, CAR_SKILL.JUMP, "JUMP", 0.2f, 0f),
		new CarData(403, "HotdogTruck", "Hotdog Truck", CAR_CLASS.PLATINUM, 50f, 55f, 120f, 2, CAR_SKILL.NONE, "-", 0.5f, 0f),
		new CarData(404, "truck_fuel_b", "Fuel Truck", CAR_CLASS.PLATINUM, 40f, 60f, 140f, 2, CAR_SKILL.FUEL, "Fuel appears better", 0f, 0f)
	};

	public static bool[] unlockCars;
	/// <summary>
	/// Relative draw weights indexed by the integer value of a car's CAR_CLASS; they need not sum
	/// to 100 because GetRandomCar draws against their running total.
	/// </summary>
	private static float[] randomProbByClass = {60f, 25f, 13f, 2.5f};

	static public void Initialize() {
		// Writing car101 before the loop guarantees that the car with UCID 101 reads back as
		// unlocked.
		MyPlayerPrefs.SetInt("car101", 1, true);
		unlockCars = new bool[cars.Length];
		for (int i = 0; i < cars.Length; i++) 
			unlockCars[i] = MyPlayerPrefs.GetInt("car" + cars[i].UCID, 0) > 0;
	}

	static public CarData GetCarDataByUCID(int UCID) {
		foreach (CarData cd in cars) {
			if (cd.UCID == UCID)
				return cd;
		}
		// An unknown UCID returns null, so callers must check before use.
		return null;
	}

	static public CarData GetCarDataByIndex(int index) {
		// There is no range check; an index outside 0 to cars.Length-1 throws.
		return cars[index];
	}

	static public int GetCarIndexByUCID(int UCID) {
		for (int i = 0; i < cars.Length; i++) {
			if (cars[i].UCID == UCID)
				return i;
		}
		// A missing UCID falls back to 0, the first car, which cannot be told apart from a real
		// match at index 0.
		return 0;
	}

	static public int GetRandomCar() {
		float[] prob = new float[cars.Length];
		float temp = 0f;
		for (int i = 0; i < cars.Length; i++) {
			// Unlocked cars have their weight scaled by a factor that starts at 0.4 and drops 0.05
			// per stored DrawCarFailCount, with a floor of 0.1: 0 fails give 0.4, 2 give 0.3, 6 or
			// more give 0.1. Locked cars keep full weight, so draws lean toward cars not yet
			// owned.
			float unlockfac = Mathf.Clamp((0.4f - MyPlayerPrefs.GetInt("DrawCarFailCount", 0) * 0.05f), 0.1f, 0.4f);
			// Requires Initialize to have filled unlockCars. Example: an unlocked BRONZE car at
			// fail count 0 weighs 60 × 0.4 = 24, while a locked PLATINUM car weighs 2.5.
			prob[i] = randomProbByClass[(int)cars[i].carClass] * (unlockCars[i]?unlockfac:1f);
			temp += prob[i];
		}
		// Roulette selection: r lies in [0, temp) and the first index whose running sum exceeds r
		// wins, so each car's chance is prob[i]/temp. The result is an index into cars, not a
		// UCID.
		float r = Random.Range(0f, temp), s = 0f;
		for (int i = 0; i < cars.Length; i++) {
			s += prob[i];
			if (r < s)
				return i;
		}
		// Reached when r is not below the final running sum, as with a zero total; it returns the
		// first car.
		return 0;
	}
}
