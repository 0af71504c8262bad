// Stand-in for the mobile native pop-ups (yes/no dialog, rate-us): the open dialog waits for NativeDialogs.Answer.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult { CLOSED, YES, NO, RATED, REMIND, DECLINED }

/// <summary>The one open native dialog; the host's `answer RESULT` completes it.</summary>
public static class NativeDialogs {
    /// <summary>Text of the open dialog (title, message, buttons with their answers) or null.</summary>
    public static string Current;

    static Action<MNDialogResult> complete;

    internal static void ResetState() {
        Current = null;
        complete = null;
    }

    internal static void Open(string title, string message, IList<KeyValuePair<string, MNDialogResult>> buttons, Action<MNDialogResult> onAnswer) {
        var parts = new List<string>();
        foreach (var b in buttons) parts.Add("[" + b.Key + "] " + b.Value);
        Current = title + " | " + message + " | " + string.Join(" ", parts);
        complete = onAnswer;
        EngineHost.Print("Dialog: " + Current);
    }

    /// <summary>Completes the open dialog with r (fires its OnComplete) and closes it.</summary>
    public static void Answer(MNDialogResult r) {
        if (Current == null) {
            EngineHost.Print("No dialog open");
            return;
        }
        Action<MNDialogResult> c = complete;
        Current = null;
        complete = null;
        if (c != null) c(r);
    }
}

public class MobileNativeDialog {
    public event Action<MNDialogResult> OnComplete;

    public MobileNativeDialog(string title, string message, string yes, string no) {
        NativeDialogs.Open(title, message, new[] {
            new KeyValuePair<string, MNDialogResult>(yes, MNDialogResult.YES),
            new KeyValuePair<string, MNDialogResult>(no, MNDialogResult.NO) }, Complete);
    }

    void Complete(MNDialogResult r) {
        if (OnComplete != null) OnComplete(r);
    }
}

public class MobileNativeRateUs {
    public event Action<MNDialogResult> OnComplete;

    public string title;
    public string message;
    public string url;

    public MobileNativeRateUs(string title, string message) {
        this.title = title;
        this.message = message;
    }

    public void SetAppleId(string id) { }

    public void SetAndroidAppUrl(string appUrl) { url = appUrl; }

    public void Start() {
        NativeDialogs.Open(title, message, new[] {
            new KeyValuePair<string, MNDialogResult>("Rate", MNDialogResult.RATED),
            new KeyValuePair<string, MNDialogResult>("Later", MNDialogResult.REMIND),
            new KeyValuePair<string, MNDialogResult>("No thanks", MNDialogResult.DECLINED) }, Complete);
    }

    void Complete(MNDialogResult r) {
        // Rating opens the store page, as the phone's plug-in does.
        if (r == MNDialogResult.RATED && !string.IsNullOrEmpty(url)) Application.OpenURL(url);
        if (OnComplete != null) OnComplete(r);
    }
}
