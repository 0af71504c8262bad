// Stand-in for the store plug-ins' SA_Singleton<T>: one component of T, found in the scene or made on its own kept object.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    static T _instance;

    public static T instance {
        get {
            if (_instance == null) {
                _instance = Object.FindObjectOfType<T>();
                if (_instance == null) {
                    GameObject go = new GameObject(typeof(T).Name);
                    Object.DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public static T Instance {
        get { return instance; }
    }
}
