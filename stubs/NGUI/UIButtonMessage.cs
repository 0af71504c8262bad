// Stand-in for NGUI's UIButtonMessage: on its trigger, sends functionName to the target object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    /// <summary>
    /// Only click, press and release triggers exist here; NGUI's UIButtonMessage also has
    /// mouse-over, mouse-out and double-click triggers.
    /// </summary>
    public enum Trigger
    {
        OnClick,
        OnPress,
        OnRelease,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Send();
    }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject go = target != null ? target : gameObject;
        if (includeChildren) SendRecursive(go.transform);
        else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }

    void SendRecursive(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) return;
        t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < t.childCount; i++) SendRecursive(t.GetChild(i));
    }
}
