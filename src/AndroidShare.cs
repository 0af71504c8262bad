using System;
using System.IO;
using UnityEngine;

public class AndroidShare : MonoBehaviour
{

    public static void ShareImage(string title, string msg, Texture2D image)
    {
        byte[] imgBytes = image.EncodeToPNG();
        // The name has one-second resolution, so two shares within the same second write to the
        // same file.
        string path = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(path, imgBytes);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path); // ## 반드시 Uri 도 String 형태로 바꿔서 intent.setType 보다 먼저 호출해 줘야 한다

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        // The title argument goes into EXTRA_TEXT and msg into EXTRA_SUBJECT.
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), msg);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");



        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The chooser wraps the intent so the user picks the receiving app; its header is the
        // fixed string given here.
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "YO BRO! WANNA SHARE?");

        currentActivity.Call("startActivity", chooser);
    }
}
