// Stand-in for Ultimate Mobile's game services (sign-in, scores, achievements) kept in the services folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED }

/// <summary>One row of scores.json: a player's best score of a day on a leaderboard (Google Play id).</summary>
public class StubScoreRow {
    public string leaderboard { get; set; }
    public string player { get; set; }
    public long score { get; set; }
    public string date { get; set; }
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager> {
    public static event Action OnPlayerConnected;

    static UM_ConnectionState state = UM_ConnectionState.UNDEFINED;

    public UM_ConnectionState ConnectionSate {
        get { return state; }
    }

    internal static void ResetState() {
        OnPlayerConnected = null;
        state = UM_ConnectionState.UNDEFINED;
    }

    public void Connect() {
        if (state == UM_ConnectionState.CONNECTED) return;
        state = UM_ConnectionState.CONNECTING;
        StubServices.Later(() => {
            if (state == UM_ConnectionState.CONNECTED) return;
            state = UM_ConnectionState.CONNECTED;
            if (OnPlayerConnected != null) OnPlayerConnected();
        });
    }

    internal const string ScoresFile = "scores.json";
    internal const string AchievementsFile = "achievements.json";

    internal static List<StubScoreRow> LoadScores() {
        return StubServices.ReadJson<List<StubScoreRow>>(ScoresFile) ?? new List<StubScoreRow>();
    }

    internal static string Today() {
        return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The score is written at once, connected or not, whereas Google Play needs a signed-in
    /// player; the file keeps only each player's best per day, so submitting 120 then 90 leaves
    /// 120.
    /// </summary>
    public void SubmitScore(string leaderboardId, long score) {
        string board = StubServices.LeaderboardId(leaderboardId);
        string player = StubServices.PlayerName;
        string date = Today();
        List<StubScoreRow> rows = LoadScores();
        StubScoreRow row = rows.FirstOrDefault(r => r.leaderboard == board && r.player == player && r.date == date);
        if (row == null) rows.Add(new StubScoreRow { leaderboard = board, player = player, score = score, date = date });
        else if (score > row.score) row.score = score;
        StubServices.WriteJson(ScoresFile, rows);
    }

    static Dictionary<string, double> LoadAchievements() {
        return StubServices.ReadJson<Dictionary<string, double>>(AchievementsFile) ?? new Dictionary<string, double>();
    }

    static string Progress(double p) {
        return p.ToString("0.######", CultureInfo.InvariantCulture);
    }

    public void IncrementAchievement(string id, float percent) {
        Dictionary<string, double> all = LoadAchievements();
        double p;
        all.TryGetValue(id, out p);
        p = Math.Min(1.0, Math.Round(p + percent, 6));
        all[id] = p;
        StubServices.WriteJson(AchievementsFile, all);
        UnityEngine.EngineHost.Print("Achievement " + id + " " + Progress(p));
    }

    /// <summary>
    /// Prints each achievement's progress, those named in the settings first, where Ultimate Mobile
    /// opens the platform's achievements screen.
    /// </summary>
    public void ShowAchievementsUI() {
        Dictionary<string, double> all = LoadAchievements();
        List<string> ids = StubServices.SettingsAchievements();
        foreach (string id in all.Keys) if (!ids.Contains(id)) ids.Add(id);
        UnityEngine.EngineHost.Print("Achievements UI:");
        foreach (string id in ids) {
            double p;
            all.TryGetValue(id, out p);
            UnityEngine.EngineHost.Print("  Achievement " + id + " " + Progress(p));
        }
    }

    public void ShowLeaderBoardUI(string leaderboardId) {
        string board = StubServices.LeaderboardId(leaderboardId);
        List<GPScore> scores = GooglePlayManager.Ranked(board, GPBoardTimeSpan.ALL_TIME);
        UnityEngine.EngineHost.Print("Leaderboard UI " + board + ":");
        foreach (GPScore s in scores)
            UnityEngine.EngineHost.Print("  " + s.Rank + " " + s.Player.name + " " + s.LongScore);
    }
}
