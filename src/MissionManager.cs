/*
 * Tracks mission progress: a fixed list of 24 missions is worked through in order, with the index
 * saved in MyPlayerPrefs, and once the last one is passed a saved flag switches play to randomly
 * generated missions. GetCurrentMission and GetCurrentMissionText read the active mission.
 * CheckMissionSuccess tests a finished run's totals against it, then advances and saves progress.
 * GetMissionBonus rolls a coin reward. After the flag is set, GenerateNewMission must run before
 * the current mission is read or checked, since genMission is only assigned there.
 */
using UnityEngine;

public class MissionManager : MonoBehaviour {

	/// <summary>
	/// Cached by the Instance getter and filled by a scene search on first access.
	/// </summary>
	private static MissionManager instance;

	// 하나씩 순차적으로 실행
	public int currentMissionIndex;

	// 처음 24번의 미션이 모두 수행된 다음 부터 무한 랜덤 미션
	Mission genMission;

	/// <summary>
	/// Each entry's value is the threshold for its type; the DO_NOT_ entries carry 0 because
	/// CheckMissionSuccess tests their counts against 0 and never reads value.
	/// </summary>
	Mission[] missionList = {
		new Mission(MISSION_TYPE.OVER_PASSENGER, 1),
		new Mission(MISSION_TYPE.OVER_SCORE, 50),
		new Mission(MISSION_TYPE.OVER_COIN, 10),
		new Mission(MISSION_TYPE.OVER_COMBO, 3),
		new Mission(MISSION_TYPE.OVER_COIN, 20),
		new Mission(MISSION_TYPE.OVER_EAT_FUEL, 3),
		new Mission(MISSION_TYPE.DO_NOT_KILL, 0),
		new Mission(MISSION_TYPE.OVER_KILL, 2),
		new Mission(MISSION_TYPE.OVER_PASSENGER, 3),
		new Mission(MISSION_TYPE.OVER_SCORE, 150),
		new Mission(MISSION_TYPE.OVER_COIN, 30),
		new Mission(MISSION_TYPE.OVER_SCORE, 250),
		new Mission(MISSION_TYPE.OVER_PASSENGER, 5),
		new Mission(MISSION_TYPE.OVER_COIN, 50),
		new Mission(MISSION_TYPE.DO_NOT_LOST_PASSENGER, 0),
		new Mission(MISSION_TYPE.OVER_SCORE, 300),
		new Mission(MISSION_TYPE.OVER_COMBO, 10),
		new Mission(MISSION_TYPE.OVER_KILL, 5),
		new Mission(MISSION_TYPE.OVER_COIN, 70),
		new Mission(MISSION_TYPE.OVER_SCORE, 400),
		new Mission(MISSION_TYPE.OVER_EAT_FUEL, 5),
		new Mission(MISSION_TYPE.DO_NOT_KILL, 0),
		new Mission(MISSION_TYPE.OVER_PASSENGER, 8),
		new Mission(MISSION_TYPE.DO_NOT_LOST_PASSENGER, 0),
	};

	/// <summary>
	/// Finds the scene's MissionManager the first time it is asked for and caches it; it stays null
	/// if the scene has none.
	/// </summary>
	public static MissionManager Instance {
		get {
			if( instance == null )
				instance = GameObject.FindObjectOfType( typeof( MissionManager ) ) as MissionManager;
			return instance;
		}
	}

	// 처음 24개의 미션이 끝났다.
	public bool IsNewbieMissionComplete {
		get {
			// Any stored value other than 1, including the default 0 when the key is absent, reads
			// as false.
			return MyPlayerPrefs.GetInt("IsNewbieMissionComplete", 0)==1 ? true : false;
		}
	}

	// Use this for initialization
	void Start () {
		// Restores the progress that CheckMissionSuccess saved; a fresh install starts at index 0.
		currentMissionIndex = MyPlayerPrefs.GetInt("CurrentMissionIndex", 0);
	}

	// 새롭게 랜덤 미션을 하나 생성한다.
	public void GenerateNewMission() {
		// The integer overload of Random.Range excludes its upper bound, so type is drawn from 0
		// to 7; a type with no branch below keeps value 0.
		MISSION_TYPE type = (MISSION_TYPE)(Random.Range(0, 8));
		int value = 0;

		if( type == MISSION_TYPE.OVER_SCORE ) {
			// Upper bounds are exclusive here too, so a score target falls between 500 and 1999.
			value = Random.Range(500, 2000);
		}
		else if( type == MISSION_TYPE.OVER_COIN ) {
			value = Random.Range(80, 350);
		}
		else if( type == MISSION_TYPE.OVER_PASSENGER ) {
			value = Random.Range(5, 30);
		}
		else if( type == MISSION_TYPE.OVER_KILL ) {
			value = Random.Range(10, 30);
		}
		else if( type == MISSION_TYPE.OVER_COMBO ) {
			value = Random.Range(10, 25);
		}
		else if( type == MISSION_TYPE.OVER_EAT_FUEL ) {
			value = Random.Range(5, 15);
		}

		genMission = new Mission(type, value);
	}

