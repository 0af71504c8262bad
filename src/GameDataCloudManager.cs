/*
 * Keeps player progress in device PlayerPrefs in step with a cloud saved-game snapshot. To upload,
 * UpdateGameData2Cloud starts a coroutine that packs coins, scores, flags, car entries and
 * per-passenger stats into one "key#value@key#value" string and writes it as a snapshot whose icon
 * is a random passenger face. To check, ValidateGameData subscribes to the load event and requests
 * the same snapshot, and CheckValidate compares the cloud BestScore with the local one. When the
 * cloud score is higher, a native yes/no dialog appears; only a YES writes every pair back into
 * PlayerPrefs and loads the town scene. validateTempString carries the downloaded string from the
 * check to the dialog callback.
 */
using UnityEngine;
using System.Collections;

public class GameDataCloudManager : MonoBehaviour
{

	#region singleton

	static GameDataCloudManager instance;
	
	public static GameDataCloudManager Instance
	{
		get
		{
			// Unity's overloaded == treats a destroyed component as null, so the getter builds a
			// fresh object after the old one is destroyed.
			if(instance == null)
			{
                // The field is assigned only here, so a copy of this component placed in a scene
                // by hand is never the one Instance returns.
                instance = new GameObject("GameDataCloudManager").AddComponent<GameDataCloudManager>();
			}
					
			return instance;
		}
	}

	#endregion

    bool isValidating = false;
    /// <summary>
    /// Holds the snapshot string between CheckValidate and the dialog callback; each check that
    /// shows a dialog overwrites it.
    /// </summary>
    string validateTempString = string.Empty;
    void Awake()
	{
	}

	void OnDestroy()
	{       
	}

    public void ValidateGameData()
    {
        isValidating = true;
        // Subscribing before the load request means a result raised during that call still reaches
        // OnGameSaveLoaded, which then removes itself, so each call handles one load result.
        GooglePlaySavedGamesManager.ActionGameSaveLoaded += OnGameSaveLoaded;
        SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadSpanshotByName("MrTaxi_Saved_Data");
    }

    public void UpdateGameData2Cloud()
    {
        StartCoroutine(ICreateNewSnapshot());
    }

    /// <summary>
    /// The snapshot is built and handed over in the coroutine's first frame, and yield return null
    /// ends it on the next frame.
    /// </summary>
    IEnumerator ICreateNewSnapshot()
    {
        
        var data = Instance.GetCurrentGameData();
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Length-1; with 17 passengers it picks 0 to 16. The path points at <model>_face under
        // Resources/Image/Person.
        string iconPath = "Image/Person/" + PassengerDataManager.passengers[UnityEngine.Random.Range(0, PassengerDataManager.passengers.Length)].model + "_face";
        Texture2D icon = Resources.Load<Texture2D>(iconPath);
        // This is the snapshot name ValidateGameData loads, so upload and check meet on one
        // snapshot; the last argument is the stored PlayerdTime int, 0 when unset.
        SA_Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot("MrTaxi_Saved_Data", "Saved Data", icon, data, PlayerPrefs.GetInt("PlayerdTime", 0));
        yield return null;
    }

	/// <summary>
	/// Concatenates the three sections in a fixed order, each entry ending in '@', and TrimEnd then
	/// drops the trailing separator, so "...#40@" ends as "...#40". CheckValidate and the dialog
	/// callback split this same format.
	/// </summary>
	public string GetCurrentGameData()
	{
		string result = string.Empty;
        
		result += GetCommonData();
		result += GetCarData();
        result += GetPassengerData();
		result = result.TrimEnd(new char[]{'@'});
        
		return result;
	}

    /// <summary>
    /// Writes ten global keys as key#value@, using the default when a key is unset: CurrentUCID
    /// defaults to 101 and the rest to 0, so an unset coin count emits "CurrentCoin#0@".
    /// </summary>
    string GetCommonData()
    {
        var result = string.Empty;

        var key = "CurrentCoin";
		result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "BestScore";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "CODE:TAXI";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "CurrentMissionIndex";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "IsNewbieMissionComplete";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "CurrentUCID";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 101).ToString();
        result += "@";

        key = "FacebookLoginBonus";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";
        
        key = "FacebookLikeBonus";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";
        
        key = "FacebookShareBonus";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        key = "RateBonus";
        result += key;
        result += "#";
        result += PlayerPrefs.GetInt(key, 0).ToString();
        result += "@";

