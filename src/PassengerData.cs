/*
 * Defines the fixed passenger roster and keeps each passenger's experience and level in
 * MyPlayerPrefs under keys built from the UPID. GetRandomPassengerData picks a roster entry
 * uniformly. AddExp adds a score to the stored experience. Levelup raises the stored level by one
 * up to 5 and sets experience to the cap of the level being left.
 */
using UnityEngine;

public class PassengerData {
	public int UPID;
	public SEX sex;
	public PERSON_WANT_TYPE wantType;
	public string model, name;

	public PassengerData(int _UPID, SEX _sex, PERSON_WANT_TYPE _wantType, string _model, string _name) {
		UPID = _UPID;
		sex = _sex;
		wantType = _wantType;
		model = _model;
		name = _name;
	}
}

public class PassengerDataManager {
	/// <summary>
	/// Per-level tables indexed by level minus one; Levelup reads expCapByLevel this way.
	/// </summary>
	public static float[] expCapByLevel = {250f, 1500f, 5000f, 15000f};
	public static float[] levelUpCoinByLevel = {500f, 2000f, 5000f, 10000f};
	public static float[] bonusByLevel = {0f, 0.1f, 0.3f, 0.5f, 1.0f};

	/// <summary>
	/// Each UPID equals its array position, which keeps Levelup, indexing by position, and AddExp,
	/// keying by UPID, pointed at the same stored entries.
	/// </summary>
	public static PassengerData[] passengers = new PassengerData[]{
		new PassengerData(0, SEX.FEMALE, PERSON_WANT_TYPE.DO_NOT_COLLISION, "person03", "Bikini_Girl"),
		new PassengerData(1, SEX.MALE, PERSON_WANT_TYPE.TIME, "person04", "Salaried_Man"),
		new PassengerData(2, SEX.FEMALE, PERSON_WANT_TYPE.CORRENT_GETOFF, "person07", "Nurse"),
		new PassengerData(3, SEX.MALE, PERSON_WANT_TYPE.TIME, "person10", "FireFighter"),
		new PassengerData(4, SEX.MALE, PERSON_WANT_TYPE.CORRENT_GETOFF, "person14", "Hobo"),

		new PassengerData(5, SEX.FEMALE, PERSON_WANT_TYPE.DO_NOT_COLLISION, "person18", "HouseWife"),
		new PassengerData(6, SEX.MALE, PERSON_WANT_TYPE.TIME, "person21", "Singer"),
		new PassengerData(7, SEX.MALE, PERSON_WANT_TYPE.CORRENT_GETOFF, "person22", "PoliceMan"),
		new PassengerData(8, SEX.FEMALE, PERSON_WANT_TYPE.DO_NOT_COLLISION, "person25", "Gymnast"),
		new PassengerData(9, SEX.MALE, PERSON_WANT_TYPE.TIME, "person29", "Gangster"),

		new PassengerData(10, SEX.MALE, PERSON_WANT_TYPE.CORRENT_GETOFF, "person31", "Special_Agent"),
		new PassengerData(11, SEX.MALE, PERSON_WANT_TYPE.TIME, "person33", "Road_Worker"),
		new PassengerData(12, SEX.MALE, PERSON_WANT_TYPE.DO_NOT_COLLISION, "person38", "Robber"),
		new PassengerData(13, SEX.MALE, PERSON_WANT_TYPE.CORRENT_GETOFF, "person40", "Sheriff"),
		new PassengerData(14, SEX.MALE, PERSON_WANT_TYPE.TIME, "person42", "Rapper"),

		new PassengerData(15, SEX.MALE, PERSON_WANT_TYPE.TIME, "person47", "Trucker"),
		new PassengerData(16, SEX.FEMALE, PERSON_WANT_TYPE.DO_NOT_COLLISION, "person49", "Waitress")
	};

	public static PassengerData GetRandomPassengerData() {
		// The int overload of Random.Range excludes the upper bound, so every entry is equally
		// likely.
		return passengers[Random.Range(0, passengers.Length)];
	}

	public static void AddExp(int _UPID, int score) {
		// Keys are the UPID followed by "Exp", e.g. "3Exp" for UPID 3. Missing experience starts
		// at 0, and nothing here caps the total.
		int exp = MyPlayerPrefs.GetInt(_UPID+"Exp", 0);
		MyPlayerPrefs.SetInt(_UPID+"Exp", exp + score, true);
	}

	public static void Levelup(int index) {
		// A missing level reads as 1. Example: level 1 becomes 2 with experience set to 250; level
		// 4 becomes 5 with experience set to 15000; at level 5 the level stays 5 and experience is
		// left unchanged, because 5 exceeds the table length of 4.
		int level = MyPlayerPrefs.GetInt(passengers[index].UPID+"passengerLevel", 1);
		MyPlayerPrefs.SetInt(passengers[index].UPID+"passengerLevel", Mathf.Min(level+1, 5), true);
		if (level <= expCapByLevel.Length)
			MyPlayerPrefs.SetInt(passengers[index].UPID+"Exp", (int)expCapByLevel[level-1], true);
	}
}
