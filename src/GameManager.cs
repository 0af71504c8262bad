/*
 * Finds the scene's GameManager on first use of Instance, which stays null if none exists, and on
 * Start switches the quality level when isGraphicLow is 1.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    #region singleton
    static GameManager instance;
    
    public static GameManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            
            return instance;
        }
    }
    #endregion    

	void Awake()
	{

	}

	void Start()
	{
		if(MyPlayerPrefs.GetInt("isGraphicLow", 0) == 1)
        {
			QualitySettings.SetQualityLevel(1, true);
        }
	}

	void Update()
	{

	}
}
