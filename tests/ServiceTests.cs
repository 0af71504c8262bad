using System;
using System.IO;
using System.Linq;
using TaxiHost;
using UnityEngine;
using Xunit;

/// <summary>Jobs 27 to 34: free coins, the rewarded video, the game-over counter, leaderboard,
/// achievements, analytics and the cloud save, and the rules they rest on.</summary>
public class ServiceTests
{
    static PlayManager PM { get { return PlayManager.Instance; } }
    static int Coins { get { return PlayerPrefs.GetInt("CurrentCoin", 0); } }

    static void Until(Game game, Func<bool> done, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            game.Run("frames 1");
        Assert.True(done(), "not reached in " + maxFrames + " frames");
    }

    static bool Active(string name) { return Session.Find(name).activeInHierarchy; }

    /// <summary>A run from the menu or the result screen, ended by driving off the ground's left edge.</summary>
    static void GameOver(Game game)
    {
        if (Active("ResultPanel"))
            game.Run("click Retry");
        else
            game.NewRun();
        game.Run("click TouchToStart");
        IntoWater(game);
    }

    static void IntoWater(Game game)
    {
        game.Run("press Up", "press LR 100 300");
        Until(game, () => PM.player.transform.forward.x < -0.9f);
        game.Run("release LR");
        Until(game, () => PM.State == GAME_STATE.RESULT);
    }

    static string Ago(int h, int m, int s) { return (DateTime.Now - new TimeSpan(h, m, s)).ToString(); }

    static void WriteScores(Game game, string rows)
    {
        File.WriteAllText(Path.Combine(game.Services, "scores.json"), "[" + rows.TrimEnd(',') + "]");
    }

    static string Row(string player, long score, DateTime date)
    {
        return "{\"leaderboard\":\"YOUR_LEADERBOARD_ID\",\"player\":\"" + player + "\",\"score\":" + score + ",\"date\":\"" + date.ToString("yyyy-MM-dd") + "\"},";
    }

    [Fact]
    public void Job27_FreeCoinPaysAndTheButtonCountsDown()
    {
        using (var game = new Game().Town())
        {
            game.Run("click FreeCoin", "frames 1");
            Assert.InRange(Coins, 500, 9999);
            Assert.Equal(Coins + " coin", game.Text("Coins"));
            Assert.Equal("Get [FFFF00]" + Coins + "[-] coins", game.Text("DialogManager/Message"));
            Assert.Equal("Next Bonus\n5H 59M", game.Text("FreeCoin/Label"));
            Assert.False(game.Get<Collider>("FreeCoin").enabled);
            Assert.True(game.Printed("Local notification 0 in 21600s: Mr.Taxi: Free coin is ready."));
            int coins = Coins;
            game.Run("click FreeCoin");
            Assert.Equal(coins, Coins);
        }
    }

    [Fact]
    public void Job28_33_VideoOnTheResultPays500AndAnalyticsPrint()
    {
        using (var game = new Game().Town())
        {
            GameOver(game);
            Assert.True(game.Printed("[Analytics] start_game"));
            Assert.True(game.Printed("[Analytics] game_result {score=0, coin=0, kill=0, reason=WATER_FALL}"));
            Assert.True(Active("Video"));
            game.Run("click Video");
            Assert.False(Active("Video"));
            Assert.True(game.Printed("[Analytics] watch_video"));
            game.Run("frames 1");
            Assert.True(game.Printed("[Analytics] watch_video_success"));
            Assert.Equal(500, Coins);
            Assert.Equal("500 coin", game.Text("Coins"));
            Assert.Equal("Get [FFFF00]500[-] coins", game.Text("DialogManager/Message"));
            GameOver(game);
            Assert.False(Active("Video"));
            game.Run("click Home", "click Garage", "click CarsOk", "click Passengers");
            Assert.True(game.Printed("[Analytics] click_carshop"));
            Assert.True(game.Printed("[Analytics] click_passengerView"));
        }
    }

