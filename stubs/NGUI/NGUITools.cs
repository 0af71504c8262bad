// Stand-in for NGUI's NGUITools: the helper functions the scripts call.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Unparents every child (so it is gone from the hierarchy at once), then destroys it.</summary>
    public static void DestroyChildren(Transform t)
    {
        if (t == null) return;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) children.Add(t.GetChild(i));
        foreach (Transform child in children)
        {
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}
