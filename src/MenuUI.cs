/*
 * Quits the application when Escape, which is also the Android back key, is pressed.
 */
using UnityEngine;

public class MenuUI : MonoBehaviour 
{   
	void Update ()
    {        
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
