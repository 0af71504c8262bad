// Stand-in for NGUI's UICenterOnClick: a click centres this object in the UICenterOnChild above it.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            UICenterOnChild center = t.GetComponent<UICenterOnChild>();
            if (center != null)
            {
                center.CenterOn(transform);
                return;
            }
        }
    }
}