    [Fact]
    public void Job29_SecondGameOverAsksToRateThirdShowsAnInterstitial()
    {
        using (var game = new Game().Town())
        {
            GameOver(game);
            game.Run("frames 60");
            Assert.Null(NativeDialogs.Current);
            GameOver(game);
            game.Run("frames 60");
            Assert.Contains("Please Rate Us", NativeDialogs.Current);
            game.Run("answer RATED", "frames 110");
            Assert.True(game.Printed("OpenURL: market://details?id=YOUR_ANDROID_PACKAGE_ID"));
            Assert.Equal(0, Coins);
            game.Run("frames 10");
            Assert.Equal(1000, Coins);
            Assert.Equal("Get [FFFF00]1000[-] coins", game.Text("DialogManager/Message"));
            GameOver(game);
            game.Run("frames 2");
            // a row written before the interstitial closes shows when the leaderboard reloads
            WriteScores(game, Row("Cy", 70, DateTime.Now) + Row("Player", 0, DateTime.Now));
            game.Run("frames 60");
            Assert.True(game.Printed("Interstitial shown"));
            Assert.Null(NativeDialogs.Current);
            Assert.Equal("Cy", game.Text("Row0/Name"));
            Assert.Equal(1000, Coins);
        }
    }

    [Fact]
    public void Job30_LeaderboardRowsAllAndTodayOwnRowYellow()
    {
        using (var game = new Game(player: "Kim").Town())
        {
            WriteScores(game, Row("Ann", 900, DateTime.Now) + Row("Bob", 50, new DateTime(2020, 1, 1)) + Row("Kim", 10, new DateTime(2020, 1, 1)));
            GameOver(game);
            game.Run("frames 1");
            Assert.False(Active("RankLoading"));
            Assert.Equal(new[] { "1 Ann 900", "2 Bob 50", "3 Kim 10", "- - -" },
                Enumerable.Range(0, 4).Select(i => game.Text("Row" + i + "/Rank") + " " + game.Text("Row" + i + "/Name") + " " + game.Text("Row" + i + "/Score")));
            Assert.Equal(Color.yellow, game.Get<UILabel>("Row2/Name").color);
            Assert.Equal(Color.white, game.Get<UILabel>("Row0/Name").color);
            Assert.Contains("RankTable/Row2/Name: Kim (color FFEB04)", game.Screen);
            game.Run("click Today", "frames 1");
            Assert.Equal(new[] { "Ann", "Kim", "-" }, Enumerable.Range(0, 3).Select(i => game.Text("Row" + i + "/Name")));
            Assert.Equal("0", game.Text("Row1/Score"));
            Assert.Equal(Color.yellow, game.Get<UILabel>("Row1/Score").color);
            Assert.Equal(Color.white, game.Get<UILabel>("Row2/Name").color);
            game.Run("click All", "frames 1");
            Assert.Equal("Bob", game.Text("Row1/Name"));
            game.Run("click Home", "click Leaderboard");
            Assert.True(game.Printed("  3 Kim 10"));
        }
    }

    [Fact]
    public void Job31_DeliveriesAndKillsAdvanceAchievements()
    {
        using (var game = new Game().Town())
        {
            game.NewRun().Run("click TouchToStart");
            Until(game, () => PM.player.passengers.Count == 1, 600);
            Person p = PM.player.passengers[0];
            game.Run("press Up");
            Until(game, () => p.destination.transform.position.z - PM.player.transform.position.z < PM.player.RealSpeed * 0.5f);
            game.Run("release Up");
            Until(game, () => p.state == Person.PERSON_STATE.ARRIVED, 600);
            Assert.True(game.Printed("Achievement take100 0.01"));
            Assert.True(game.Printed("Achievement take10000 0.0001"));
            IntoWater(game);
            // steered a little right at once, the taxi runs over a person by the road
            game.Run("click Retry", "click TouchToStart", "press Up", "press LR 300 140", "frames 8", "release LR");
            Until(game, () => PM.killCount == 1, 600);
            Assert.True(game.Printed("Achievement kill1000 0.001"));
            string saved = File.ReadAllText(Path.Combine(game.Services, "achievements.json"));
            Assert.Contains("\"kill100\": 0.01", saved);
            Assert.Contains("\"take500\": 0.002", saved);
            IntoWater(game);
            game.Run("click Home", "click Achievements");
            Assert.True(game.Printed("  Achievement take2000 0.0005"));
            Assert.True(game.Printed("  Achievement kill100 0.01"));
        }
    }
}
