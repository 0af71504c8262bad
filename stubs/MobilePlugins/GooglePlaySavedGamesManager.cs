// Stand-in for the Google Play saved games plug-in: snapshots are text files in the services folder's snapshots/.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class GP_Snapshot {
    public byte[] bytes;
    public string stringData {
        get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
    }
}

public class GP_SpanshotLoadResult {
    public GP_SpanshotLoadResult(GP_Snapshot snapshot) { Snapshot = snapshot; }
    public GP_Snapshot Snapshot { get; private set; }
    public bool isSuccess { get { return Snapshot != null; } }
}

/// <summary>A key-value record of the iOS cloud; only named by the game.</summary>
public class iCloudData {
    public string key;
    public byte[] bytesValue;
    public string stringValue {
        get { return bytesValue == null ? null : Encoding.UTF8.GetString(bytesValue); }
    }
    public bool IsEmpty {
        get { return bytesValue == null || bytesValue.Length == 0; }
    }
}

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager> {
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;

    internal static void ResetState() {
        ActionGameSaveLoaded = null;
    }

    static string SnapshotPath(string name) {
        return StubServices.PathOf(Path.Combine("snapshots", name + ".txt"));
    }

    public void LoadSpanshotByName(string name) {
        StubServices.Later(() => {
            string path = SnapshotPath(name);
            GP_Snapshot snap = null;
            if (File.Exists(path))
                snap = new GP_Snapshot { bytes = File.ReadAllBytes(path) };
            if (ActionGameSaveLoaded != null) ActionGameSaveLoaded(new GP_SpanshotLoadResult(snap));
        });
    }

    /// <summary>
    /// Only the data is kept, and it is written at once as UTF-8 text; description, cover image and
    /// played time are dropped, whereas Google Play keeps them as the snapshot's metadata.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime) {
        string path = SnapshotPath(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, data ?? string.Empty);
        EngineHost.Print("Snapshot saved " + name);
    }
}
