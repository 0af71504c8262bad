/*
 * While playing, spins the wheel about its local x axis at ten degrees per second for each unit of
 * the player's RealSpeed.
 */
using UnityEngine;

public class Wheel : MonoBehaviour {

	public Player playerCar;
	
	void Update () {
		if(PlayManager.Instance.State == GAME_STATE.PLAYING && playerCar != null) {
			transform.Rotate(new Vector3(Time.deltaTime * playerCar.RealSpeed * 10, 0f, 0f));
		}
	}
}
