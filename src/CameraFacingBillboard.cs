/*
 * Each frame, copies the camera's forward and up onto the object so it always faces the view,
 * taking PlayManager's camera if none is set.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;
	
    void Update()
    {
		if(m_Camera == null) {
			m_Camera = PlayManager.Instance.targetCamera.myCamera;
		}
		transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up);
    }
}
