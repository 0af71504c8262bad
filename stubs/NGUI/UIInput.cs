// Stand-in for NGUI's UIInput: an input field whose value is its label's text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
}
