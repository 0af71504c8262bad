/*
 * Runs one driving-game scene from menu to result screen. Awake collects paths, destinations,
 * props and spawn points from the scene, and Start brings up the menu and initializes outside
 * services with short pauses in between. A round goes through SetNewGame, which puts the state in
 * READY and spawns AI cars, 28 people and a fuel item coroutine, then OnStart for PLAYING, then
 * OnGameOver, which moves through END to RESULT and banks the round's coins. Spawn slots are
 * shared through boolean arrays that run parallel to the position arrays; ArrivePassenger and
 * EatItem free them. Killing a person schedules police cars up to a cap. Coins, best score and
 * cooldown timestamps persist through MyPlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class PlayManager : MonoBehaviour
{
    private static PlayManager instance;
    /// <summary>
    /// Lazily finds the scene's PlayManager on first access and caches it. If no PlayManager exists
    /// in the scene, the lookup yields null and later calls search again.
    /// </summary>
    public static PlayManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType(typeof(PlayManager)) as PlayManager;
            }
            return instance;
        }
    }

    /// <summary>
    /// Car prefabs are loaded as "car" plus a two-digit index, so 19 gives car00 through car18.
    /// </summary>
    private const int CAR_MODEL_COUNT = 19;
    /// <summary>
    /// Number of AI cars GenerateAiCars tries to place per round. It can place fewer, because each
    /// car gets only 10 attempts to find a free waypoint.
    /// </summary>
    private const int GENERATE_AICAR_COUNT = 15;
    private const int PERSON_MODEL_COUNT = 51;
    /// <summary>
    /// IShowInterstitialAd compares a persisted game-over counter against this value: every third
    /// result shows an interstitial, and the second may show a rating prompt.
    /// </summary>
    private const int AD_COUNTER_NUMBER = 3;
    private const int MAX_POLICE_CAR = 3;
    /// <summary>
    /// Coins granted for a finished rewarded video. It is also the lower bound of the most common
    /// free coin bonus range.
    /// </summary>
    private const int REWARDED_COIN = 500;

    Prop[] propList;
    public Destination[] destinations;
    public GameObject[] personGenPositions;
    /// <summary>
    /// Parallel to personGenPositions: true while a person occupies that spawn slot. It is
    /// reallocated each round in SetNewGame, so GeneratePerson must not run before that.
    /// </summary>
    public bool[] personGenChecker;
    public GameObject[] itemGenPositions;
    /// <summary>
    /// Parallel to itemGenPositions: true while a fuel item sits at that slot. GenerateItem sets an
    /// entry and EatItem clears it.
    /// </summary>
    public bool[] itemGenChecker;

    private GAME_STATE state;
    public GAME_STATE State { get { return state; } }

    // game mode related
    public Player player;

    /// <summary>
    /// Coins earned in the current round only. They are added to the stored "CurrentCoin" balance
    /// in OnGameOver.
    /// </summary>
    int getCoin;
    int score;
    int combo;
    int maxCombo;
    /// <summary>
    /// Fuel items picked up this round, passed to the mission check at game over.
    /// </summary>
    int eatFuelItem;

    public int Combo { get { return combo; } }

    List<Person> personList = new List<Person>();
    List<AICar> aiCarList = new List<AICar>();
    List<Obstacle> obstacleList = new List<Obstacle>();
    SWS.PathManager[] pathManagers;
    /// <summary>
    /// One list per path and one flag per path point. A flag marks a waypoint already used as an AI
    /// car's start, so two cars do not begin on the same point.
    /// </summary>
    List<bool>[] aiCarGenChecker;

    // user interface related
    public TargetCamera targetCamera;
    public Camera effectCamera;
    public Camera uiCamera;

    public UIPanel menuUI;
    public UIPanel gameUI;
    public UIPanel resultUI;
    public UIPanel carUI;
    public UIPanel passengerUI;
    public UIPanel optionUI;
    public UIPanel coinUI;
    public TutorialUI tutorialUI;

    public UILabel scoreLabel;
    public UILabel bestScoreLabel;
    public UILabel coinLabel;
    public UILabel touchToStartLabel;
    public GameObject arrowObject;
    public Arrow arrow;
    public EarnedLabel earnedLabel;

    public UITexture policeArrestGauge;
    public UITexture[] passengerTexture;

    public UITexture fuelNeedle;
    public UITexture fuelBar;
    public UILabel fuelLabel;

    public UILabel passengerLeftTimeLabel;
    public UIWidget fuelWarning;

    public GameObject pauseObject;

    public UILabel missionText;
    public GameObject skillButton;
    public GameObject missionBonusButton;

    public GameObject freeCoinButton;

    public UILabel bestScoreInMenu;
    public UILabel currentCoinInMenu;
    public UILabel gameOverLabel;

    public UILabel resultMissionLabel;
    public UILabel missionSuccessLabel;
    public UILabel resultLabel;
    public UITexture resultCameraTexture;
    public GameObject newRecordObject;
    public GameObject mainCarPosition;

    public int killCount;
    public int takePassengerCount;
    public int lostPassengerCount;

    public RankTable rankTable;

    public CaptureMan captureMan;

    public GameObject freeCoinVideoButton;

    /// <summary>
    /// Values shown on the HUD. Update steps them toward score and getCoin each frame so the labels
    /// count up instead of jumping.
    /// </summary>
    int displayScore = 0;
    int displayCoin = 0;

    bool isPoliceMode;
    public List<PoliceCar> policeCars;
    /// <summary>
    /// Police cars scheduled by OnPlayerKilledPerson but not yet spawned. They count toward
    /// MAX_POLICE_CAR together with policeCars.
    /// </summary>
    int comingPoliceCars;
    public UITexture policeWarningTexture;

    bool isMissionSuccess;
    int missionCounter;

    public GameObject minimapCamera;
    public GameObject minimapPlayer;

    CarData currentCarData;

    bool isArrested;

    public UILabel comboLabel;

    void Awake()
    {
        Locale.SetLocale();

        Application.targetFrameRate = 60;

        pathManagers = GameObject.FindObjectsOfType<SWS.PathManager>();
        destinations = GameObject.FindObjectsOfType<Destination>();
        propList = GameObject.FindObjectsOfType<Prop>();

        // person generate position is gameObject with tag Lamp
        GameObject[] lamps = GameObject.FindGameObjectsWithTag("Lamp");
        personGenPositions = new GameObject[lamps.Length];
        for (int i = 0; i < lamps.Length; i++)
        {
            // New empty objects copy each lamp's pose, so spawn positions can be handled without
            // touching the lamp objects themselves.
            personGenPositions[i] = new GameObject();
            personGenPositions[i].name = "PersonGenPosition" + i.ToString();
            personGenPositions[i].transform.position = lamps[i].transform.position;
            personGenPositions[i].transform.rotation = lamps[i].transform.rotation;
            personGenPositions[i].transform.localScale = Vector3.one;
            // Assumes the scene contains an object named "_Scene"; GameObject.Find returns null
            // otherwise and the parent assignment would throw.
            personGenPositions[i].transform.parent = GameObject.Find("_Scene").transform;
        }


        // item generate position is gameObject with tag ItemPosition
        itemGenPositions = GameObject.FindGameObjectsWithTag("ItemPosition");

        // Restores the last selected car, with UCID 101 as the default for a first run.
        // SetPlayerCar then builds both the driven car and the menu display car from it.
        currentCarData = CarDataManager.GetCarDataByUCID(MyPlayerPrefs.GetInt("CurrentUCID", 101));

        SetPlayerCar(currentCarData.UCID);

    }

    IEnumerator Start()
    {
        // Start runs as a coroutine so service setup can be spread out with waits while the
        // loading screen covers the menu.
        LoadingUI.Instance.StartLoadingWithTime(3);

        menuUI.gameObject.SetActive(true);
        SetMenuValue();

        optionUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(false);
        resultUI.gameObject.SetActive(false);
        carUI.gameObject.SetActive(false);
        passengerUI.gameObject.SetActive(false);

        SetFreeCoinButton();

        CarDataManager.Initialize();

        // Because WaitForSeconds uses scaled time, the services below start only after half a
        // second, and game services a further second later.
        yield return new WaitForSeconds(0.5f);

        // facebook sdk initialize
        MyFacebookManager.Instance.Init();

        // advertisement init
        UM_AdManager.Init();
        UM_AdManager.LoadInterstitialAd();
        UM_AdManager.OnInterstitialClosed += OnInterstitialClosed;

        // in-app purchase init
        UM_InAppPurchaseManager.instance.Init();

        yield return new WaitForSeconds(1);

        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        UM_GameServiceManager.Instance.Connect();
        // If Connect already reports CONNECTED, the handler is called directly so cloud data
        // validation runs in that case too.
        if (UM_GameServiceManager.instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            OnPlayerConnected();
        }

        SoundManager.Instance.PlayBGM(true);
        
        // daily notification
        if (Application.platform == RuntimePlatform.Android)
        {
            // Schedules a reminder 86400 seconds (one day) ahead, only on Android builds.
            LocalNotification.ScheduleLocalNotification(SB.GET("title"), SB.GET("retentionNoti"), 24 * 60 * 60, 1);
        }

        LoadingUI.Instance.EndLoading();
    }

    /// <summary>
    /// Runs cloud data validation each time the game service reports a connected player.
    /// </summary>
    void OnPlayerConnected()
    {
        GameDataCloudManager.Instance.ValidateGameData();
    }

    void OnDestroy()
    {
        // A reloaded town (after a cloud restore) subscribes its own manager again.
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        UM_AdManager.OnInterstitialClosed -= OnInterstitialClosed;
    }

    /// <summary>
    /// After an interstitial closes, requests the next one and refreshes the rank table shown on
    /// the result screen.
    /// </summary>
    void OnInterstitialClosed()
    {
        GoogleMobileAd.LoadInterstitialAd();
        rankTable.OnClickAll();
    }

    /// <summary>
    /// Refreshes the menu's best score and stored coin balance from MyPlayerPrefs. It is called
    /// after any change to the balance that the menu should show.
    /// </summary>
    public void SetMenuValue()
    {
        bestScoreInMenu.text = StringBag.GetString("best_score") + " " + MyPlayerPrefs.GetInt("BestScore", 0).ToString();
        currentCoinInMenu.text = MyPlayerPrefs.GetInt("CurrentCoin", 0).ToString() + " " + StringBag.GetString("coin");
    }

    /// <summary>
    /// Places up to GENERATE_AICAR_COUNT AI cars on random path waypoints. Each car is a wrapper
    /// prefab with a random model child. SetPath runs on each car only after all cars are placed.
    /// </summary>
    void GenerateAiCars()
    {
        // set anycar generater checker
        aiCarGenChecker = new List<bool>[pathManagers.Length];
        for (int i = 0; i < aiCarGenChecker.Length; i++)
        {
            aiCarGenChecker[i] = new List<bool>();
            // if you change logic, dont forget also change when generate
            // | generate logic
            for (int j = 0, count = pathManagers[i].GetPathPoints(false).Length; j < count; j++)
            {
                aiCarGenChecker[i].Add(false);
            }
            // | generate logic
        }

        for (int i = 0; i < GENERATE_AICAR_COUNT; i++)
        {
            // A car tries up to 10 random waypoints; if every draw hits a used waypoint, that car
            // is skipped and the round has fewer AI cars.
            for (int c = 0; c < 10; c++) // for prevent infinite loop
            {
                // if you change logic, dont forget also change when init
                // | generate logic
                int randomPath = Random.Range(0, pathManagers.Length);
                // The int Random.Range excludes its upper bound, so with Length - 1 as the bound
                // the last path point is never chosen as a start. With 8 points, indices 0 to 6
                // can be drawn.
                int randomWayPoint = Random.Range(0, pathManagers[randomPath].GetPathPoints(false).Length - 1);
                // | generate logic

                if (aiCarGenChecker[randomPath][randomWayPoint] == true) // checked
                {
                    // already checked
                    continue;
                }
                else
                {
                    aiCarGenChecker[randomPath][randomWayPoint] = true;
                    AICar newAiCar = (Instantiate(Resources.Load("Prefab/AiCar")) as GameObject).GetComponent<AICar>();

                    // ToString("00") pads the index, so model 7 loads "Prefab/Car/car07".
                    GameObject newCar = Instantiate(Resources.Load("Prefab/Car/car" + Random.Range(0, CAR_MODEL_COUNT).ToString("00"))) as GameObject;

                    newCar.transform.parent = newAiCar.transform;
                    newCar.transform.localPosition = Vector3.zero;
                    // The model is turned 180 degrees inside its wrapper. SetPlayerCar turns the
                    // player's car the same way.
                    newCar.transform.localRotation = Quaternion.Euler(0, 180, 0);

                    // Each car gets a distinct position from its loop index, for example (300, 0,
                    // 100) for i = 3, before its path and start waypoint are assigned.
                    newAiCar.transform.position = new Vector3(100 * i, 0, 100);

                    newAiCar.path = pathManagers[randomPath];
                    newAiCar.StartWaypoint = randomWayPoint;

                    aiCarList.Add(newAiCar);

                    newAiCar.transform.parent = GameObject.Find("Vehicles").transform;

                    break;
                }
            }
        }

        // Paths are set in a second pass, after every car exists and has its path and
        // StartWaypoint fields filled.
        foreach (AICar targetAiCar in aiCarList)
        {
            targetAiCar.SetPath();
        }
    }

    /// <summary>
    /// Returns the live list itself, not a copy. DestroyPrevGameData replaces it each round, so
    /// callers should not keep it across rounds.
    /// </summary>
    public List<AICar> GetAiCars()
    {
        return aiCarList;
    }

    public List<Person> GetPeople()
    {
        return personList;
    }

    /// <summary>
    /// Spawns the given number of people without starting them; OnStart starts them all when play
    /// begins.
    /// </summary>
    void GeneratePeople(int personNumber)
    {
        for (int i = 0; i < personNumber; i++)
        {
            GeneratePerson();
        }
    }

    /// <summary>
    /// Spawns one person at a free lamp slot with a random passenger model. Pass forceStart while
    /// playing so the new person starts right away instead of waiting for OnStart.
    /// </summary>
    public void GeneratePerson(bool forceStart = false)
    {
        // choose position
        int randomIndex = Random.Range(0, personGenPositions.Length);
        // Up to 20 redraws look for an unoccupied slot. If every draw is occupied, the last drawn
        // index is used anyway.
        for (int i = 0; i < 20; i++)
        {
            if (!personGenChecker[randomIndex])
            {
                // if empty, can generate
                break;
            }
            else
            {
                // generate another random position
                randomIndex = Random.Range(0, personGenPositions.Length);
            }
        }
        personGenChecker[randomIndex] = true;

        // instantiate person
        Person newPerson = (Instantiate(Resources.Load("Prefab/Person"), personGenPositions[randomIndex].transform.position - personGenPositions[randomIndex].transform.right * 3 + personGenPositions[randomIndex].transform.forward, personGenPositions[randomIndex].transform.rotation) as GameObject).GetComponent<Person>();
        newPerson.transform.Rotate(Vector3.up, 180);
        newPerson.transform.parent = GameObject.Find("People").transform;

        // set model
        PassengerData newPassenger = PassengerDataManager.GetRandomPassengerData();

        GameObject newPersonModel = Instantiate(Resources.Load("Prefab/Person/" + newPassenger.model)) as GameObject;
        newPersonModel.transform.parent = newPerson.transform;
        newPersonModel.transform.localPosition = Vector3.zero;
        newPersonModel.transform.localRotation = Quaternion.identity;
        newPersonModel.transform.localScale = Vector3.one;

        newPerson.wantType = newPassenger.wantType;
        // The slot index is stored on the person so that ArrivePassenger can free this exact slot
        // later.
        newPerson.index = randomIndex;
        newPerson.sex = newPassenger.sex;
        newPerson.UPID = newPassenger.UPID;
        // The model name from character 6 onward must parse as an integer, or int.Parse throws and
        // the person is left half set up.
        newPerson.modelIndex = int.Parse(newPassenger.model.Substring(6));

        // The model must contain a child named "mesh_Base"; its added trigger box forwards
        // contacts through PersonTriggerSender to this person.
        BoxCollider trigger = newPersonModel.transform.FindChild("mesh_Base").gameObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;

        PersonTriggerSender sender = trigger.gameObject.AddComponent<PersonTriggerSender>();
        sender.Me = newPerson;

        personList.Add(newPerson);

        // start coroutine
        if (forceStart)
        {
            newPerson.OnStart();
        }
    }

    /// <summary>
    /// Runs for the whole round, started by name in SetNewGame and stopped by name in OnGameOver.
    /// It places a fuel item on a random free slot, then waits before the next one.
    /// </summary>
    IEnumerator GenerateItem()
    {
        while (true)
        {
            int index = Random.Range(0, itemGenPositions.Length);

            if (!itemGenChecker[index])
            {
                GameObject newItem = Instantiate(Resources.Load("Prefab/Item/Fuel")) as GameObject;
                newItem.GetComponent<Item>().positionIndex = index;

                newItem.transform.position = itemGenPositions[index].transform.position;
                newItem.transform.rotation = Quaternion.identity;

                newItem.transform.parent = GameObject.Find("Items").transform;


                itemGenChecker[index] = true;

                // Waits 40 to 60 seconds, or 20 to 30 seconds for a car with the FUEL skill,
                // because the 0.5 factor halves the random delay.
                yield return new WaitForSeconds(Random.Range(40.0f, 60.0f) * (currentCarData.skill == CAR_SKILL.FUEL ? 0.5f : 1.0f));
            }
            else
            {
                // When the drawn slot is occupied, it retries on the next frame. With every slot
                // full, this polls each frame until EatItem frees one.
                yield return null;
            }

        }
    }

    /// <summary>
    /// Picks a random destination at least 100 units from the person. It redraws up to 30 times,
    /// then returns the last draw even if that one is still closer.
    /// </summary>
    public Destination ChooseDestination(Vector3 personPos, out int _index)
    {
        int index = Random.Range(0, destinations.Length);
        Destination chosenDestination = destinations[index];

        for (int i = 0; i < 30; i++)
        {
            // Measuring the distance from the difference vector to zero gives the same value as
            // the distance between the two positions.
            if (Vector3.Distance((chosenDestination.transform.position - personPos), Vector3.zero) < 100)
            {
                index = Random.Range(0, destinations.Length);
                chosenDestination = destinations[index];
            }
            else { break; }
        }

        _index = index;
        return chosenDestination;
    }

    /// <summary>
    /// Frees the passenger's original spawn slot and immediately spawns a started replacement, so
    /// the number of waiting people stays constant during play.
    /// </summary>
    public void ArrivePassenger(int index)
    {
        personGenChecker[index] = false;
        GeneratePerson(true);
    }

    #region SetNewGame
    /// <summary>
    /// Tears down everything spawned in a round and resets props so a new round starts clean.
    /// Destroy takes effect at the end of the frame, which is why each list is replaced with a new
    /// empty one instead of waiting for the objects to disappear.
    /// </summary>
    void DestroyPrevGameData()
    {
        // destroy prev game data
        // destroy ai cars
        if (aiCarList != null)
        {
            // Null checks skip entries that were already destroyed elsewhere during the round.
            foreach (AICar targetAiCar in aiCarList)
            {
                if (targetAiCar != null)
                {
                    Destroy(targetAiCar.gameObject);
                }
            }
        }
        aiCarList = new List<AICar>();

        // destroy people
        if (personList != null)
        {
            foreach (Person targetPerson in personList)
            {
                if (targetPerson != null)
                    Destroy(targetPerson.gameObject);
            }
        }
        personList = new List<Person>();

        // reset all props
        if (propList != null)
        {
            foreach (Prop targetProp in propList)
            {
                if (targetProp != null)
                    targetProp.ResetPosition();
            }
        }

        // destroy all obstacles
        if (obstacleList != null)
        {
            foreach (Obstacle targetObstacle in obstacleList)
            {
                if (targetObstacle != null)
                    Destroy(targetObstacle.gameObject);
            }
        }
        obstacleList = new List<Obstacle>();

        // destroy all police
        if (policeCars != null)
        {
            foreach (PoliceCar policeCar in policeCars)
            {
                if (policeCar != null)
                    Destroy(policeCar.gameObject);
            }
        }
        policeCars = new List<PoliceCar>();

        // destroy all takecall mark
        foreach (Destination targetDestination in destinations)
        {
            // Removes any markers that were attached as children of destinations during the round.
            NGUITools.DestroyChildren(targetDestination.transform);
        }

        // destroy all items
        NGUITools.DestroyChildren(GameObject.Find("Items").transform);

        // Release unused asset 
        Resources.UnloadUnusedAssets();
        // Unloading and collecting here releases models and textures from the finished round
        // before the next one instantiates new ones.
        System.GC.Collect();
    }

    // set new game
    void SetNewGame()
    {
        freeCoinVideoButton.SetActive(false);

        // OnClickRetry also calls DestroyPrevGameData first, so on retry this second pass finds
        // empty lists and only resets props and clears children again.
        DestroyPrevGameData();

        menuUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(true);
        resultUI.gameObject.SetActive(false);

        arrowObject.SetActive(true);
        touchToStartLabel.enabled = true;
        missionText.enabled = true;
        // generate new mission
        if (MissionManager.Instance.IsNewbieMissionComplete)
            MissionManager.Instance.GenerateNewMission();

        missionText.text = MissionManager.Instance.GetCurrentMissionText();

        policeWarningTexture.enabled = false;
        policeArrestGauge.fillAmount = 1;
        policeArrestGauge.transform.parent.gameObject.SetActive(false);

        passengerTexture[0].mainTexture = null;
        passengerTexture[1].mainTexture = null;
        passengerTexture[2].mainTexture = null;

        effectCamera.enabled = true;
        fuelBar.fillAmount = 1;
        fuelBar.color = Color.green;
        fuelLabel.text = "100%";
        passengerLeftTimeLabel.text = string.Empty;

        pauseObject.SetActive(false);

        coinLabel.text = "0 " + SB.GET("coin");
        bestScoreLabel.text = SB.GET("best_score") + " " + MyPlayerPrefs.GetInt("BestScore", 0).ToString();

        comboLabel.text = SB.GET("combo") + " " + "0";

        skillButton.SetActive(false);

        // Only these five skills need a manual trigger, so the skill button appears only for them.
        if (currentCarData.skill == CAR_SKILL.JUMP
            || currentCarData.skill == CAR_SKILL.THROW
            || currentCarData.skill == CAR_SKILL.DASH
            || currentCarData.skill == CAR_SKILL.TANK
            || currentCarData.skill == CAR_SKILL.TURN)
        {
            skillButton.SetActive(true);
        }

        // earned label initialize
        earnedLabel.Reset();

        newRecordObject.SetActive(false);

        coinUI.gameObject.SetActive(false);

        state = GAME_STATE.READY;

        // Going through SetCoin and SetScore with 0 also makes Update snap the displayed counters
        // straight to 0 rather than counting down.
        SetCoin(0);
        SetScore(0);
        combo = 0;
        maxCombo = 0;
        eatFuelItem = 0;

        isPoliceMode = false;
        isArrested = false;

        isMissionSuccess = false;
        missionCounter = 0;

        killCount = 0;
        takePassengerCount = 0;
        lostPassengerCount = 0;

        // SetPlayerCar detaches the minimap camera and marker before destroying the player's
        // children, so they survive the rebuild and are reattached just below.
        SetPlayerCar(currentCarData.UCID);

        // with the setting of player
        player.SetNewGame();

        // with the setting of player and cameras
        targetCamera.TargetingImmediate();

        // generete ai cars
        GenerateAiCars();

        // minimap setting
        minimapCamera.transform.parent = player.transform;
        // Places the minimap camera 80 up and 20 behind the player, pitched 80 degrees down, so it
        // follows the car from nearly overhead.
        minimapCamera.transform.localPosition = new Vector3(0, 80, -20);
        minimapCamera.transform.localRotation = Quaternion.Euler(new Vector3(80, 0, 0));
        minimapCamera.SetActive(true);

        minimapPlayer.transform.parent = player.transform;
        minimapPlayer.transform.localPosition = new Vector3(0, 0, 0);
        minimapPlayer.transform.localRotation = Quaternion.Euler(new Vector3(90, -90, 0));



        // result ui setting
        Destroy(resultCameraTexture.mainTexture);
        resultCameraTexture.mainTexture = null;

        // people
        // initialize personGenChecker
        personGenChecker = new bool[personGenPositions.Length];
        for (int i = 0; i < personGenChecker.Length; i++)
        {
            personGenChecker[i] = false;
        }
        // Fills 28 of the lamp slots. With fewer than 28 lamps, GeneratePerson falls back to
        // reusing occupied slots.
        GeneratePeople(28);

        // item
        itemGenChecker = new bool[itemGenPositions.Length];
        for (int i = 0; i < itemGenPositions.Length; i++)
        {
            itemGenChecker[i] = false;
        }
        StartCoroutine("GenerateItem");

        // The tutorial flag is set before the tutorial opens, so it is shown only on the first
        // round ever.
        if (MyPlayerPrefs.GetInt("Tutorial", 0) == 0)
        {
            MyPlayerPrefs.SetInt("Tutorial", 1, true);
            tutorialUI.Enter();
            tutorialUI.gameObject.SetActive(true);
        }

        rankTable.Reset();
        SoundManager.Instance.PlayBGM(false);
    }
    #endregion

    /// <summary>
    /// The explicit int values start at 0 and follow declaration order; reason.ToString() sends the
    /// name, not the number, to analytics.
    /// </summary>
    public enum GAMEOVER_REASON : int
    {
        ARRESTED = 0,
        WATER_FALL,
        FUEL_SHORTAGE
    }

    /// <summary>
    /// Ends a round: submits the score, evaluates the mission, banks coins, shows the result panel,
    /// and tells every player, AI car, person and police car that the game is over. The state
    /// passes through END while this runs and is RESULT when it returns.
    /// </summary>
    public void OnGameOver(GAMEOVER_REASON reason)
    {
        LoadingUI.Instance.StartLoading();

        UM_GameServiceManager.Instance.SubmitScore("Highscore", score);

        state = GAME_STATE.END;

        if (reason == GAMEOVER_REASON.ARRESTED)
        {
            gameOverLabel.text = SB.GET("ARRESTED");
        }
        else if (reason == GAMEOVER_REASON.WATER_FALL)
        {
            gameOverLabel.text = SB.GET("WASTED");
        }
        else if (reason == GAMEOVER_REASON.FUEL_SHORTAGE)
        {
            gameOverLabel.text = SB.GET("FUEL_SHORTAGE");
        }
        SoundManager.Instance.StopBGM();
        SoundManager.Instance.PlaySound("Gameover");


        // Stopping by name works because GenerateItem was started with its name as a string.
        StopCoroutine("GenerateItem");

        resultMissionLabel.text = MissionManager.Instance.GetCurrentMissionText();
        // This local value decides the bonus button and the result label; it is computed fresh
        // from this round's counters.
        bool isMissionSuccess = MissionManager.Instance.CheckMissionSuccess(score, getCoin, takePassengerCount, killCount, lostPassengerCount, maxCombo, eatFuelItem);

        missionBonusButton.SetActive(isMissionSuccess);

        missionSuccessLabel.text = isMissionSuccess ? SB.GET("SUCCESS") : SB.GET("FAIL");
        // The alpha is set to 0 and the tweeners are rewound before playing, so the label fades in
        // again on every result screen.
        missionSuccessLabel.alpha = 0;

        foreach (UITweener tweener in missionSuccessLabel.GetComponents<UITweener>())
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }


        resultLabel.text = score.ToString() + "\n"
                               + getCoin.ToString() + "\n"
                               + takePassengerCount.ToString() + "\n"
                               + killCount.ToString() + "\n";

        // analytics
        Analytics.CustomEvent("game_result", new Dictionary<string, object>
        {
            {"score", score},
            {"coin", getCoin},
            {"kill", killCount},
            {"reason", reason.ToString()},
        });

        //result view

        int bestScore = MyPlayerPrefs.GetInt("BestScore", 0);
        // The best score is stored only when it is strictly beaten; a tie leaves the record object
        // hidden.
        if (score > bestScore)
        {
            MyPlayerPrefs.SetInt("BestScore", score, true);
            newRecordObject.SetActive(true);
        }

        // The round's coins are added to the persisted balance here, once per game over.
        MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin", 0) + getCoin, true);

        menuUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(false);
        coinUI.gameObject.SetActive(true);
        resultUI.gameObject.SetActive(true);

        resultUI.gameObject.GetComponent<UITweener>().ResetToBeginning();
        resultUI.gameObject.GetComponent<UITweener>().Play(true);
        rankTable.OnClickAll();

        arrowObject.SetActive(false);

        state = GAME_STATE.RESULT;

        player.OnGameOver();

        foreach (AICar targetAiCar in aiCarList)
        {
            targetAiCar.OnGameOver();
        }

        foreach (Person targetPerson in personList)
        {
            targetPerson.OnGameOver();
        }

        foreach (PoliceCar targetPoliceCar in policeCars)
        {
            targetPoliceCar.OnGameOver();
        }

        minimapCamera.SetActive(false);

        StartCoroutine(IShowInterstitialAd());

        // The free video button appears only after the 10-minute cooldown in isReady2FreeCoinVideo
        // has passed since the last rewarded video.
        if (isReady2FreeCoinVideo())
        {
            freeCoinVideoButton.SetActive(true);

            foreach (UITweener tween in freeCoinVideoButton.GetComponentsInChildren<UITweener>())
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
        else
        {
            freeCoinVideoButton.SetActive(false);
        }

        GameDataCloudManager.Instance.UpdateGameData2Cloud();

        LoadingUI.Instance.EndLoading();
    }

    /// <summary>
    /// Waits 0.8 seconds so the result panel can appear first. It then advances a persisted
    /// counter: with AD_COUNTER_NUMBER at 3, results 1, 2 and 3 give counter values 1, 2 (rating
    /// prompt unless opted out) and 3 (interstitial, counter reset to 0).
    /// </summary>
    IEnumerator IShowInterstitialAd()
    {
        yield return new WaitForSeconds(0.8f);

        int adCounter = MyPlayerPrefs.GetInt("AdCounter", 0) + 1;
        if (adCounter >= AD_COUNTER_NUMBER)
        {
            UM_AdManager.ShowInterstitialAd();
            adCounter = 0;
        }
        else if (adCounter == AD_COUNTER_NUMBER - 1 && MyPlayerPrefs.GetInt("RateUsNotForMe", 0) == 0)
        {
            MobileNativeRateUs mnr = new MobileNativeRateUs(SB.GET("title"), SB.GET("RateUs"));
            mnr.SetAppleId("YOUR_APPLE_APP_ID");
            mnr.SetAndroidAppUrl("market://details?id=YOUR_ANDROID_PACKAGE_ID");
            mnr.OnComplete += OnCompleteRateUs;
            mnr.Start();
        }

        // Saving after every result lets the count carry over between app sessions.
        MyPlayerPrefs.SetInt("AdCounter", adCounter, true);
    }

    /// <summary>
    /// Any answer except a plain cancel stops future rating prompts. Rating or choosing remind also
    /// schedules the one-time rating bonus.
    /// </summary>
    void OnCompleteRateUs(MNDialogResult result)
    {
        if (result == MNDialogResult.NO || result == MNDialogResult.RATED || result == MNDialogResult.REMIND || result == MNDialogResult.DECLINED)
        {
            MyPlayerPrefs.SetInt("RateUsNotForMe", 1, true);
        }

        if (result == MNDialogResult.RATED || result == MNDialogResult.REMIND)
        {
            StartCoroutine(IRateBonus());
        }
    }

    /// <summary>
    /// Grants 1000 coins at most once, guarded by the persisted RateBonus flag, two seconds after
    /// the dialog closes.
    /// </summary>
    IEnumerator IRateBonus()
    {
        yield return new WaitForSeconds(2);

        if (MyPlayerPrefs.GetInt("RateBonus", 0) == 0)
        {
            MyPlayerPrefs.SetInt("RateBonus", 1, true);
            MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin", 0) + 1000, true);
            DialogManager.Instance.ShowSimpleMessage(string.Format(SB.GET("GetCoins"), 1000), 2);
        }
    }

    void Update()
    {
        switch (state)
        {
            case GAME_STATE.LOADING:
                break;
            case GAME_STATE.READY:
                break;
            case GAME_STATE.PLAYING:
                break;
            case GAME_STATE.END:
                break;
            case GAME_STATE.RESULT:
                break;
        }

        // Steps the shown coin count toward the real one. At 60 fps, deltaTime times 200 is about
        // 3.33, which truncates to 3 per frame, so 300 new coins take about 100 frames to count
        // up.
        if (displayCoin != getCoin)
        {
            // A value of 0 means a reset at the start of a new round, so the display snaps to 0
            // instead of counting down.
            if (getCoin == 0)
            {
                displayCoin = 0;
            }
            else
            {
                displayCoin += (int)(Time.deltaTime * 200 * Mathf.Sign(getCoin - displayCoin));
                if (displayCoin >= getCoin)
                {
                    displayCoin = getCoin;
                }
            }
            coinLabel.text = displayCoin.ToString() + " " + SB.GET("coin");
        }

        // Same stepping as the coin counter, applied to the score label.
        if (displayScore != score)
        {
            if (score == 0)
            {
                displayScore = 0;
            }
            else
            {
                displayScore += (int)(Time.deltaTime * 200 * Mathf.Sign(score - displayScore));
                if (displayScore >= score)
                {
                    displayScore = score;
                }
            }
            scoreLabel.text = displayScore.ToString();
        }
    }

    /// <summary>
    /// Moves from READY to PLAYING and starts the player, each AI car and each person generated by
    /// SetNewGame.
    /// </summary>
    void OnStart()
    {
        Analytics.CustomEvent("start_game", null);

        touchToStartLabel.enabled = false;
        state = GAME_STATE.PLAYING;
        player.OnStart();

        foreach (AICar targetAiCar in aiCarList)
        {
            targetAiCar.OnStart();
        }

        foreach (Person targetPerson in personList)
        {
            targetPerson.OnStart();
        }
    }

    #region OnClicks
    void OnClickStart()
    {
        SoundManager.Instance.PlaySound("Click");
        menuUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(true);
        resultUI.gameObject.SetActive(false);

        SetNewGame();
    }

    void OnClickCamera()
    {
        SoundManager.Instance.PlaySound("Click");
        // Toggles between the NORMAL and LOW camera positions; any other position type is left
        // unchanged.
        if (targetCamera.posType == CAMERA_POS_TYPE.NORMAL)
        {
            targetCamera.posType = CAMERA_POS_TYPE.LOW;
        }
        else if (targetCamera.posType == CAMERA_POS_TYPE.LOW)
        {
            targetCamera.posType = CAMERA_POS_TYPE.NORMAL;
        }
    }

    void OnClickPause()
    {
        SoundManager.Instance.PlaySound("Click");
        // With timeScale at 0, scaled-time waits such as the item and police coroutines freeze
        // until OnClickResume sets it back to 1.
        Time.timeScale = 0;
        minimapCamera.SetActive(false);
        pauseObject.SetActive(true);
        effectCamera.enabled = false;

        SoundManager.Instance.bgmSource.Pause();
    }

    void OnClickResume()
    {
        SoundManager.Instance.PlaySound("Click");
        minimapCamera.SetActive(true);
        Time.timeScale = 1;
        pauseObject.SetActive(false);
        effectCamera.enabled = true;

        SoundManager.Instance.bgmSource.Play();
    }

    /// <summary>
    /// Starts a new round directly from the result screen with the game music.
    /// </summary>
    void OnClickRetry()
    {
        DestroyPrevGameData();
        SoundManager.Instance.PlaySound("Click");
        SetNewGame();

        gameUI.gameObject.SetActive(true);
        resultUI.gameObject.SetActive(false);

        SoundManager.Instance.PlayBGM(false);
    }

    void OnClickMissionBonus()
    {
        SoundManager.Instance.PlaySound("Success");
        // The button is hidden first, so the mission bonus can be claimed only once per result
        // screen.
        missionBonusButton.SetActive(false);
        // The bonus goes straight into the persisted balance, not into the round's getCoin,
        // because the round has already been banked.
        int amount = MissionManager.Instance.GetMissionBonus();

        DialogManager.Instance.ShowSimpleMessage(string.Format(SB.GET("GetCoins"), amount), 2);

        MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin", 0) + amount, true);
    }

    void OnClickFacebook()
    {
        ShareMyScore(SHARE_PLATFORM.FACEBOOK);
    }

    void OnClickTwitter()
    {
        ShareMyScore(SHARE_PLATFORM.TWITTER);
    }

    void OnClickInstagram()
    {
        ShareMyScore(SHARE_PLATFORM.INSTAGRAM);
    }

    enum SHARE_PLATFORM
    {
        COMMON = 0,
        FACEBOOK,
        TWITTER,
        INSTAGRAM,
    }

    /// <summary>
    /// Captures a fresh result image, then opens the general share sheet. The loading screen stays
    /// up until the capture callback runs.
    /// </summary>
    void OnClickCommonShare()
    {
        SoundManager.Instance.PlaySound("Click");
        LoadingUI.Instance.StartLoading();

        captureMan.Capture(currentCarData, score, (Texture2D capturedImage) =>
        {
            // A failed capture keeps whatever texture was there before; a new one frees it.
            if (capturedImage != null)
            {
                Destroy(resultCameraTexture.mainTexture);
                resultCameraTexture.mainTexture = capturedImage;
            }
            LoadingUI.Instance.EndLoading();
            ShareMyScore(SHARE_PLATFORM.COMMON);
        });
    }

    /// <summary>
    /// Shares the score message with the result screenshot for the chosen platform. It does nothing
    /// beyond the analytics event when no screenshot exists. Only iOS and Android builds call a
    /// share API; other platforms just show and hide the loading screen.
    /// </summary>
    void ShareMyScore(SHARE_PLATFORM platform)
    {
        Analytics.CustomEvent("share_score", null);

        // Control texture
        if (resultCameraTexture.mainTexture == null)
        {
            return;
        }
        LoadingUI.Instance.StartLoading();

        string message = "Mr.Taxi : I recorded " + score + " ride the " + currentCarData.carName + ". #Mr.Taxi  iOS: https://itunes.apple.com/app/mr.taxi-grand-taxi-auto/idYOUR_APPLE_APP_ID?mt=8,Android: https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";
        // The share calls need a Texture2D. A texture of another type becomes null here.
        Texture2D texture = resultCameraTexture.mainTexture as Texture2D;

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                if (platform == SHARE_PLATFORM.INSTAGRAM)
                {
                    UM_ShareUtility.InstagramShare(message, texture);

                }
                else if (platform == SHARE_PLATFORM.FACEBOOK)
                {
                    UM_ShareUtility.FacebookShare(message, texture);
                }
                else if (platform == SHARE_PLATFORM.TWITTER)
                {
                    UM_ShareUtility.TwitterShare(message, texture);

                }
                else if (platform == SHARE_PLATFORM.COMMON)
                {
                    UM_ShareUtility.ShareMedia("Mr.Taxi", message, texture);
                }
                break;

            case RuntimePlatform.Android:
                if (platform == SHARE_PLATFORM.INSTAGRAM)
                {
                    UM_ShareUtility.InstagramShare(message, texture);
                }
                else if (platform == SHARE_PLATFORM.FACEBOOK)
                {
                    UM_ShareUtility.FacebookShare(message, texture);
                }
                else if (platform == SHARE_PLATFORM.TWITTER)
                {
                    UM_ShareUtility.TwitterShare(message, texture);
                }
                else if (platform == SHARE_PLATFORM.COMMON)
                {
                    // On Android, the general share goes through AndroidShare instead of
                    // UM_ShareUtility.ShareMedia.
                    AndroidShare.ShareImage("Mr.Taxi", message, texture);
                }
                break;
        }
        LoadingUI.Instance.EndLoading();
    }

    /// <summary>
    /// Returns to the menu, clears the finished round's objects, and refreshes the free coin button
    /// and menu values, since either may have changed during the round.
    /// </summary>
    void OnClickHome()
    {
        DestroyPrevGameData();
        SoundManager.Instance.PlaySound("Click");
        menuUI.gameObject.SetActive(true);
        gameUI.gameObject.SetActive(false);
        resultUI.gameObject.SetActive(false);

        SoundManager.Instance.PlayBGM(true);

        freeCoinVideoButton.SetActive(false);
        SetFreeCoinButton();
        SetMenuValue();
    }

    /// <summary>
    /// Reports whether at least 10 minutes have passed since the last finished rewarded video. For
    /// example, 9 minutes 59 seconds returns false, while 10 minutes or 1 hour 5 minutes return
    /// true. With no stored time, the default date from the year 2000 makes it true.
    /// </summary>
    public bool isReady2FreeCoinVideo()
    {
        string lastTimeStr = MyPlayerPrefs.GetString("LastFreeCoinTime", "1/1/2000 0:00:00 AM");
        System.DateTime lastTime = System.DateTime.Parse(lastTimeStr);

        System.TimeSpan timeDiff = System.DateTime.Now - lastTime;
        Debug.Log(timeDiff);

        // Days and Hours are checked because Minutes is only the 0 to 59 component of the span,
        // not its total length.
        return timeDiff.Days > 0 || timeDiff.Hours > 0 || timeDiff.Minutes >= 10;
    }

    void OnClickCarShop()
    {
        Analytics.CustomEvent("click_carshop", null);

        SoundManager.Instance.PlaySound("Click");
        freeCoinVideoButton.SetActive(false);
        effectCamera.enabled = false;

        menuUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(false);
        passengerUI.gameObject.SetActive(false);
        carUI.gameObject.SetActive(true);

        // The cars are attached before Enter is called. In the passenger view below, Enter comes
        // before attaching passengers.
        carUI.GetComponent<CarShop>().AttachCars();
        carUI.GetComponent<CarShop>().Enter();
    }

    void OnClickPassengerView()
    {
        Analytics.CustomEvent("click_passengerView", null);

        SoundManager.Instance.PlaySound("Click");
        freeCoinVideoButton.SetActive(false);
        effectCamera.enabled = false;

        menuUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(false);
        carUI.gameObject.SetActive(false);
        passengerUI.gameObject.SetActive(true);

        passengerUI.GetComponent<PassengerView>().Enter();
        passengerUI.GetComponent<PassengerView>().AttachPassengers();
    }
    #endregion

    /// <summary>
    /// Score and coins for the round are only stored here; Update animates the labels toward them.
    /// </summary>
    public void AddScore(int addScore)
    {
        SetScore(score + addScore);
    }

    public void SetScore(int value)
    {
        score = value;
    }

    public void AddCoin(int amount)
    {
        SetCoin(getCoin + amount);
    }

    public void SetCoin(int value)
    {
        getCoin = value;
    }

    /// <summary>
    /// Spends from the persisted balance, not from this round's coins. On a shortfall it shows a
    /// message and returns false without changing anything.
    /// </summary>
    public bool UseCoin(int value)
    {
        int currentCoin = MyPlayerPrefs.GetInt("CurrentCoin", 0);
        if (currentCoin < value)
        {
            DialogManager.Instance.ShowSimpleMessage(SB.GET("not_enough_coin"), 2);
            return false;
        }

        MyPlayerPrefs.SetInt("CurrentCoin", currentCoin - value, true);
        SetMenuValue();
        return true;
    }

    #region POLICE RELATED

    public bool IsPoliceMode
    {
        get { return isPoliceMode; }
    }

    /// <summary>
    /// Counts a kill, updates achievements and the current mission, and may schedule a police car.
    /// </summary>
    public void OnPlayerKilledPerson()
    {
        // Each kill adds 0.01 to one achievement and 0.001 to the other, so they reach 1.0 after
        // 100 and 1000 kills.
        UM_GameServiceManager.Instance.IncrementAchievement("kill100", 0.01f);
        UM_GameServiceManager.Instance.IncrementAchievement("kill1000", 0.001f);
        killCount++;


        switch (MissionManager.Instance.GetCurrentMission().type)
        {
            case MISSION_TYPE.DO_NOT_KILL:
                SetMissionFail();
                break;
            case MISSION_TYPE.OVER_KILL:
                SetIncreaseMissionCount(1);
                break;
        }

        // The count covers cars already spawned and those on their way. Each kill under the cap
        // schedules one more car a second later.
        if (policeCars.Count + comingPoliceCars >= MAX_POLICE_CAR)
        {
            return;
        }

        // user kill the person
        comingPoliceCars++;
        StartCoroutine(IOnPlayerKilledPerson());
    }

    public void SetMissionFail()
    {
        missionText.text = MissionManager.Instance.GetCurrentMissionText() + " " + SB.GET("FAIL");
    }
    public void SetMissionSuccess()
    {
        isMissionSuccess = true;
        missionText.text = MissionManager.Instance.GetCurrentMissionText() + " (" + missionCounter + "/" + MissionManager.Instance.GetCurrentMission().value + ") " + SB.GET("SUCCESS");
    }

    /// <summary>
    /// Adds mission progress, updates the HUD text and marks success on reaching the target value.
    /// </summary>
    public void SetIncreaseMissionCount(int addCount)
    {
        int targetCount = MissionManager.Instance.GetCurrentMission().value;
        missionCounter += addCount;

        // Going past the target clamps the count and returns before the text is touched, so the
        // success text stays. With a target of 5, the fifth step shows "(5/5)" with success, and a
        // sixth clamps back to 5 silently.
        if (missionCounter > targetCount)
        {
            missionCounter = targetCount;
            return;
        }

        missionText.text = MissionManager.Instance.GetCurrentMissionText() + " (" + missionCounter + "/" + targetCount + ")";

        if (missionCounter >= targetCount)
        {
            SetMissionSuccess();
        }
    }

    /// <summary>
    /// Spawns one police car after a one-second delay, at the "PoliceGen" point farthest from the
    /// player. Police mode and its HUD turn on with the first car.
    /// </summary>
    IEnumerator IOnPlayerKilledPerson()
    {
        yield return new WaitForSeconds(1);
        // The pending count drops at spawn time, and the new car joins policeCars below, so the
        // cap check in OnPlayerKilledPerson still counts it.
        comingPoliceCars--;

        isPoliceMode = true;
        policeWarningTexture.enabled = true;
        policeArrestGauge.transform.parent.gameObject.SetActive(true);
        // generate police car at the point farthest from the player

        GameObject[] policeGenPositions = GameObject.FindGameObjectsWithTag("PoliceGen");
        float maxDistance = 0;
        // With no "PoliceGen" objects in the scene, the car spawns at the world origin.
        Vector3 maxPoint = Vector3.zero;
        foreach (GameObject policeGenPos in policeGenPositions)
        {
            float distance = Vector3.Distance(policeGenPos.transform.position, player.transform.position);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                maxPoint = policeGenPos.transform.position;
            }
        }

        PoliceCar policeCar = (Instantiate(Resources.Load("Prefab/PoliceCar")) as GameObject).GetComponent<PoliceCar>();
        policeCar.transform.position = maxPoint;
        policeCar.transform.rotation = Quaternion.identity;
        policeCar.GetComponent<AIFollow>().target = player.transform;
        policeCar.transform.parent = GameObject.Find("Vehicles").transform;

        policeCars.Add(policeCar);
    }



    /// <summary>
    /// Removes a police car from tracking and ends police mode once none are left. A car not in the
    /// list is ignored. Cars still pending in comingPoliceCars turn the mode back on when they
    /// spawn.
    /// </summary>
    public void DestroyPoliceCar(PoliceCar policeCar)
    {
        if (!policeCars.Contains(policeCar))
        {
            return;
        }

        policeCars.Remove(policeCar);

        if (policeCars.Count <= 0)
        {

            // policeMode end
            isPoliceMode = false;

            // if this is last car
            policeWarningTexture.enabled = false;
            policeArrestGauge.transform.parent.gameObject.SetActive(false);
        }
    }
    #endregion


    public CarData CurrentCarData
    {
        get { return currentCarData; }
    }

    /// <summary>
    /// Loads the car for the UCID, saves it as the current car and persists it. With isGameStart
    /// true it also rebuilds the driven car under player; with false it only replaces the car
    /// displayed at mainCarPosition.
    /// </summary>
    public void SetPlayerCar(int UCID, bool isGameStart = true)
    {
        CarData newCarData = CarDataManager.GetCarDataByUCID(UCID);

        if (isGameStart)
        {
            // The minimap objects are parented to the player during a round, so they are detached
            // first to avoid being destroyed with the old car.
            minimapCamera.transform.parent = null;
            minimapPlayer.transform.parent = null;


            // contorl player car
            NGUITools.DestroyChildren(player.transform);

            GameObject newPlayerCar = Instantiate(Resources.Load("Prefab/PlayerCar/" + newCarData.modelName)) as GameObject;
            newPlayerCar.transform.parent = player.transform;
            newPlayerCar.transform.localPosition = Vector3.zero;
            newPlayerCar.transform.localRotation = Quaternion.Euler(0, 180, 0);
            newPlayerCar.transform.localScale = Vector3.one;
        }

        // show exhibited car
        NGUITools.DestroyChildren(mainCarPosition.transform);

        GameObject newMainCarPlayerCar = Instantiate(Resources.Load("Prefab/PlayerCar/" + newCarData.modelName)) as GameObject;
        newMainCarPlayerCar.transform.parent = mainCarPosition.transform;
        newMainCarPlayerCar.transform.localPosition = Vector3.zero;
        newMainCarPlayerCar.transform.localRotation = Quaternion.identity;
        newMainCarPlayerCar.transform.localScale = Vector3.one;

        // Only renderers on the display car's root object get the unlit shader; renderers on its
        // children keep their materials.
        Renderer[] targetRenderers = newMainCarPlayerCar.GetComponents<Renderer>();
        foreach (Renderer r in targetRenderers)
        {
            r.material.shader = Shader.Find("Unlit/Texture");
        }

        currentCarData = newCarData;
        MyPlayerPrefs.SetInt("CurrentUCID", newCarData.UCID, true);
    }

    #region ARRESTED
    public bool IsArrested
    {
        get { return isArrested; }
    }

    /// <summary>
    /// The flag is set before OnGameOver so anything reading IsArrested during the game-over calls
    /// already sees true.
    /// </summary>
    public void OnPlayerArrested()
    {
        isArrested = true;
        OnGameOver(GAMEOVER_REASON.ARRESTED);
    }
    #endregion

    #region OBSTACLE
    /// <summary>
    /// Tracks obstacles spawned during a round so that DestroyPrevGameData can destroy them.
    /// </summary>
    public void AddObstacle(Obstacle _obstacle)
    {
        obstacleList.Add(_obstacle);
    }
    #endregion

    #region ITEM
    /// <summary>
    /// Called with the item's slot index. It counts the fuel item for missions and frees the slot
    /// so GenerateItem can place a new item there.
    /// </summary>
    public void EatItem(int index)
    {
        eatFuelItem++;

        switch (MissionManager.Instance.GetCurrentMission().type)
        {
            case MISSION_TYPE.OVER_EAT_FUEL:
                SetIncreaseMissionCount(1);
                break;
        }
        itemGenChecker[index] = false;
    }

    #endregion

    public void ShowFuelWarning(float ratio)
    {
        StartCoroutine(IShowFuelWarning(ratio));
    }

    /// <summary>
    /// Shows the fuel warning with the percentage truncated, so a ratio of 0.157 shows "15%". It
    /// replays the tweeners from a transparent start and hides the warning after two seconds of
    /// scaled time.
    /// </summary>
    public IEnumerator IShowFuelWarning(float ratio)
    {
        SoundManager.Instance.PlaySound("Warning");
        fuelWarning.gameObject.SetActive(true);
        fuelWarning.GetComponentInChildren<UILabel>().text = SB.GET("fuel") + " " + ((int)(ratio * 100)).ToString() + "%";

        // reset tweener
        UITweener[] tweeners = fuelWarning.GetComponents<UITweener>();

        foreach (UITweener tween in tweeners)
            tween.ResetToBeginning();

        fuelWarning.alpha = 0;
        foreach (UITweener tween in tweeners)
            tween.PlayForward();

        yield return new WaitForSeconds(2);

        fuelWarning.gameObject.SetActive(false);
    }

    void OnClickAchievement()
    {
        SoundManager.Instance.PlaySound("Click");
        UM_GameServiceManager.Instance.ShowAchievementsUI();
    }
    void OnClickLeaderboard()
    {
        SoundManager.Instance.PlaySound("Click");


        UM_GameServiceManager.Instance.ShowLeaderBoardUI("Highscore");
    }

    void OnClickOption()
    {
        SoundManager.Instance.PlaySound("Click");
        optionUI.gameObject.SetActive(true);
        optionUI.GetComponent<OptionUI>().Enter();
    }

    /// <summary>
    /// Hides the clicked button right away so the video cannot be requested twice from it.
    /// </summary>
    void OnClickWatchVideo(GameObject obj)
    {
        SoundManager.Instance.PlaySound("Click");

        obj.SetActive(false);

        Analytics.CustomEvent("watch_video", null);

        ShowRewardedAd();
    }

    /// <summary>
    /// Shows the rewarded video only when it is ready. Otherwise nothing happens, and the button
    /// hidden by OnClickWatchVideo stays hidden.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a finished video grants coins and records the time that isReady2FreeCoinVideo
            // checks. A skipped or failed video changes nothing.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                Analytics.CustomEvent("watch_video_success", null);

                MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin", 0) + REWARDED_COIN, true);

                DialogManager.Instance.ShowSimpleMessage(string.Format(SB.GET("GetCoins"), REWARDED_COIN), 2);

                //보상
                MyPlayerPrefs.SetString("LastFreeCoinTime", System.DateTime.Now.ToString(), true);

                SetMenuValue();

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Raises the combo, tracks the round's maximum for the mission check, and replays the label
    /// tween. The label shows combo times 5 percent, for example "+20%" at a combo of 4.
    /// </summary>
    public void IncreaseCombo()
    {
        combo++;
        if (maxCombo < combo)
        {
            maxCombo = combo;
        }
        comboLabel.text = SB.GET("combo") + " " + combo.ToString() + "\n" + SB.GET("score") + " +" + combo * 5 + "%";
        comboLabel.GetComponent<UITweener>().PlayForward();
    }

    public void ResetCombo()
    {
        combo = 0;
        comboLabel.text = SB.GET("combo") + " " + combo.ToString();
        comboLabel.GetComponent<UITweener>().PlayForward();
    }

    /// <summary>
    /// Enables the free coin button when at least six hours have passed since the last bonus.
    /// Otherwise it shows the remaining time and disables the collider so taps are ignored.
    /// </summary>
    public void SetFreeCoinButton()
    {
        string lastTimeStr = MyPlayerPrefs.GetString("LastFreeCoinBonusTime", "1/1/2000 0:00:00 AM");
        System.DateTime lastTime = System.DateTime.Parse(lastTimeStr);

        System.TimeSpan coolTime = new System.TimeSpan(6, 0, 0);
        System.TimeSpan timeDiff = System.DateTime.Now - lastTime;
        // Remaining wait time; for example, a claim 4 hours 20 minutes ago leaves 1 hour 40
        // minutes.
        System.TimeSpan nextTime = coolTime - (System.DateTime.Now - lastTime);

        // Days is checked too, because Hours covers only 0 to 23 and would miss a gap of a day or
        // more.
        bool isFree = (timeDiff.Days > 0 || timeDiff.Hours >= 6);
        freeCoinButton.GetComponentInChildren<UILabel>().text = (isFree) ? SB.GET("freeCoinAvailable") : SB.GET("leftTime") + "\n" + nextTime.Hours + SB.GET("hours") + " " + nextTime.Minutes + SB.GET("minutes");

        freeCoinButton.GetComponent<Collider>().enabled = isFree;
    }

    void OnClickCoinBonus()
    {
        // The claim time is saved first, so the cooldown starts even before the coins are added.
        MyPlayerPrefs.SetString("LastFreeCoinBonusTime", System.DateTime.Now.ToString(), true);

        // Draws 0 to 99. Values 0 to 79 (80%) give 500 to 1999 coins, 80 to 94 (15%) give 2000 to
        // 4999, and 95 to 99 (5%) give 5000 to 9999. Upper bounds are excluded by the int
        // Random.Range.
        int rand = UnityEngine.Random.Range(0, 100);
        int coin = REWARDED_COIN;

        if (rand < 80)
        {
            coin = UnityEngine.Random.Range(REWARDED_COIN, 2000);
        }
        else if (rand < 95)
        {
            coin = UnityEngine.Random.Range(2000, 5000);
        }
        else
        {
            coin = UnityEngine.Random.Range(5000, 10000);
        }

        MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin", 0) + coin, true);

        SoundManager.Instance.PlaySound("Success");
        DialogManager.Instance.ShowSimpleMessage(string.Format(SB.GET("GetCoins"), coin), 2);

        // Refreshing the button right after the claim puts it straight into its cooldown display.
        SetFreeCoinButton();

        // The reminder fires after 21600 seconds (six hours), which matches the cooldown checked
        // in SetFreeCoinButton.
        LocalNotification.ScheduleLocalNotification(SB.GET("title"), SB.GET("freeCoinNoti"), 6 * 60 * 60, 0);
    }
}