        return result;
    }

    /// <summary>
    /// One car&lt;UCID&gt; entry per car, default 0; a car with UCID 101 that was never stored
    /// yields "car101#0@".
    /// </summary>
    string GetCarData()
    {
        var result = string.Empty;
        
        foreach (var item in CarDataManager.cars)
        {
            var key = "car" + item.UCID;
            result += key;
            result += "#";
            result += PlayerPrefs.GetInt(key, 0).ToString();
            result += "@";
        }

        return result;
    }

    /// <summary>
    /// Four entries per passenger, each keyed by UPID plus a suffix; passengerLevel defaults to 1
    /// and the other three to 0. The byte[] overload of UpdatePlayerPrefs recognises these same
    /// suffixes.
    /// </summary>
    string GetPassengerData()
    {
        var result = string.Empty;
        
        foreach (var item in PassengerDataManager.passengers)
        {
            var key = item.UPID + "passengerLevel";
            result += key;
            result += "#";
            result += PlayerPrefs.GetInt(key, 1).ToString();
            result += "@";

            key = item.UPID + "earnedCoin";
            result += key;
            result += "#";
            result += PlayerPrefs.GetInt(key, 0).ToString();
            result += "@";

            key = item.UPID + "killCount";
            result += key;
            result += "#";
            result += PlayerPrefs.GetInt(key, 0).ToString();
            result += "@";

            key = item.UPID + "Exp";
            result += key;
            result += "#";
            result += PlayerPrefs.GetInt(key, 0).ToString();
            result += "@";
        }

        return result;
    }

    /// <summary>
    /// Requests a per-key load for coins, best score, every car key and every passenger stat key,
    /// in that order; the common part covers only two of the ten keys GetCommonData writes.
    /// </summary>
    public void LoadAllData()
	{
		LoadCommonData();
        LoadCarData();
		LoadPassengerData();
	}
	
	void LoadCommonData()
	{
		var key = "CurrentCoin";
        LoadState(key);
        key = "BestScore";
		LoadState(key);
	}

	void LoadCarData()
	{
		foreach (var item in CarDataManager.cars)
		{
			var key = "car" + item.UCID;
            LoadState(key);
		}
	}

	void LoadPassengerData()
	{
		foreach (var item in PassengerDataManager.passengers)
		{
            var key = item.UPID + "passengerLevel";
			LoadState(key);
            key = item.UPID + "earnedCoin";
			LoadState(key);
            key = item.UPID + "killCount";
			LoadState(key);
            key = item.UPID + "Exp";
			LoadState(key);
		}
	}
    
    public void OnGameSaveLoaded(GP_SpanshotLoadResult result)
    {
        // Unsubscribing first makes the handler run once per ValidateGameData call; a failed load
        // ends without any further step.
        GooglePlaySavedGamesManager.ActionGameSaveLoaded -= OnGameSaveLoaded;

        if(result.isSuccess)
        {
            CheckValidate(result.Snapshot.stringData);
        }
    }

    /// <summary>
    /// Applies the same check to string data from a cloud key-value record and skips empty records.
    /// </summary>
    void OnCloudDataReceived(iCloudData result)
	{
		if(result.IsEmpty) {
			return;
		}
  
        CheckValidate(result.stringValue);
	}

    /// <summary>
    /// Scans the '@'-separated pairs for BestScore and stops at the first match. Example: local 500
    /// against "BestScore#800" gives 500 &lt; 800, so the string is kept and the dialog shown;
    /// local 900 shows nothing. Every item is read at index [1] after splitting on '#', so each
    /// must contain '#'.
    /// </summary>
    void CheckValidate(string dataStr)
    {
        var dataArray = dataStr.Split(new char[]{'@'});
        foreach (var item in dataArray)
        {
            var key = item.Split(new char[]{'#'})[0];
            var value = item.Split(new char[]{'#'})[1];
            if(key == "BestScore")
            {
                if( PlayerPrefs.GetInt("BestScore", 0) < int.Parse(value))
                {
                    validateTempString = dataStr;
                    // The title, message and button labels come from localised ids; the answer
                    // arrives later through OnOverwriteNewDataDialogComplete.
                    MobileNativeDialog dialog = new MobileNativeDialog(SB.GET("restoreData"), SB.GET("restoreDataMsg"), SB.GET("yes"), SB.GET("no"));
                    dialog.OnComplete += OnOverwriteNewDataDialogComplete;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Only YES acts: every pair in the kept string is written as an int, then a notification is
    /// shown and the town scene is loaded. Any other answer leaves local data as it is.
    /// </summary>
    void OnOverwriteNewDataDialogComplete(MNDialogResult res) { 
        switch(res) {
            case MNDialogResult.YES:
                var dataArray = validateTempString.Split(new char[]{'@'});
                foreach (var item in dataArray)
                {
                    var key = item.Split(new char[]{'#'})[0];
                    var value = item.Split(new char[]{'#'})[1];
                    UpdatePlayerPrefs(key, value);
                }
                SA_Singleton<UM_NotificationController>.Instance.ShowNotificationPoup("Mr.Taxi", "Success Restoring");
                Application.LoadLevel("town");
                break;
            
        }
    }
	
	void OnCloudDataReceivedAction(iCloudData data)
	{
        // Hands a cloud key-value record's raw bytes to the byte[] overload.
        UpdatePlayerPrefs(data.key, data.bytesValue);
	}

    void UpdatePlayerPrefs(string key, string data)
    {
        // int.Parse throws on text that isn't a whole number, so each value must be numeric.
        PlayerPrefs.SetInt(key, int.Parse(data));
    }

    /// <summary>
    /// Reads the first four bytes as an Int32 in the machine's byte order, only for car keys,
    /// passenger stat keys, CurrentCoin and BestScore; any other key is left unwritten.
    /// </summary>
    void UpdatePlayerPrefs(string key, byte[] data)
    {  
        if(key.StartsWith("car"))
        {
            PlayerPrefs.SetInt(key, System.BitConverter.ToInt32(data, 0));
        }
        else if(key.EndsWith("passengerLevel") || key.EndsWith("earnedCoin") || key.EndsWith("killCount") || key.EndsWith("Exp"))
        {
            PlayerPrefs.SetInt(key, System.BitConverter.ToInt32(data, 0));
        }
        else if(key == "CurrentCoin" || key == "BestScore")
        {
            PlayerPrefs.SetInt(key, System.BitConverter.ToInt32(data, 0));
        }
    }

    public void UpdateState(string key, byte[] data)
    {
    }
    
    public void LoadState(string key)
    {
    }
}
