// Stand-in for NGUI's UITexture: a widget drawing a texture, optionally partly filled.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;

    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
