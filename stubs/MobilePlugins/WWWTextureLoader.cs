// Stand-in for the mobile plug-ins' WWWTextureLoader: loads a texture from a URL through WWW.
using System;
using System.Collections;
using UnityEngine;

public class WWWTextureLoader : MonoBehaviour
{
    public event Action<Texture2D> OnLoad;

    public static WWWTextureLoader Create()
    {
        return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoader>();
    }

    public void LoadTexture(string url)
    {
        StartCoroutine(LoadCoroutine(url));
    }

    IEnumerator LoadCoroutine(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
        if (OnLoad != null) OnLoad(texture);
        Destroy(gameObject);
    }
}
