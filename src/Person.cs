/*
 * Drives one roadside passenger through its whole life: waiting at its spawn spot, walking to a
 * nearby slow taxi, riding hidden inside it, and getting out at its destination. It can also leave
 * the taxi early, or die when hit. FixedUpdate moves and turns the person according to the shared
 * PERSON_STATE value, and the methods and coroutines change that state. Most outcomes report back
 * to PlayManager.Instance, which also supplies the player vehicle and the destination choice. Each
 * path out of the ride state ends in PlayManager.ArrivePassenger(index) followed by destroying the
 * object.
 */
using UnityEngine;
using System.Collections;

public class Person : MonoBehaviour
{
	/*--------------------------------------------------------------*/
	//Variables
	/*--------------------------------------------------------------*/
	private Animator animator;
	/// <summary>
	/// Stays READY (the enum's zero value) until OnStart or another setter runs, and FixedUpdate
	/// ignores READY, so a new person stands still until then.
	/// </summary>
	public PERSON_STATE state;
	public Destination destination;
	/// <summary>
	/// Identifies this person to PlayManager.ArrivePassenger when it is removed.
	/// </summary>
	public int index;

	/// <summary>
	/// Home spot and facing, captured in Start after the height snap, that a WAITING person walks
	/// back to.
	/// </summary>
	private Vector3 originPos;
	private Quaternion originRot;

	/// <summary>
	/// Where the person stood and when it boarded, recorded by TakeTaxi.
	/// </summary>
	public Vector3 boardingPos;

	public float boardStartingTime;

	public PERSON_WANT_TYPE wantType;

	public int collisionCounter;

	public SEX sex;

	public int UPID;
	public int modelIndex;

    /// <summary>
    /// Destroyed when the ride ends by arriving or leaving.
    /// </summary>
    public GameObject destinationEffect;

	/// <summary>
	/// Guards Damaged so it only counts one kill.
	/// </summary>
	private bool damaged;

	/*--------------------------------------------------------------*/
	//Life Cycle
	/*--------------------------------------------------------------*/
	IEnumerator Start()
	{
		collisionCounter = 0;

		// Snaps the person to a fixed ground height; the walk-home step reapplies the same height.
		transform.position = new Vector3( transform.position.x, -0.065f, transform.position.z );

		originPos = transform.position;
		originRot = transform.rotation;

		int level = MyPlayerPrefs.GetInt( UPID + "passengerLevel", 1 );
		transform.Find( "stars" ).gameObject.SetActive(true);
		transform.Find( "stars" ).Find( "star1" ).gameObject.SetActive( level >= 1 );
		transform.Find( "stars" ).Find( "star2" ).gameObject.SetActive( level >= 2 );
		transform.Find( "stars" ).Find( "star3" ).gameObject.SetActive( level >= 3 );
		transform.Find( "stars" ).Find( "star4" ).gameObject.SetActive( level >= 4 );
		transform.Find( "stars" ).Find( "star5" ).gameObject.SetActive( level >= 5 );
		// Shrinks the star group as the level rises, for example level 1 gives scale 0.9 and level
		// 5 gives 0.5.
		transform.Find( "stars" ).localScale = Vector3.one * (1f - level * 0.1f);

		int destinationIndex = -1;
		destination = PlayManager.Instance.ChooseDestination( transform.position, out destinationIndex );

		animator = GetComponentInChildren<Animator>();

		// The random 0 to 1 second delay staggers the idle animation across persons spawned
		// together.
		yield return new WaitForSeconds( Random.Range( 0f, 1f ) );

		animator.Play( "Idle" );
	}

	public void OnStart()
	{
		state = PERSON_STATE.WAITING;

		animator = GetComponentInChildren<Animator>();

		animator.Play( "Idle_Wave" );
	}

