using UnityEngine;

/// <summary>
/// Marks an entry of the car shop or the passengers screen with its index in the data table.
/// </summary>
public class CarShopContent : MonoBehaviour {
	public int carIndex;
}
