/*
 * Holds one mission goal: a MISSION_TYPE paired with an integer value.
 */
using UnityEngine;

public class Mission 
{
	public MISSION_TYPE type;
	public int value;
	
	public Mission(MISSION_TYPE _type, int _value)
	{
		type = _type;
		value = _value;
	}
}
