/*
 * Base for moving vehicles. Start records the Rigidbody and the spawn pose, and OnStart and
 * OnGameOver toggle isStarted, with game over also zeroing speed. SetNewGame zeroes speed and
 * restores the spawn pose. RealSpeed exposes realSpeed read-only.
 */
using UnityEngine;

public abstract class Vehicle : MonoBehaviour {
	public float speed = 15f;

	protected float realSpeed;
	protected float rotationSpeed = 5f;
	protected Rigidbody rigidBody;
	
	protected Vector3 originPos;
	protected Quaternion originRot;
	
	protected bool isStarted = false;
	
	public float RealSpeed {
		get {
			return realSpeed;
		}
	}

	/// <summary>
	/// Overrides must call this base, or SetNewGame would restore an unrecorded pose.
	/// </summary>
	public virtual void Start () {
		realSpeed = 0f;
		rigidBody = GetComponent<Rigidbody>();
		originPos = transform.position;
		originRot = transform.rotation;
	}

	public virtual void Update () {
    }

	public virtual void OnStart() {
		isStarted = true;
	}

	public virtual void OnGameOver() {
		isStarted = false;
		realSpeed = 0;
	}

	public virtual void SetNewGame() {
		isStarted = false;
		realSpeed = 0f;
		transform.position = originPos;
		transform.rotation = originRot;
    }
}
