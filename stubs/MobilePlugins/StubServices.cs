// Stand-in for the outside services' "server": the shared folder, signed-in player and reset of every service stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class StubServices {
    /// <summary>Folder of the services' files (host --services). Null: a folder in the temp directory.</summary>
    public static string Folder;
    /// <summary>The signed-in games player (host --player).</summary>
    public static string PlayerName = "Player";

    static int generation;

    /// <summary>Clears static events and state of every service stand-in; pending answers are dropped.</summary>
    public static void Reset() {
        generation++;
        UM_GameServiceManager.ResetState();
        GooglePlayManager.ResetState();
        GooglePlaySavedGamesManager.ResetState();
        UM_AdManager.ResetState();
        UM_InAppPurchaseManager.ResetState();
        NativeDialogs.ResetState();
        Facebook.Unity.FB.ResetState();
    }

    /// <summary>Runs a during the next frame, unless Reset happens first.</summary>
    public static void Later(Action a) {
        int g = generation;
        EngineHost.Later(() => { if (g == generation) a(); });
    }

    public static string FolderPath {
        get { return string.IsNullOrEmpty(Folder) ? Path.Combine(Path.GetTempPath(), "stub-services") : Folder; }
    }

    /// <summary>Path of a file in the folder; an absolute path stays as it is.</summary>
    public static string PathOf(string name) {
        return Path.IsPathRooted(name) ? name : Path.Combine(FolderPath, name);
    }

    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };

    public static T ReadJson<T>(string name) where T : class {
        string path = PathOf(name);
        if (!File.Exists(path)) return null;
        string text = File.ReadAllText(path);
        if (string.IsNullOrWhiteSpace(text)) return null;
        return JsonSerializer.Deserialize<T>(text, JsonOptions);
    }

    public static void WriteJson<T>(string name, T value) {
        string path = PathOf(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonSerializer.Serialize(value, JsonOptions));
    }

    // The project's settings (Resources "UltimateMobileSettings"): {"leaderboards": {"Highscore": "<Google Play id>"}, "achievements": [...]}
    static JsonNode Settings() {
        TextAsset asset = Resources.Load<TextAsset>("UltimateMobileSettings");
        if (asset == null || string.IsNullOrWhiteSpace(asset.text)) return null;
        try { return JsonNode.Parse(asset.text); } catch (JsonException) { return null; }
    }

    /// <summary>The Google Play id of the game's leaderboard id; an id not in the settings stays as it is.</summary>
    public static string LeaderboardId(string gameId) {
        JsonNode boards = Settings()?["leaderboards"];
        if (boards is JsonObject o && o.TryGetPropertyValue(gameId, out JsonNode v) && v != null) return v.GetValue<string>();
        return gameId;
    }

    /// <summary>Achievement ids named in the settings.</summary>
    public static List<string> SettingsAchievements() {
        var list = new List<string>();
        if (Settings()?["achievements"] is JsonArray a)
            foreach (JsonNode n in a) if (n != null) list.Add(n.GetValue<string>());
        return list;
    }
}
