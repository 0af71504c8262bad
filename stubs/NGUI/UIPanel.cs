// Stand-in for NGUI's UIPanel: a group of widgets with a shared alpha.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    float mAlpha = 1f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
