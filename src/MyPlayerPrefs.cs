/*
 * Passes reads and writes straight to PlayerPrefs; SetInt also calls
 * PlayManager.Instance.SetMenuValue whenever the CurrentCoin key is written.
 */
using UnityEngine;

public class MyPlayerPrefs {

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	public static void SetInt(string key, int value, bool save2Cloud=true)
	{
		PlayerPrefs.SetInt(key, value);
		// Only the coin key triggers this call, so PlayManager.Instance must be available whenever
		// coins are set.
		if(key == "CurrentCoin") {
			PlayManager.Instance.SetMenuValue();
		}
	}

	public static void SetString(string key, string value, bool save2Cloud=true)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void SetFloat(string key, float value, bool save2Cloud=true)
	{
		PlayerPrefs.SetFloat(key, value);
	}
}
