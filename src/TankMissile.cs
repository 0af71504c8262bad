using UnityEngine;
using System.Collections.Generic;

public class TankMissile : MonoBehaviour {

	public Vector3 direction;

	private Rigidbody rigidBody;
	private bool exploded;

	// Use this for initialization
	void Start () {
		rigidBody = GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		// Moves 40 units per second along direction, so direction should be normalized for a
		// consistent speed.
		rigidBody.MovePosition(transform.position + direction * Time.deltaTime * 40f);
	}

	void OnTriggerEnter(Collider other)
	{
		// Any other layer, such as the player or other triggers, passes through without exploding.
		if(other.gameObject.layer == LayerMask.NameToLayer("Car") || 
			other.gameObject.layer == LayerMask.NameToLayer("Building") || 
			other.gameObject.layer == LayerMask.NameToLayer("Police") ||
			other.gameObject.layer == LayerMask.NameToLayer("Ground"))
		{
			Explosion();
		}
	}

	void Explosion()
	{
		// Destroy waits for the end of the frame, so a second trigger in the same step is ignored.
		if(exploded) return;
		exploded = true;

		SoundManager.Instance.PlaySound("Explosion");

		GameObject go = Instantiate(Resources.Load("Prefab/Effect/BigExplosion")) as GameObject;
		go.transform.position = transform.position;
		go.transform.rotation = Quaternion.identity;

		// 폭발에 의한 주변 애들을 처리한다
		float range = 6f;
		PoliceCar[] policeCars = FindObjectsOfType (typeof(PoliceCar)) as PoliceCar[];
		foreach(PoliceCar car in policeCars) {
			if(car != null) {
				float dis = Vector3.Distance(transform.position, car.transform.position);
				if(dis <= range) {
					// Damage falls off linearly with distance, from 60 at the centre to 0 at the
					// 6-unit edge; 2 units away gives (6-2)*10 = 40.
					car.Damaged((range - dis) * 10f);
					// 데미지를 입힌다
				}
			}
		}
		List<AICar> aiCars = PlayManager.Instance.GetAiCars();
		foreach(AICar aiCar in aiCars) {
			if(aiCar != null) {
				float dis = Vector3.Distance(transform.position, aiCar.transform.position);
				if(dis <= range) {
					aiCar.Damaged();
					// 데미지를 입힌다
				}
			}
		}

		List<Person> people = PlayManager.Instance.GetPeople();
		foreach(Person person in people) {
			if(person != null) {
				// Boarding pedestrians are skipped, so they take no blast damage.
				if(person.state != Person.PERSON_STATE.BOARDING) {
					float dis = Vector3.Distance(transform.position, person.transform.position);
					if(dis <= range) {
						person.Damaged();
						// 데미지를 입힌다
					}
				}
			}
		}

		// The missile is destroyed after one explosion, so one hit deals damage once.
		Destroy(gameObject);
	}
}
