// Stand-in for NGUI's UICamera: holds the UI camera and the current touch for the scripts.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;

    void Awake()
    {
        if (currentCamera == null)
            currentCamera = GetComponent<Camera>();
    }
}
