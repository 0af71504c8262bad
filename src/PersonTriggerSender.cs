/*
 * Passes trigger events from its own collider to the Person stored through Me. Me must be set
 * before the first trigger, since the call is made without a null check.
 */
using UnityEngine;

public class PersonTriggerSender : MonoBehaviour
{
	/*--------------------------------------------------------------*/
	//Variables
	/*--------------------------------------------------------------*/
	private Person me;

	/*--------------------------------------------------------------*/
	//Getter/Setter
	/*--------------------------------------------------------------*/
	public Person Me
	{
		set
		{
			me = value;
		}
	}

	/*--------------------------------------------------------------*/
	//Life Cycle
	/*--------------------------------------------------------------*/
	private void OnTriggerEnter( Collider col )
	{
		me.OnTriggerEnter( col );
	}
}