	public Mission GetCurrentMission() {
		// The list entry is read even when it will be replaced; CheckMissionSuccess clamps the
		// index to the last entry, so it stays in range.
		Mission result = missionList[currentMissionIndex];

		if( IsNewbieMissionComplete ) {
			result = genMission;
		}

		return result;
	}

	public string GetCurrentMissionText() {
		string result = string.Empty;
		Mission mission = GetCurrentMission();

		if( mission.type == MISSION_TYPE.OVER_SCORE ) {
			result = string.Format(SB.GET("mission_score"), mission.value.ToString());
		}
		else if( mission.type == MISSION_TYPE.OVER_COIN ) {
			result = string.Format(SB.GET("mission_coin"), mission.value.ToString());
		}
		else if( mission.type == MISSION_TYPE.OVER_PASSENGER ) {
			result = string.Format(SB.GET("mission_passenger"), mission.value.ToString());
		}
		else if( mission.type == MISSION_TYPE.OVER_KILL ) {
			result = string.Format(SB.GET("mission_kill"), mission.value.ToString());
		}
		else if( mission.type == MISSION_TYPE.DO_NOT_KILL ) {
			result = SB.GET("mission_donotkill");
		}
		else if( mission.type == MISSION_TYPE.DO_NOT_LOST_PASSENGER ) {
			result = SB.GET("mission_donotlost");
		}
		else if( mission.type == MISSION_TYPE.OVER_COMBO ) {
			result = string.Format(SB.GET("mission_combo"), mission.value.ToString());
		}
		else if( mission.type == MISSION_TYPE.OVER_EAT_FUEL ) {
			result = string.Format(SB.GET("mission_fuel"), mission.value.ToString());
		}

		// Prefixes the localized mission heading; an unmatched type leaves result empty, giving
		// just the heading and a colon.
		return SB.GET("mission")+": "+result;
	}

	public bool CheckMissionSuccess(int getScore, int getCoin, int getPassenger, int kill, int getOffPassenger, int combo, int eatFuelItem) {
		// Must pick the mission the same way as GetCurrentMission, or the text shown and the rule
		// checked would disagree.
		Mission mission = missionList[currentMissionIndex];

		if( IsNewbieMissionComplete ) {
			mission = genMission;
		}

		// Stays false for any type the switch does not match.
		bool isSuccess = false;

		switch( mission.type ) {
		case MISSION_TYPE.OVER_SCORE:
			isSuccess = (getScore >= mission.value);
			break; 
		case MISSION_TYPE.OVER_COIN:
			isSuccess = (getCoin >= mission.value);
			break;
		case MISSION_TYPE.OVER_PASSENGER:
			isSuccess = (getPassenger >= mission.value);
			break;
		case MISSION_TYPE.OVER_KILL:
			isSuccess = (kill >= mission.value);
			break;
		case MISSION_TYPE.DO_NOT_KILL:
			// Zero-value missions compare the count with 0 directly and ignore mission.value.
			isSuccess = (kill == 0);
			break;
		case MISSION_TYPE.DO_NOT_LOST_PASSENGER:
			isSuccess = (getOffPassenger == 0);
			break;
		case MISSION_TYPE.OVER_COMBO:
			isSuccess = (combo >= mission.value);
			break;
		case MISSION_TYPE.OVER_EAT_FUEL:
			isSuccess = (eatFuelItem >= mission.value);
			break;
		}

		if( isSuccess ) {
			currentMissionIndex++;

			// Passing the last entry, where index 23 becomes 24, clamps back to 23 and sets the
			// saved flag, after which genMission is used instead of the list.
			if( currentMissionIndex >= missionList.Length ) {
				currentMissionIndex = missionList.Length-1;
				MyPlayerPrefs.SetInt("IsNewbieMissionComplete", 1, true);
			}

			// Saved only on success, so a failed run leaves the stored index unchanged.
			MyPlayerPrefs.SetInt("CurrentMissionIndex", currentMissionIndex, true);
		}

		return isSuccess;
	}

	public int GetMissionBonus() {
		// While the index is below 4, the bonus is a flat 500 to 999 coins, because the integer
		// upper bound is exclusive.
		if( currentMissionIndex < 4 ) {
			return Random.Range(500, 1000);
		}

		// One roll from 0 to 100 picks a tier: below 70 gives a small reward, 70 up to 95 a medium
		// one, and 95 or more a large one; for example, 82.4 selects 20 to 300.
		float randomValue 	= Random.Range(0.0f, 100.0f);
		float min			= 0f;
		float max			= 0f;

		// 70% 확률로 5원에서 20원의 보상
		if( randomValue < 70f ) {
			min = 5f; max = 20f;
		}
		// 25% 확률로 20원에서 300원의 보상
		else if( randomValue < 95f ) {
			min = 20f; max = 300f;
		}
		// 5% 확률로 500원에서 2000원의 보상
		else {
			min = 500f; max = 2000f;
		}

		// The float overload can return max itself, and the cast truncates, so 19.8 becomes 19.
		return (int)Random.Range(min, max);
	}
}
