// Stand-in for Ultimate Mobile's share utility: prints what each share would post.
using UnityEngine;

public static class UM_ShareUtility {
    static string Image(Texture2D tex) {
        return tex == null ? "no image" : "image " + tex.width + "x" + tex.height;
    }

    /// <summary>
    /// The message is only printed and nothing is shared, whereas Ultimate Mobile hands it to the
    /// device's sharing.
    /// </summary>
    public static void FacebookShare(string message, Texture2D tex) {
        EngineHost.Print("Share Facebook: " + message + " [" + Image(tex) + "]");
    }

    public static void TwitterShare(string message, Texture2D tex) {
        EngineHost.Print("Share Twitter: " + message + " [" + Image(tex) + "]");
    }

    public static void InstagramShare(string message, Texture2D tex) {
        EngineHost.Print("Share Instagram: " + message + " [" + Image(tex) + "]");
    }

    public static void ShareMedia(string caption, string message, Texture2D tex) {
        EngineHost.Print("Share media: " + caption + ": " + message + " [" + Image(tex) + "]");
    }
}