	void FixedUpdate()
	{
		// READY and DEAD persons are frozen; the taxi position below is flattened to the person's
		// own height so seeking stays horizontal.
		if( state == PERSON_STATE.READY || state == PERSON_STATE.DEAD )	return;

		Vector3 playerPos = PlayManager.Instance.player.transform.position;
		Vector3 taxiPos = new Vector3( playerPos.x, transform.position.y, playerPos.z );
		Vector3 seek = taxiPos - transform.position;
	
		// Because READY returned early, this covers only WAITING and FOUND_TAXI, and it relies on
		// the enum order.
		if( state < PERSON_STATE.BOARDING )
		{
			// 625 is 25 units squared, so the person gives up when the taxi is 25 or more units
			// away or already full.
			if( PlayManager.Instance.player.isFullOfPassengers || Vector3.SqrMagnitude( seek ) >= 625f )
			{
				state = PERSON_STATE.WAITING;
			}
			else if( Vector3.SqrMagnitude( seek ) <= 25f )
			{
				state = PERSON_STATE.FOUND_TAXI;

				animator.SetFloat( "Speed_f", 0f );

				if( Mathf.Abs( PlayManager.Instance.player.RealSpeed ) < 20f )
				{
					TakeTaxi();
				}
			}
			else
			{
				state = PERSON_STATE.FOUND_TAXI;

				transform.position += seek.normalized * 5f * Time.fixedDeltaTime;
				animator.SetFloat( "Speed_f", 0.8f );
			}
		}

		if( state == PERSON_STATE.FOUND_TAXI )
		{
			transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( taxiPos - transform.position ), 5f * Time.fixedDeltaTime );
		}
		else if( state == PERSON_STATE.WAITING )
		{
			seek = originPos - transform.position;

			if( Vector3.SqrMagnitude( seek ) <= 1f )
			{
				animator.SetFloat( "Speed_f", 0f );
				transform.rotation = originRot;
			}
			else
			{
				animator.SetFloat( "Speed_f", 0.8f );

				transform.position += seek.normalized * 5f * Time.fixedDeltaTime;
				transform.position = new Vector3( transform.position.x, -0.065f, transform.position.z );
				transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( originPos - transform.position ), 5f * Time.fixedDeltaTime );
			}
		}
		else if( state == PERSON_STATE.BOARDING )
		{
			// The ride completes once the taxi is within 18 units of the destination and its
			// RealSpeed is below 20.
			if( Vector3.Distance( PlayManager.Instance.player.transform.position, destination.transform.position) < 18f
				&& PlayManager.Instance.player.RealSpeed < 20f )
			{
				SoundManager.Instance.PlaySound( "Success" );

				Arrive();
			}
		}
		else if( state == PERSON_STATE.ARRIVED )
		{
			// While the exit jump is on, the person moves forward at 3 units per second; after
			// that it turns to face the taxi.
			if( ! animator.GetBool( "Jump_b" ) )
			{
				transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( taxiPos - transform.position ), 5f * Time.fixedDeltaTime );
			}
			else
			{
				transform.position += transform.forward * 3f * Time.fixedDeltaTime;
			}
		}
	}

	/*--------------------------------------------------------------*/
	//Methods
	/*--------------------------------------------------------------*/
	private void TakeTaxi()
	{
		SoundManager.Instance.PlaySound( "TakeTaxi" );

		// The person is hidden while riding; IArrive and ILeave show it again.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		foreach( Renderer r in renderers )
		{
			r.enabled = false;
		}

		animator.Play( "Idle_Wave" );
		state = PERSON_STATE.BOARDING;

		boardingPos = transform.position;
		boardStartingTime = Time.time;

		// The state is already BOARDING here, so FixedUpdate and OnTriggerEnter stop acting on
		// this person.
		PlayManager.Instance.player.BoardPassenger( this );
	}

	public void Arrive()
	{
		PlayManager.Instance.takePassengerCount ++;

		if( MissionManager.Instance.GetCurrentMission().type == MISSION_TYPE.OVER_PASSENGER )
		{
			PlayManager.Instance.SetIncreaseMissionCount( 1 );
		}

		// Each step times its target count adds up to 1, for example 0.01 × 100 or 0.0001 × 10000.
		UM_GameServiceManager.Instance.IncrementAchievement( "take100", 0.01f );
		UM_GameServiceManager.Instance.IncrementAchievement( "take500", 0.002f );
		UM_GameServiceManager.Instance.IncrementAchievement( "take2000", 0.0005f );
		UM_GameServiceManager.Instance.IncrementAchievement( "take5000", 0.0002f );
		UM_GameServiceManager.Instance.IncrementAchievement( "take10000", 0.0001f );

		StartCoroutine( IArrive() );
	}

	IEnumerator IArrive()
	{
		state = PERSON_STATE.ARRIVED;

		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		foreach( Renderer r in renderers )
		{
			r.enabled = true;
		}

		transform.position = PlayManager.Instance.player.transform.position;
		// Drops the person at the taxi's position, at the destination's height, with a yaw-only
		// rotation facing the destination.
		transform.position = new Vector3( transform.position.x, destination.transform.position.y, transform.position.z );

		transform.LookAt( destination.transform.position );
		transform.rotation = Quaternion.Euler( 0f, transform.eulerAngles.y, 0f );

		animator.SetBool( "Jump_b", true );

		PlayManager.Instance.player.Arrive( this );

		Destroy( destinationEffect );

		// The jump lasts 1 second, and the person is removed 3 seconds after it ends.
		yield return new WaitForSeconds( 1f );

		animator.SetBool( "Jump_b", false );

		yield return new WaitForSeconds( 3f );

		PlayManager.Instance.ArrivePassenger( index );

		Destroy( gameObject );
	}

	public void OnTriggerEnter( Collider col )
	{
		// Riding persons can't be hit, and neither can frozen or dead ones.
		if( state == PERSON_STATE.READY || state == PERSON_STATE.BOARDING || state == PERSON_STATE.DEAD )	return;

		Vehicle veh = col.gameObject.GetComponent<Vehicle>();
		// A collider on the Player layer sits under the vehicle, so the Vehicle component is taken
		// from its parent.
		if( col.gameObject.layer == LayerMask.NameToLayer( "Player" ) )
		{
			veh = col.transform.parent.GetComponent<Vehicle>();
		}

        if ((veh != null) && Mathf.Abs(veh.RealSpeed) >= 8f)
        {
            // An arrived person can't be hit by the player's car, but other vehicles can still hit
            // it.
            if (state != PERSON_STATE.ARRIVED || (state == PERSON_STATE.ARRIVED && veh.gameObject.layer != LayerMask.NameToLayer("Player")))
            {
                if (veh.gameObject.layer == LayerMask.NameToLayer("Player"))
                {
                    // With the heal skill, a hit from the player shows an effect and returns, so
                    // the person survives.
                    if (PlayManager.Instance.CurrentCarData.skill == CAR_SKILL.HEAL)
                    {
                        SoundManager.Instance.PlaySound("Success");

                        GameObject healEffect = Instantiate(Resources.Load("Prefab/Effect/HealEffect")) as GameObject;
                        healEffect.transform.parent = this.transform;
                        healEffect.transform.localPosition = Vector3.zero + Vector3.up * 2f;
                        healEffect.transform.localRotation = Quaternion.identity;
                        return;
                    }

                    // 손님 죽었을 때
                    PlayManager.Instance.OnPlayerKilledPerson();

                    // Attaches the kill effect to the UI camera and lets Show3DEffect place it 2
                    // units above this person as seen by the game camera.
                    GameObject o = Instantiate(Resources.Load("Prefab/Effect/PersonKillEffect")) as GameObject;
                    o.transform.parent = PlayManager.Instance.uiCamera.transform;
                    Show3DEffect s = o.AddComponent<Show3DEffect>();
                    s.gameCamera = PlayManager.Instance.targetCamera.myCamera;
                    s.myCamera = PlayManager.Instance.uiCamera;
                    s.offset = transform.up * 2f;
                    s.target = gameObject;
                }

                // Hits by vehicles other than the player's car also kill, without counting as a
                // player kill.
                animator.SetBool( "Death_b", true );

                StartCoroutine( OnDead( 5f ) );
            }
        }
	}

	public void Damaged()
	{
		if( damaged )	return;

		damaged = true;

		PlayManager.Instance.OnPlayerKilledPerson();

		animator.SetBool( "Death_b", true );

		StartCoroutine( OnDead( 5f ) );
	}

	public void Leave()
	{
		// Counts as a lost passenger and fails the mission when the current mission forbids losing
		// one.
		PlayManager.Instance.lostPassengerCount ++;

		if( MissionManager.Instance.GetCurrentMission().type == MISSION_TYPE.DO_NOT_LOST_PASSENGER )
		{
			PlayManager.Instance.SetMissionFail();
		}

		StartCoroutine( ILeave() );
	}

	/// <summary>
	/// Runs the same exit sequence as IArrive, but without notifying the player vehicle.
	/// </summary>
	IEnumerator ILeave()
	{
		state = PERSON_STATE.ARRIVED;

		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

		foreach( Renderer r in renderers )
		{
			r.enabled = true;
		}

		transform.position = PlayManager.Instance.player.transform.position;
		transform.position = new Vector3( transform.position.x, destination.transform.position.y, transform.position.z );

		transform.LookAt( destination.transform.position );
		transform.rotation = Quaternion.Euler( 0f, transform.eulerAngles.y, 0f );

		animator.SetBool( "Jump_b", true );

		Destroy( destinationEffect );
		
		yield return new WaitForSeconds( 1f );

		animator.SetBool( "Jump_b", false );

		yield return new WaitForSeconds( 3f );

		PlayManager.Instance.ArrivePassenger( index );

		Destroy( gameObject );
	}

	IEnumerator OnDead( float delay )
	{
		float distance2Player = Vector3.Distance( transform.position, PlayManager.Instance.player.transform.position );

		// The death sound plays only within 15 units of the player.
		if( distance2Player < 15f )
		{
			SoundManager.Instance.PlaySound( ( sex == SEX.MALE ) ? "Death" : "Death_female" );
		}

		// DEAD makes FixedUpdate and OnTriggerEnter ignore this person while the body lies there
		// for the delay.
		state = PERSON_STATE.DEAD;

		// Adds one to the persisted kill count kept under this UPID's key.
		MyPlayerPrefs.SetInt( UPID + "killCount", MyPlayerPrefs.GetInt( UPID + "killCount", 0 ) + 1, true );

		yield return new WaitForSeconds( delay );

		PlayManager.Instance.ArrivePassenger( index );

		Destroy( gameObject );
	}

	public void OnGameOver()
	{
		state = PERSON_STATE.READY;

		// Checks the animator for null because Start may not have assigned it yet.
		if( animator != null )
		{
			animator.CrossFade( "Idle_SittingOnGround", 0.3f );
		}
	}

	/// <summary>
	/// FixedUpdate compares values with &lt;, so the declared order READY, WAITING, FOUND_TAXI,
	/// BOARDING matters.
	/// </summary>
	public enum PERSON_STATE
	{
		READY = 0,
		WAITING,
		FOUND_TAXI,
		BOARDING,
		ARRIVED,
		DEAD
	}
}
