/*
 * Drives the player's car. Each physics step burns fuel, applies throttle and touch steering
 * through Move, checks for a fall into water and updates police arrest pressure. Trigger and
 * collision callbacks add fuel and slow the car on impacts. Passengers are kept in boarding order,
 * and only the front one has a running countdown; BoardPassenger, Arrive and LeavePassenger keep
 * that timer and the three UI passenger slots in step through SetLeftTime and
 * RepositionPassengers. UI press and release callbacks only set input state, which Move reads on
 * the next physics step. SetNewGame must run before play, because it creates the passenger list
 * and loads the car stats the other methods use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : Vehicle
{
    /// <summary>
    /// Indexes into pressDirection; the enum order fixes which array slot each direction uses.
    /// </summary>
    private enum DIRECTION { UP, DOWN, LEFT, RIGHT };
    
    /// <summary>
    /// Current turning rate. It eases toward rotationSpeed while steering and toward zero
    /// otherwise, and Move uses it as the Slerp fraction per second.
    /// </summary>
    private float realRotationSpeed;
    /// <summary>
    /// Boarded passengers in boarding order; index 0 is the one whose timer runs, and passengers[i]
    /// is shown in passengerTexture[i].
    /// </summary>
    public List<Person> passengers;
    private float currentFuel;
    private Vector3 touchLRHandlerCenterPos;
    private Vector3 touchDpadHandlerCenterPos;

    public float policeArrestingAmount;
    public bool isNearbyPolice;

    private AudioSource audioSource;

    public GameObject touchLRHandler;
    public GameObject touchDpadHandler;
    public GameObject touchDpadCenter;
    /// <summary>
    /// Touch currently steering, or null. Move compares its screen x with touchLRHandlerCenterPos
    /// to pick left or right.
    /// </summary>
    private UICamera.MouseOrTouch currentTouchLR;
    /// <summary>
    /// Held-state flags indexed by DIRECTION; Move reads the UP and DOWN slots to choose the
    /// throttle.
    /// </summary>
    private bool[] pressDirection = new bool[4];

    public bool IsBoarding { get { return this.passengers.Count > 0; } }
    public bool isFullOfPassengers { get { return this.passengers.Count >= this.seatingCapacity; } }
    public float CurrentFuel { get { return this.currentFuel; } }

    private int seatingCapacity = 3;                        // 승차인원
    private float fuelTankAmount = 90f;

    /// <summary>
    /// Multiplier on forward speed: it eases toward 1 when going straight and toward about 0.5
    /// while steering, so turning costs speed.
    /// </summary>
    private float speedModifier = 1f;
    private bool fallIntoWater;
    /// <summary>
    /// Steering sign from the previous step: 1, -1, or 0 when not steering. A change halves the
    /// turn rate.
    /// </summary>
    private float lastLR;
    private float lastXsign;
    /// <summary>
    /// passengerLeftTime is the countdown shown to the player, scaled by mission progress and
    /// combo; realPassengerLeftTime counts down from the unscaled time and feeds scoring in Arrive.
    /// </summary>
    private float passengerLeftTime;
    private float realPassengerLeftTime;

    public override void Start()
    {
        base.Start();
        this.audioSource = GetComponent<AudioSource>();
        // Engine sound stays off until OnStart enables it according to the SFX setting.
        this.audioSource.enabled = false;
    }

    public override void SetNewGame()
    {
        base.SetNewGame();

        this.currentTouchLR = null;
        // A fresh array, so no button stays held from the last round.
        this.pressDirection = new bool[4];
        this.rotationSpeed = 3f;
        this.realRotationSpeed = 0f;
        this.speedModifier = 1f;
        this.fallIntoWater = false;

        // Stats of the selected car replace the field defaults, and the tank starts full.
        CarData carData = PlayManager.Instance.CurrentCarData;
        this.speed = carData.speed;
        this.rigidBody.mass = carData.mass;
        this.seatingCapacity = carData.seatingCapacity;
        this.fuelTankAmount = carData.fuelTankAmount;
        this.currentFuel = this.fuelTankAmount;

        this.policeArrestingAmount = 0f;
        this.isNearbyPolice = false;

        // Each wheel gets a back reference to this car.
        Wheel[] wheels = this.GetComponentsInChildren<Wheel>();
        foreach (Wheel wheel in wheels)
        {
            wheel.playerCar = this;
        }

        // Slots are 130 units apart and centred on x = 480: one seat sits at 480, two at 415 and
        // 545, three at 350, 480 and 610. Any other capacity leaves the positions as they were.
        if (this.seatingCapacity == 1)
        {
            PlayManager.Instance.passengerTexture[0].transform.localPosition = new Vector3(480f, 273f, 0f);
        }
        else if (this.seatingCapacity == 2)
        {
            PlayManager.Instance.passengerTexture[0].transform.localPosition = new Vector3(415f, 273f, 0f);
            PlayManager.Instance.passengerTexture[1].transform.localPosition = new Vector3(545f, 273f, 0f);
        }
        else if (this.seatingCapacity == 3)
        {
            PlayManager.Instance.passengerTexture[0].transform.localPosition = new Vector3(350f, 273f, 0f);
            PlayManager.Instance.passengerTexture[1].transform.localPosition = new Vector3(480f, 273f, 0f);
            PlayManager.Instance.passengerTexture[2].transform.localPosition = new Vector3(610f, 273f, 0f);
        }

        // Slots beyond the capacity are hidden; a capacity above 3 still shows only three slots.
        PlayManager.Instance.passengerTexture[0].gameObject.SetActive(this.seatingCapacity > 0);
        PlayManager.Instance.passengerTexture[1].gameObject.SetActive(this.seatingCapacity > 1);
        PlayManager.Instance.passengerTexture[2].gameObject.SetActive(this.seatingCapacity > 2);

        // Must exist before RepositionPassengers and FixedUpdate, which both read it.
        this.passengers = new List<Person>();
        RepositionPassengers();
    }

    public override void OnStart()
    {
        base.OnStart();
        this.audioSource.enabled = SoundManager.Instance.isSfxEnabled;
        // Handler centres are converted to screen pixels once, so Move can compare them with touch
        // positions, which are in screen space.
        this.touchLRHandlerCenterPos = UICamera.currentCamera.WorldToScreenPoint(this.touchLRHandler.transform.position);
        this.touchDpadHandlerCenterPos = UICamera.currentCamera.WorldToScreenPoint(this.touchDpadHandler.transform.position);
    }

    public override void Update()
    {
        // Driving and timers run in FixedUpdate instead.
        if (!this.isStarted) return;
    }

    public bool FallIntoWater { get { return this.fallIntoWater; } }

    private void FixedUpdate()
    {
        if (!this.isStarted) return;

        // Fraction before this step's burn, so each warning below fires once, on the step that
        // crosses its threshold.
        float fuelPrev = this.currentFuel / this.fuelTankAmount;

        // Burns 1.2 units per second of play, so a 90-unit tank empties in 75 seconds without
        // pickups.
        this.currentFuel -= Time.fixedDeltaTime * 1.2f;
        if (this.currentFuel < 0f)
        {
            this.currentFuel = 0f;
            PlayManager.Instance.OnGameOver(PlayManager.GAMEOVER_REASON.FUEL_SHORTAGE);
        }

        float fuelAmount = this.currentFuel / this.fuelTankAmount;
        // The needle runs from -60 degrees when full, through 0 at half, to +60 when empty.
        PlayManager.Instance.fuelNeedle.transform.localRotation = Quaternion.Euler(0f, 0f, -120f * fuelAmount + 60f);
        PlayManager.Instance.fuelBar.fillAmount = fuelAmount;
        PlayManager.Instance.fuelBar.color = fuelAmount > 0.3f ? Color.green : Color.red;
        PlayManager.Instance.fuelLabel.text = ((int)(fuelAmount * 100f)).ToString() + "%";
        // At most one warning fires per step, and the 0.3 check is tested first.
        if (fuelAmount <= 0.3f && fuelPrev > 0.3f)
        {
            PlayManager.Instance.ShowFuelWarning(0.3f);
        }
        else if (fuelAmount <= 0.1f && fuelPrev > 0.1f)
        {
            PlayManager.Instance.ShowFuelWarning(0.1f);
        }

        // Movement still runs on the step that ended the game through fuel shortage.
        Move(Time.fixedDeltaTime);

        // 바다에 떨어지면 게임오버시키기
        if (this.transform.position.y < -4f)
        {
            SoundManager.Instance.PlaySound("WaterFall");
            this.fallIntoWater = true;
            PlayManager.Instance.OnGameOver(PlayManager.GAMEOVER_REASON.WATER_FALL);

            Object prefab = Resources.Load("Prefab/Effect/WaterCube");

            // Splash effect: 40 cubes at random scale, each pushed mostly upward with a force
            // between 15000 and 20000.
            for (int i = 0; i < 40; i++)
            {
                Rigidbody rigidbody = (UnityEngine.Object.Instantiate(prefab, this.transform.position, this.transform.rotation) as GameObject).GetComponent<Rigidbody>();
                rigidbody.gameObject.transform.localScale = Vector3.one * Random.Range(0.5f, 0.75f);
                Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(0.5f, 5f), Random.Range(-1f, 1f)).normalized;
                rigidbody.AddForce(dir * Random.Range(15000f, 20000f));
            }

        }

        if (this.passengers.Count > 0)
        {
            // Both countdowns run only while someone is aboard; when the shown one drops below
            // zero, the front passenger leaves.
            this.passengerLeftTime -= Time.fixedDeltaTime;
            this.realPassengerLeftTime -= Time.fixedDeltaTime;
            if (this.passengerLeftTime < 0f)
            {
                LeavePassenger();
            }

            // Shown as whole seconds, truncated; green at 6 or more, red below.
            PlayManager.Instance.passengerLeftTimeLabel.text = ((int)this.passengerLeftTime).ToString();
            PlayManager.Instance.passengerLeftTimeLabel.color = this.passengerLeftTime >= 6f ? Color.green : Color.red;
        }

        if (PlayManager.Instance.IsPoliceMode)
        {
            // Starts at infinity, so with no police cars the player never counts as nearby.
            float minDistance = Mathf.Infinity;
            foreach (PoliceCar police in PlayManager.Instance.policeCars)
            {
                float distance = Vector3.Distance(this.transform.position, police.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }
            this.isNearbyPolice = minDistance < 15f;

            if (this.isNearbyPolice)
            {
                // Arrest fills faster the closer the nearest police car is: 0.55 per second at
                // distance 0, 0.15 at 10, zero at 13.75, and slightly negative between 13.75 and
                // 15.
                this.policeArrestingAmount += Time.fixedDeltaTime * (-0.04f * minDistance + 0.55f);
            }
            else
            {
                // Away from police the amount drains at 0.5 per second; the clamp keeps it within
                // 0..1.
                this.policeArrestingAmount -= Time.fixedDeltaTime * 0.5f;
            }
            this.policeArrestingAmount = Mathf.Clamp01(this.policeArrestingAmount);

            // The gauge shows the remaining margin: full at 0, empty when arrested, and red above
            // 0.8.
            PlayManager.Instance.policeArrestGauge.fillAmount = 1f - this.policeArrestingAmount;
            if (this.policeArrestingAmount > 0.8f)
            {
                PlayManager.Instance.policeArrestGauge.color = Color.red;
            }
            else
            {
                PlayManager.Instance.policeArrestGauge.color = Color.green;
            }

            if (this.policeArrestingAmount >= 1f)
            {
                PlayManager.Instance.OnPlayerArrested();
            }
        }

        // Engine volume rises with speed up to 0.2, reached at speed 40; pitch caps at 2, reached
        // at speed 50.
        this.audioSource.volume = Mathf.Clamp(Mathf.Abs(this.realSpeed) * 0.005f, 0f, 0.2f);
        this.audioSource.pitch = Mathf.Clamp(Mathf.Abs(this.realSpeed) * 0.04f, 0f, 2f);
    }

    private void OnTriggerEnter(Collider col)
    {
        // Any object on the Item layer counts as eaten and must carry an Item component; objects
        // tagged Fuel or GenFuel also refill the tank and are destroyed here.
        if (col.gameObject.layer == LayerMask.NameToLayer("Item"))
        {
            if (col.gameObject.tag == "Fuel")
            {
                AddFuel(10f);
                GameObject.Destroy(col.gameObject);
            }
            if (col.gameObject.tag == "GenFuel")
            {
                AddFuel(5f);
                GameObject.Destroy(col.gameObject);
            }
            PlayManager.Instance.EatItem(col.GetComponent<Item>().positionIndex);

            SoundManager.Instance.PlaySound("EatItem");
        }
    }

    private void AddFuel(float amount)
    {
        // Capped at the tank size, so fuel picked up with a full tank is lost.
        this.currentFuel += amount;
        if (this.currentFuel > this.fuelTankAmount)
            this.currentFuel = this.fuelTankAmount;
    }

    public override void OnGameOver()
    {
        base.OnGameOver();
        // Clears held input and steering so nothing carries into the next round, and stops the
        // engine sound.
        this.pressDirection = new bool[4];
        this.realRotationSpeed = 0f;
        this.speedModifier = 1f;
        this.audioSource.enabled = false;
    }


    private void Move(float deltaT)
    {
        // Stays straight forward unless a steering touch is active.
        Vector3 moveDirection = this.transform.forward;

        // Forward
        if (this.pressDirection[(int)DIRECTION.UP])
        {
            // Eases toward top speed, forward or backward. With a 0.02 s step the fraction is
            // 0.012 per step, so speed builds gradually.
            this.realSpeed = Mathf.Lerp(this.realSpeed, this.speed, 0.6f * deltaT);
        }

        // Back
        else if (this.pressDirection[(int)DIRECTION.DOWN])
        {
            this.realSpeed = Mathf.Lerp(this.realSpeed, -this.speed, 0.6f * deltaT);
        }
        else
        {
            // With no throttle, speed decays faster and snaps to zero below 2, so the car stops
            // fully and steering, which needs nonzero speed, ends.
            this.realSpeed = Mathf.Lerp(this.realSpeed, 0f, 2f * deltaT);
            if (Mathf.Abs(this.realSpeed) < 2f)
                this.realSpeed = 0f;
        }

        // Rotate
        if (this.currentTouchLR != null && this.realSpeed != 0f)
        {
            // A touch right of the handler centre steers right (+1), otherwise left (-1). The sign
            // flips in reverse so the car turns the way its nose moves.
            float xSign = ((this.currentTouchLR.pos.x - this.touchLRHandlerCenterPos.x) > 0f) ? 1f : -1f;
            if (this.realSpeed < 0f)
                xSign = -xSign;

            if (this.lastLR != xSign)
            {
                // Halving on a direction change keeps full turning speed from carrying into the
                // opposite turn.
                this.realRotationSpeed *= 0.5f;
            }
            this.lastLR = xSign;

            // Target heading is forward plus one unit sideways, 45 degrees off the current facing.
            moveDirection = this.transform.forward * 1f + this.transform.right * xSign;
            this.realRotationSpeed = Mathf.Lerp(this.realRotationSpeed, this.rotationSpeed, 1.8f * deltaT);
        }
        else
        {
            this.lastLR = 0f;
            this.realRotationSpeed = Mathf.Lerp(this.realRotationSpeed, 0f, 1.7f * deltaT);
        }

        // Speed penalty from the steering angle: 45 degrees gives a dot of 0.707, squared 0.5,
        // while straight ahead gives 1. Speed drops toward the target twice as fast as it
        // recovers.
        float dotV = Vector3.Dot(this.transform.forward, moveDirection.normalized);
        dotV = Mathf.Pow(Mathf.Clamp01(dotV), 2f);
        this.speedModifier = Mathf.Lerp(this.speedModifier, dotV, deltaT * (this.speedModifier > dotV ? 2f : 1f));

        // Turns toward the target heading by realRotationSpeed times deltaT each step, so the
        // heading keeps swinging while steering is held.
        this.rigidBody.MoveRotation(Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(moveDirection), this.realRotationSpeed * deltaT));

        // Moves along the current facing, not the target heading, scaled by the turn penalty.
        this.rigidBody.MovePosition(this.transform.position + this.transform.forward * this.realSpeed * this.speedModifier * deltaT);
    }

    private void OnCollisionEnter(Collision other)
    {
        // Any contact other than the ground plays the hit sound, even on layers that do not slow
        // the car.
        if (other.gameObject.layer != LayerMask.NameToLayer("Ground"))
        {
            SoundManager.Instance.PlaySound("Hit2");
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("Car") || other.gameObject.layer == LayerMask.NameToLayer("Environment") ||
            other.gameObject.layer == LayerMask.NameToLayer("Building") || other.gameObject.layer == LayerMask.NameToLayer("Police"))
        {
            if (other.contacts.Length > 0)
            {
                // Horizontal unit vector from the first contact point to the car.
                Vector3 contactPoint = this.transform.position - other.contacts[0].point;
                contactPoint = new Vector3(contactPoint.x, 0f, contactPoint.z);
                contactPoint.Normalize();
                // Negative when the car is moving toward the obstacle. A head-on hit (-1) keeps
                // 10% of speed, -0.5 keeps 80%, and from about -0.36 upward nothing is lost. At
                // zero speed the normalized vector is zero and the dot is 0.
                float dotV = Vector3.Dot(contactPoint, (this.realSpeed * this.transform.forward).normalized);

                if (dotV < 0f)
                    this.realSpeed *= Mathf.Clamp01((dotV + 1f) * 1.4f + 0.1f);

                // Every passenger aboard records the hit; a DO_NOT_COLLISION passenger needs a
                // count of zero in Arrive.
                foreach (Person p in this.passengers)
                    p.collisionCounter++;

                CAR_SKILL carSkill = PlayManager.Instance.CurrentCarData.skill;
                // isSkillCooltime is true for the 0.6 s after a dash starts, so only hits during
                // the dash shove other cars, three times harder for police.
                if (carSkill == CAR_SKILL.DASH && this.isSkillCooltime)
                {
                    if (other.gameObject.layer == LayerMask.NameToLayer("Car") || other.gameObject.layer == LayerMask.NameToLayer("Police"))
                    {
                        Vector3 dir = -contactPoint;
                        // The Rigidbody is searched below the hit object first, then above it.
                        Rigidbody r = other.gameObject.GetComponentInChildren<Rigidbody>();
                        if (r == null)
                        {
                            r = other.gameObject.GetComponentInParent<Rigidbody>();
                        }
                        r.AddForce(dir * (other.gameObject.layer == LayerMask.NameToLayer("Police") ? 30000f : 10000f));
                    }
                }
            }
        }
    }

    public void BoardPassenger(Person _passenger)
    {
        this.passengers.Add(_passenger);
        // Only the first boarder starts the timer; later boarders wait until they become the front
        // passenger.
        if (this.passengers.Count == 1)
        {
            SetLeftTime();
        }

        // A marker is placed at the destination, parented to it, and kept on the passenger.
        GameObject destinationEffect = Resources.Load("Prefab/Effect/DestinationEffect") as GameObject;
        destinationEffect = UnityEngine.Object.Instantiate(destinationEffect) as GameObject;
        destinationEffect.transform.parent = _passenger.destination.transform;
        destinationEffect.transform.localPosition = Vector3.zero;
        destinationEffect.transform.localRotation = Quaternion.identity;
        _passenger.destinationEffect = destinationEffect;

        // The new passenger takes the last filled slot; a modelIndex of 7 loads
        // "Image/Person/person07_face".
        PlayManager.Instance.passengerTexture[this.passengers.Count - 1].mainTexture = Resources.Load("Image/Person/person" + _passenger.modelIndex.ToString("00") + "_face") as Texture;

        SetDestinationText(this.passengers.Count - 1, _passenger);
    }

    private void SetDestinationText(int index, Person _passenger)
    {
        UILabel label = PlayManager.Instance.passengerTexture[index].transform.FindChild("Destination").GetComponent<UILabel>();
        // Names over 12 characters show their first 10 plus "..", so a 15-character name shows as
        // 12 characters; 12 or fewer show in full.
        label.text = SB.GET(_passenger.destination.name).Length > 12 ? SB.GET(_passenger.destination.name).Substring(0, 10) + ".." : SB.GET(_passenger.destination.name);
    }

    private void SetLeftTime()
    {
        // With no passengers, the label stays as the caller left it.
        if (this.passengers == null || this.passengers.Count <= 0) return;

        PlayManager.Instance.passengerLeftTimeLabel.enabled = true;

        float distance = Vector3.Distance(this.passengers[0].boardingPos, this.passengers[0].destination.transform.position);
        // Base is 0.12 seconds per unit of boarding-to-destination distance. Until newbie missions
        // are complete it is multiplied by 2 minus 0.1 per mission index (floor 1), then by 1
        // minus 0.025 per combo (floor 0.7). Distance 100, mission index 3, combo 4: 12 x 1.7 x
        // 0.9 = 18.36 s.
        this.passengerLeftTime = distance * 0.12f * (MissionManager.Instance.IsNewbieMissionComplete ? 1f : Mathf.Clamp(2f - MissionManager.Instance.currentMissionIndex * 0.1f, 1f, 2f)) * Mathf.Clamp(1f - PlayManager.Instance.Combo * 0.025f, 0.7f, 1f);
        // Unscaled time, used for scoring and the TIME want check.
        this.realPassengerLeftTime = distance * 0.12f;
    }

    public void Arrive(Person p)
    {
        // Only the front passenger has a running timer.
        bool isBoardingPerson = this.passengers[0] == p;

        float distance = Vector3.Distance(p.boardingPos, this.transform.position);           // 운행거리
        int coin = (int)(distance * 0.05f);                              // 기본코인
        // For the front passenger, the (20 - this) term below equals realPassengerLeftTime, so
        // unused time earns score; other passengers get the full 20.
        float distanceScoreByLeftTime = isBoardingPerson ? (20f - this.realPassengerLeftTime) : 0;        // 남은시간
        float distanceToDestination = Vector3.Distance(this.transform.position, p.destination.transform.position);      // 목적지까지 남은 거리
        // The last factor is 2 at the destination and falls to zero about 36 units away. Example:
        // 200 units driven, front passenger with 10 s left, at the destination: 200 x 0.1 x 10 x 2
        // = 400, then 400 x 0.12 = 48.
        int score = (int)(distance * 0.1f * (20f - distanceScoreByLeftTime) * (-0.0555f * distanceToDestination + 2f));
        // Scores under 50 are raised to 50 before the 0.12 scale, so the minimum is 6.
        score = (int)(Mathf.Clamp(score, 50f, Mathf.Infinity) * 0.12f);

        bool wantTypeComplete = false;
        if (p.wantType == PERSON_WANT_TYPE.TIME)
        {
            // Passengers other than the front one meet TIME automatically; the front one needs
            // more than 5 unscaled seconds left.
            wantTypeComplete = isBoardingPerson ? this.realPassengerLeftTime > 5f : true;
        }
        else if (p.wantType == PERSON_WANT_TYPE.CORRENT_GETOFF)
        {
            wantTypeComplete = distanceToDestination < 5f;
        }
        else if (p.wantType == PERSON_WANT_TYPE.DO_NOT_COLLISION)
        {
            wantTypeComplete = p.collisionCounter == 0;
        }

        // A met want raises coins by half, so 10 becomes 15.
        if (wantTypeComplete)
            coin = (int)(coin * 1.5f);

        // Combo rises before the bonus, so this arrival counts; a combo of 4 adds 20% of the
        // score.
        PlayManager.Instance.IncreaseCombo();
        score += (int)(score * PlayManager.Instance.Combo * 0.05f); // 콤보보너스
        coin += (int)(coin * PlayManager.Instance.CurrentCarData.coinBonus);
        score += (int)(score * PlayManager.Instance.CurrentCarData.scoreBonus);
        // Passenger level defaults to 1 and indexes bonusByLevel from 0.
        int passengerLevel = MyPlayerPrefs.GetInt(p.UPID + "passengerLevel", 1);
        score += (int)(score * PassengerDataManager.bonusByLevel[passengerLevel - 1]);  // 승객레벨 보너스

        // Experience equals the final score, after all bonuses.
        PassengerDataManager.AddExp(p.UPID, score);
        
        // A running coin total is stored per passenger id.
        MyPlayerPrefs.SetInt(p.UPID + "earnedCoin", MyPlayerPrefs.GetInt(p.UPID + "earnedCoin", 0) + coin, true);

        PlayManager.Instance.AddCoin(coin);
        PlayManager.Instance.AddScore(score);
        PlayManager.Instance.earnedLabel.ShowEffect(coin, score, wantTypeComplete);

        // A gas station drops 3 or 4 fuel items, since the int upper bound is exclusive; other
        // destinations drop one. Each spawns 5 units above and is thrown up with a small random
        // sideways push.
        int fuelItemCount = p.destination.name == "Gas_Station" ? Random.Range(3, 5) : 1;
        for (int i = 0; i < fuelItemCount; i++)
        {
            GameObject fuelObject = Resources.Load("Prefab/Item/GenFuel") as GameObject;
            fuelObject = UnityEngine.Object.Instantiate(fuelObject) as GameObject;
            fuelObject.transform.position = p.destination.transform.position + Vector3.up * 5f;
            fuelObject.GetComponent<Rigidbody>().AddForce(Vector3.up * 7000f + Vector3.right * Random.Range(-1000f, 1000f) + Vector3.forward * Random.Range(-1000f, 1000f));
        }

        // Remaining passengers shift forward; if the front one arrived, the next one starts a
        // fresh timer.
        this.passengers.Remove(p);
        RepositionPassengers();
        if (isBoardingPerson)
        {
            // Cleared first so an empty car shows no time, because SetLeftTime returns early then.
            PlayManager.Instance.passengerLeftTimeLabel.text = string.Empty;
            SetLeftTime();
        }
    }

    private void LeavePassenger()
    {
        SoundManager.Instance.PlaySound("Timeover");
        // The front passenger has timed out. The label is hidden and re-enabled by SetLeftTime
        // only if someone remains, and the combo is reset.
        Person p = this.passengers[0];
        p.Leave();
        this.passengers.Remove(p);
        RepositionPassengers();
        PlayManager.Instance.passengerLeftTimeLabel.enabled = false;
        SetLeftTime();
        PlayManager.Instance.ResetCombo();
    }

    private void RepositionPassengers()
    {
        // All three slots are cleared and refilled in list order so slot i always shows
        // passengers[i]; this needs at least three passengerTexture entries.
        PlayManager.Instance.passengerTexture[0].mainTexture = null;
        PlayManager.Instance.passengerTexture[0].transform.FindChild("Destination").GetComponent<UILabel>().text = string.Empty;
        PlayManager.Instance.passengerTexture[1].mainTexture = null;
        PlayManager.Instance.passengerTexture[1].transform.FindChild("Destination").GetComponent<UILabel>().text = string.Empty;
        PlayManager.Instance.passengerTexture[2].mainTexture = null;
        PlayManager.Instance.passengerTexture[2].transform.FindChild("Destination").GetComponent<UILabel>().text = string.Empty;
        if (this.passengers.Count > 0)
        {
            PlayManager.Instance.passengerTexture[0].mainTexture = Resources.Load("Image/Person/person" + this.passengers[0].modelIndex.ToString("00") + "_face") as Texture;
            SetDestinationText(0, this.passengers[0]);
        }
        if (this.passengers.Count > 1)
        {
            PlayManager.Instance.passengerTexture[1].mainTexture = Resources.Load("Image/Person/person" + this.passengers[1].modelIndex.ToString("00") + "_face") as Texture;
            SetDestinationText(1, this.passengers[1]);
        }
        if (this.passengers.Count > 2)
        {
            PlayManager.Instance.passengerTexture[2].mainTexture = Resources.Load("Image/Person/person" + this.passengers[2].modelIndex.ToString("00") + "_face") as Texture;
            SetDestinationText(2, this.passengers[2]);
        }
    }

    public void OnPressUp()
    {
        // Forward and reverse exclude each other; a release clears only its own flag.
        this.pressDirection[(int)DIRECTION.UP] = true;
        this.pressDirection[(int)DIRECTION.DOWN] = false;
    }

    public void OnReleaseUp()
    {
        this.pressDirection[(int)DIRECTION.UP] = false;
    }

    public void OnPressDown()
    {
        this.pressDirection[(int)DIRECTION.UP] = false;
        this.pressDirection[(int)DIRECTION.DOWN] = true;
    }

    public void OnReleaseDown()
    {
        this.pressDirection[(int)DIRECTION.DOWN] = false;
    }

    public void OnPressLeft()
    {
        // Pressing a side halves the current turn rate.
        this.realRotationSpeed *= 0.5f;
        this.pressDirection[(int)DIRECTION.LEFT] = true;
        this.pressDirection[(int)DIRECTION.RIGHT] = false;
    }

    public void OnReleaseLeft()
    {
        this.pressDirection[(int)DIRECTION.LEFT] = false;
    }

    public void OnPressRight()
    {
        this.realRotationSpeed *= 0.5f;
        this.pressDirection[(int)DIRECTION.LEFT] = false;
        this.pressDirection[(int)DIRECTION.RIGHT] = true;
    }

    public void OnReleaseRight()
    {
        this.pressDirection[(int)DIRECTION.RIGHT] = false;
    }

    public void OnPressLR()
    {
        // Pressing or dragging onto the steering control stores the touch; releasing or dragging
        // off stops steering.
        this.currentTouchLR = UICamera.currentTouch;
    }

    public void OnReleaseLR()
    {
        this.currentTouchLR = null;
    }

    public void OnDragOverLR()
    {
        this.currentTouchLR = UICamera.currentTouch;
    }

    public void OnDragOutLR()
    {
        this.currentTouchLR = null;
    }

    public void OnPressDpad()
    {
        // The d-pad drives the same steering touch as the LR control.
        this.currentTouchLR = UICamera.currentTouch;
    }

    public void OnReleaseDpad()
    {
        this.currentTouchLR = null;
    }

    public void OnDragOverDpad()
    {
        this.currentTouchLR = UICamera.currentTouch;
    }

    public void OnDragOutDpad()
    {
        this.currentTouchLR = null;
    }

    public void OnPressSkill()
    {
        // Ignored while a skill is still running or cooling down.
        if (this.isSkillCooltime)
            return;

        StartCoroutine(IUseSkill());
    }

    private bool isSkillCooltime;
    private IEnumerator IUseSkill()
    {
        // Cleared only after the wait, so the wait length is the cooldown; THROW has no wait, so
        // its flag clears within the same call.
        this.isSkillCooltime = true;
        CAR_SKILL skill = PlayManager.Instance.CurrentCarData.skill;

        if (skill == CAR_SKILL.JUMP)
        {
            SoundManager.Instance.PlaySound("Jump");
            // JUMP gives an upward push plus a smaller forward one.
            this.rigidBody.AddForce(Vector3.up * 80000f + this.transform.forward * 20000f);

            yield return new WaitForSeconds(0.6f);
        }
        else if (skill == CAR_SKILL.DASH)
        {
            this.rigidBody.AddForce(PlayManager.Instance.player.transform.forward * 100000f);

            yield return new WaitForSeconds(0.6f);
        }
        else if (skill == CAR_SKILL.TANK)
        {
            SoundManager.Instance.PlaySound("Fire");
            GameObject missile = Resources.Load("Prefab/HomingMissile") as GameObject;
            missile = Instantiate(missile) as GameObject;
            Transform startPos = this.transform.GetComponentInChildren<TankMissileStartPos>().transform;
            missile.transform.position = startPos.position;
            missile.transform.rotation = startPos.rotation;
            missile.transform.localScale = Vector3.one * 6f;
            // The missile aims slightly below the spawn point's forward, and the car gets a recoil
            // push opposite the turret.
            missile.GetComponent<TankMissile>().direction = (startPos.forward - this.transform.up * 0.15f).normalized;

            this.rigidBody.AddForce(-this.GetComponentInChildren<TankTurret>().transform.forward * 50000f);

            yield return new WaitForSeconds(0.5f);
        }
        else if (skill == CAR_SKILL.TURN)
        {
            // Adds 180 degrees of yaw over one second.
            iTween.RotateAdd(this.gameObject, new Vector3(0f, 180f, 0f), 1f);

            yield return new WaitForSeconds(1f);
        }
        else if (skill == CAR_SKILL.THROW)
        {
            // Acts only when an Obstacle is a child of the car: it is detached, made dynamic,
            // thrown backward and up, then handed to PlayManager.
            Obstacle obs = this.gameObject.GetComponentInChildren<Obstacle>();

            if (obs != null)
            {
                GameObject obstacle = obs.gameObject;
                obstacle.transform.parent = null;

                Vector3 dir = -this.transform.forward + this.transform.up;
                dir.Normalize();

                Rigidbody obstacleRigidbody = obstacle.GetComponent<Rigidbody>();
                obstacleRigidbody.isKinematic = false;
                obstacleRigidbody.useGravity = true;
                obstacleRigidbody.AddForce(dir * 30000f);

                PlayManager.Instance.AddObstacle(obs);
            }
        }
        this.isSkillCooltime = false;

        yield return null;
    }
}
