// Stand-in for NGUI's UIWidget: a UI element with a colour whose alpha is its transparency.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = Mathf.Clamp01(value); color = c; }
    }
}
