// Stand-in for the Google Play games plug-in's leaderboards: ranks the rows of the services folder's scores.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public enum GPBoardTimeSpan { TODAY, WEEK, ALL_TIME }

public enum GPCollectionType { GLOBAL }

public class GP_LeaderboardResult {
    public GP_LeaderboardResult(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; private set; }
}

/// <summary>A games player as the leaderboards show it.</summary>
public class GP_Player {
    public GP_Player(string name) { this.name = name; }
    public string name;
}

public class GPScore {
    public int Rank;
    public long LongScore;
    public GP_Player Player;
}

public class GPLeaderBoard {
    internal readonly Dictionary<(GPBoardTimeSpan, GPCollectionType), List<GPScore>> lists = new Dictionary<(GPBoardTimeSpan, GPCollectionType), List<GPScore>>();

    /// <summary>The rows last loaded for this span and collection (a new list each call; empty before a load).</summary>
    public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection) {
        List<GPScore> l;
        return lists.TryGetValue((span, collection), out l) ? new List<GPScore>(l) : new List<GPScore>();
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
    public static event Action<GP_LeaderboardResult> ActionScoresListLoaded;

    static readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();

    internal static void ResetState() {
        ActionScoresListLoaded = null;
        boards.Clear();
    }

    public GP_Player player {
        get { return new GP_Player(StubServices.PlayerName); }
    }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId) {
        GPLeaderBoard b;
        if (!boards.TryGetValue(leaderboardId, out b)) {
            b = new GPLeaderBoard();
            boards[leaderboardId] = b;
        }
        return b;
    }

    /// <summary>Every player's best on the board within the span, best first, ranks from 1.</summary>
    internal static List<GPScore> Ranked(string board, GPBoardTimeSpan span) {
        string today = UM_GameServiceManager.Today();
        // The week here is a rolling seven local days counting today (on a Wednesday, back to the
        // Thursday before), and TODAY is the local date, whereas Google Play's daily and weekly
        // boards reset at fixed times.
        DateTime weekStart = DateTime.Now.Date.AddDays(-6);
        IEnumerable<StubScoreRow> rows = UM_GameServiceManager.LoadScores().Where(r => r.leaderboard == board);
        if (span == GPBoardTimeSpan.TODAY) rows = rows.Where(r => r.date == today);
        else if (span == GPBoardTimeSpan.WEEK) rows = rows.Where(r => {
            DateTime d;
            return DateTime.TryParseExact(r.date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && d >= weekStart;
        });
        var best = rows.GroupBy(r => r.player)
            .Select(g => new { player = g.Key, score = g.Max(r => r.score) })
            .OrderByDescending(x => x.score).ThenBy(x => x.player, StringComparer.Ordinal)
            .ToList();
        var result = new List<GPScore>();
        for (int i = 0; i < best.Count; i++)
            result.Add(new GPScore { Rank = i + 1, LongScore = best[i].score, Player = new GP_Player(best[i].player) });
        return result;
    }

    public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults) {
        StubServices.Later(() => {
            List<GPScore> all = Ranked(StubServices.LeaderboardId(leaderboardId), span);
            int count = Math.Min(Math.Max(maxResults, 0), all.Count);
            int me = all.FindIndex(s => s.Player.name == StubServices.PlayerName);
            int start = me < 0 ? 0 : me - maxResults / 2;
            start = Math.Max(0, Math.Min(start, all.Count - count));
            List<GPScore> window = all.GetRange(start, count);
            GetLeaderBoard(leaderboardId).lists[(span, collection)] = window;
            if (ActionScoresListLoaded != null) ActionScoresListLoaded(new GP_LeaderboardResult(true));
        });
    }
}
