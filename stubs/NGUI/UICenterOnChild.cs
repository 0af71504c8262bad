// Stand-in for NGUI's UICenterOnChild: remembers the centred child and reports it through onCenter.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    GameObject mCenteredObject;

    // As in NGUI, the view centres itself when it starts and when it is shown again.
    void Start() { Recenter(); }

    void OnEnable() { Recenter(); }

    public void CenterOn(Transform target)
    {
        if (target == null) return;
        mCenteredObject = target.gameObject;
        if (onCenter != null) onCenter(mCenteredObject);
    }

    /// <summary>Centres the current object again, or the first active child when there is none.</summary>
    public void Recenter()
    {
        if (mCenteredObject != null && mCenteredObject.activeInHierarchy)
        {
            CenterOn(mCenteredObject.transform);
            return;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                CenterOn(child);
                return;
            }
        }
    }
}
