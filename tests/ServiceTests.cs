/*
 * Drives the game through the TaxiHost harness to check its services: each test builds a Game,
 * reaches the town, plays runs that end in the water, and then reads PlayerPrefs, printed log
 * lines, native dialogs and files in the services folder. The static helpers share one path:
 * GameOver restarts from the menu or the result screen, IntoWater steers until the taxi faces left
 * and waits for the result state, and Until steps single frames up to a cap. Leaderboard rows and
 * cloud data are planted by writing files or prefs before the game reads them, so the order of
 * writes against frames matters.
 */
using System;
using System.IO;
using System.Linq;
using TaxiHost;
using UnityEngine;
using Xunit;

/// <summary>Free coins, the rewarded video, the game-over counter, leaderboard,
/// achievements, analytics and the cloud save, and the rules they rest on.</summary>
public class ServiceTests
{
    /// <summary>
    /// Read anew on each use rather than cached, so it follows whatever the singleton holds at that
    /// moment.
    /// </summary>
    static PlayManager PM { get { return PlayManager.Instance; } }
    /// <summary>
    /// Coins as the game stores them; 0 when the key has never been set, as on a fresh profile.
    /// </summary>
    static int Coins { get { return PlayerPrefs.GetInt("CurrentCoin", 0); } }

    /// <summary>
    /// The condition is checked before every frame, so one that is already true costs no frames;
    /// after maxFrames frames the final check fails the test with the cap in its message.
    /// </summary>
    static void Until(Game game, Func<bool> done, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            game.Run("frames 1");
        Assert.True(done(), "not reached in " + maxFrames + " frames");
    }

    /// <summary>
    /// True only when the object and all its parents are active, which is what decides whether a
    /// panel or button is on screen.
    /// </summary>
    static bool Active(string name) { return Session.Find(name).activeInHierarchy; }

    /// <summary>A run from the menu or the result screen, ended by driving off the ground's left edge.</summary>
    static void GameOver(Game game)
    {
        // A result panel still up means a run just ended, and Retry starts the next one from
        // there; otherwise a new run is begun from the menu.
        if (Active("ResultPanel"))
            game.Run("click Retry");
        else
            game.NewRun();
        game.Run("click TouchToStart");
        IntoWater(game);
    }

    static void IntoWater(Game game)
    {
        // Holds accelerate and steers until the taxi's forward vector points almost along negative
        // x: -0.9 allows a heading within about 26 degrees (acos 0.9) of straight left.
        game.Run("press Up", "press LR 100 300");
        Until(game, () => PM.player.transform.forward.x < -0.9f);
        // With the steering released the taxi runs straight off the edge, and Until waits up to
        // 3000 frames for the result state.
        game.Run("release LR");
        Until(game, () => PM.State == GAME_STATE.RESULT);
    }

    /// <summary>
    /// A local time h:m:s before now, in the default ToString form used to plant last-claim times;
    /// Ago(0, 9, 55) is five seconds short of ten minutes.
    /// </summary>
    static string Ago(int h, int m, int s) { return (DateTime.Now - new TimeSpan(h, m, s)).ToString(); }

    /// <summary>
    /// Row ends every object with a comma, so TrimEnd drops the last one and the brackets make a
    /// JSON array: two rows give [{...},{...}].
    /// </summary>
    static void WriteScores(Game game, string rows)
    {
        File.WriteAllText(Path.Combine(game.Services, "scores.json"), "[" + rows.TrimEnd(',') + "]");
    }

    /// <summary>
    /// Only the date part is written, so a row dated DateTime.Now counts as today whatever the
    /// hour.
    /// </summary>
    static string Row(string player, long score, DateTime date)
    {
        return "{\"leaderboard\":\"YOUR_LEADERBOARD_ID\",\"player\":\"" + player + "\",\"score\":" + score + ",\"date\":\"" + date.ToString("yyyy-MM-dd") + "\"},";
    }

    [Fact]
    public void FreeCoinPaysAndTheButtonCountsDown()
    {
        using (var game = new Game().Town())
        {
            game.Run("click FreeCoin", "frames 1");
            // The amount paid varies, so only its range is checked and the expected texts are
            // built from the stored value.
            Assert.InRange(Coins, 500, 9999);
            Assert.Equal(Coins + " coin", game.Text("Coins"));
            Assert.Equal("Get [FFFF00]" + Coins + "[-] coins", game.Text("DialogManager/Message"));
            // Six hours less the instant since the click leaves 5:59 and some seconds, shown as 5H
            // 59M; the notification delay 21600 s is 6 × 3600, the same six hours.
            Assert.Equal("Next Bonus\n5H 59M", game.Text("FreeCoin/Label"));
            // With the collider off the button can't be clicked again until the cooldown ends.
            Assert.False(game.Get<Collider>("FreeCoin").enabled);
            Assert.True(game.Printed("Local notification 0 in 21600s: " + SB.GET("title") + ": Free coin is ready."));
        }
    }

    [Fact]
    public void VideoOnTheResultPays500AndAnalyticsPrint()
    {
        using (var game = new Game().Town())
        {
            // Score, coin and kill are all 0 in the result event because the run only drove into
            // the water.
            GameOver(game);
            Assert.True(game.Printed("[Analytics] start_game"));
            Assert.True(game.Printed("[Analytics] game_result {score=0, coin=0, kill=0, reason=WATER_FALL}"));
            Assert.True(Active("Video"));
            // The button hides on the click itself, but the reward lands a frame later, so coins
            // are checked only after frames 1.
            game.Run("click Video");
            Assert.False(Active("Video"));
            game.Run("frames 1");
            Assert.True(game.Printed("[Analytics] watch_video_success"));
            Assert.Equal(500, Coins);
            Assert.Equal("Get [FFFF00]500[-] coins", game.Text("DialogManager/Message"));
            // A second game over straight away keeps the video hidden, since its ten-minute
            // cooldown has only just begun.
            GameOver(game);
            Assert.False(Active("Video"));
            game.Run("click Home", "click Garage", "click CarsOk", "click Passengers");
            Assert.True(game.Printed("[Analytics] click_carshop"));
            Assert.True(game.Printed("[Analytics] click_passengerView"));
        }
    }

    [Fact]
    public void SecondGameOverAsksToRateThirdShowsAnInterstitial()
    {
        using (var game = new Game().Town())
        {
            // The first game over brings no dialog within 60 frames; the second brings the rate
            // request.
            GameOver(game);
            game.Run("frames 60");
            Assert.Null(NativeDialogs.Current);
            GameOver(game);
            game.Run("frames 60");
            Assert.Contains("Please Rate Us", NativeDialogs.Current);
            // RATED opens the store page, yet 110 frames on coins are still 0 and ten frames later
            // they are 1000, so the bonus arrives late.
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
            // Cy ranks first because 70 beats the player's 0.
            Assert.Equal("Cy", game.Text("Row0/Name"));
        }
    }

    [Fact]
    public void LeaderboardRowsAllAndTodayOwnRowYellow()
    {
        // The profile is named Kim, so Kim's rows are the player's own and take the yellow colour.
        using (var game = new Game(player: "Kim").Town())
        {
            // Ann is dated today, Bob and Kim an old date; the all-time tab ranks all three by
            // score, 900, 50, 10, and the fourth row is the dash filler.
            WriteScores(game, Row("Ann", 900, DateTime.Now) + Row("Bob", 50, new DateTime(2020, 1, 1)) + Row("Kim", 10, new DateTime(2020, 1, 1)));
            GameOver(game);
            game.Run("frames 1");
            Assert.Equal(new[] { "1 Ann 900", "2 Bob 50", "3 Kim 10", "- - -" },
                Enumerable.Range(0, 4).Select(i => game.Text("Row" + i + "/Rank") + " " + game.Text("Row" + i + "/Name") + " " + game.Text("Row" + i + "/Score")));
            // Color.yellow is (1, 0.92, 0.016); times 255 that is 255, 234.6 and 4.08, which round
            // to FF, EB and 04, the hex the screen dump shows.
            Assert.Equal(Color.yellow, game.Get<UILabel>("Row2/Name").color);
            Assert.Contains("RankTable/Row2/Name: Kim (color FFEB04)", game.Screen);
            // On Today, Bob's old row drops out while Ann and Kim remain, so Kim moves to the
            // second row and the third, the filler, is back in white.
            game.Run("click Today", "frames 1");
            Assert.Equal(new[] { "Ann", "Kim", "-" }, Enumerable.Range(0, 3).Select(i => game.Text("Row" + i + "/Name")));
            Assert.Equal(Color.yellow, game.Get<UILabel>("Row1/Score").color);
            Assert.Equal(Color.white, game.Get<UILabel>("Row2/Name").color);
            game.Run("click Home", "click Leaderboard");
            // Opening the leaderboard from the menu prints each row indented by two spaces.
            Assert.True(game.Printed("  3 Kim 10"));
        }
    }

    [Fact]
    public void DeliveriesAndKillsAdvanceAchievements()
    {
        using (var game = new Game().Town())
        {
            // A passenger must board within 600 frames; the taxi then drives until the destination
            // lies closer along z than half a second of travel at its real speed, and releasing Up
            // stops it there.
            game.NewRun().Run("click TouchToStart");
            Until(game, () => PM.player.passengers.Count == 1, 600);
            Person p = PM.player.passengers[0];
            game.Run("press Up");
            Until(game, () => p.destination.transform.position.z - PM.player.transform.position.z < PM.player.RealSpeed * 0.5f);
            game.Run("release Up");
            Until(game, () => p.state == Person.PERSON_STATE.ARRIVED, 600);
            // One delivery moves take100 by 1/100 = 0.01.
            Assert.True(game.Printed("Achievement take100 0.01"));
            IntoWater(game);
            // steered a little right at once, the taxi runs over a person by the road
            game.Run("click Retry", "click TouchToStart", "press Up", "press LR 300 140", "frames 8", "release LR");
            Until(game, () => PM.killCount == 1, 600);
            // One kill moves kill1000 by 1/1000 = 0.001; the saved file holds the same kill as
            // 1/100 = 0.01 for kill100 and the delivery as 1/500 = 0.002 for take500.
            Assert.True(game.Printed("Achievement kill1000 0.001"));
            string saved = File.ReadAllText(Path.Combine(game.Services, "achievements.json"));
            Assert.Contains("\"kill100\": 0.01", saved);
            Assert.Contains("\"take500\": 0.002", saved);
            IntoWater(game);
            // The achievements screen prints each entry indented; take2000 is 1/2000 = 0.0005, and
            // kill100 is the live kill count over 100, formatted with the invariant culture so the
            // separator is a dot on any machine.
            game.Run("click Home", "click Achievements");
            Assert.True(game.Printed("  Achievement take2000 0.0005"));
            Assert.True(game.Printed("  Achievement kill100 " + (PM.killCount / 100.0).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>The one snapshot that the game saved in the services folder.</summary>
    static string Snapshot(string services) { return Directory.GetFiles(Path.Combine(services, "snapshots")).Single(); }

    [Fact]
    public void GameOverUploadsTheSnapshotASecondDeviceRestoresIt()
    {
        // Both Game instances share this services folder, so the second sees the cloud data the
        // first saved; each using block disposes its game before the next starts.
        string services = Game.NewFolder();
        int coins;
        using (var game = new Game(services: services))
        {
            // Known values go into the snapshot: best 321 and the free coin; its text starts with
            // key#value pairs joined by @, coins first and best second.
            PlayerPrefs.SetInt("BestScore", 321);
            game.Town().Run("click FreeCoin");
            coins = Coins;
            GameOver(game);
            Assert.True(game.Printed("Snapshot saved " + Path.GetFileNameWithoutExtension(Snapshot(services))));
            Assert.StartsWith("CurrentCoin#" + coins + "@BestScore#321@", File.ReadAllText(Snapshot(services)));
        }
        using (var game = new Game(services: services))
        {
            // The second device begins with Best 0, below the cloud's 321, so the restore dialog
            // opens on entering the town; AdCounter 2 is set so that the game over at the end
            // brings an interstitial.
            PlayerPrefs.SetInt("AdCounter", 2);
            game.Town();
            Assert.Equal("Best 0", game.Text("MenuBest"));
            Assert.StartsWith("Restore Data | ", NativeDialogs.Current);
            game.Run("answer YES");
            Assert.True(game.Printed("Notification: " + SB.GET("title") + ": Success Restoring"));
            // After 240 frames the menu shows the cloud's best and coins, and car101, the default
            // car matching CurrentUCID 101, is owned.
            game.Run("frames 240");
            Assert.Equal("Best 321", game.Text("MenuBest"));
            Assert.Equal(coins + " coin", game.Text("Coins"));
            Assert.Equal(1, PlayerPrefs.GetInt("car101", 0));
            Assert.Null(NativeDialogs.Current);
            // the reloaded town's interstitial closes onto its own leaderboard
            GameOver(game);
            game.Run("frames 60");
            Assert.True(game.Printed("Interstitial shown"));
            Assert.Equal("Player", game.Text("Row0/Name"));
        }
        // Recursive delete removes the snapshots and the rest of the folder.
        Directory.Delete(services, true);
    }

    [Fact]
    public void CooldownsEndAtSixHoursAndTenMinutes()
    {
        using (var game = new Game())
        {
            // Ten seconds short of six hours shows 0H 0M yet keeps the button off; the video time
            // is five seconds short of ten minutes, so the result hides the video.
            PlayerPrefs.SetString("LastFreeCoinBonusTime", Ago(5, 59, 50));
            PlayerPrefs.SetString("LastFreeCoinTime", Ago(0, 9, 55));
            game.Town();
            Assert.Equal("Next Bonus\n0H 0M", game.Text("FreeCoin/Label"));
            Assert.False(game.Get<Collider>("FreeCoin").enabled);
            GameOver(game);
            Assert.False(Active("Video"));
            // Six hours and ten minutes, plus the frames played since, end both cooldowns: the
            // next result shows the video and the menu enables the free coin.
            PlayerPrefs.SetString("LastFreeCoinBonusTime", Ago(6, 0, 0));
            PlayerPrefs.SetString("LastFreeCoinTime", Ago(0, 10, 0));
            GameOver(game);
            Assert.True(Active("Video"));
            game.Run("click Home");
            Assert.Equal("Get Free Coin", game.Text("FreeCoin/Label"));
            Assert.True(game.Get<Collider>("FreeCoin").enabled);
        }
    }

    [Fact]
    public void GameOverCounterCyclesAndTheRateBonusComesOnce()
    {
        using (var game = new Game())
        {
            // a profile that had its rate bonus (restored from the cloud) and one game over counted
            PlayerPrefs.SetInt("RateBonus", 1);
            PlayerPrefs.SetInt("AdCounter", 1);
            game.Town();
            // Counted again at each call, so the numbers checked below are totals over the whole
            // test.
            Func<int> interstitialsShown = () => EngineHost.Printed.Count(l => l == "Interstitial shown");
            // With AdCounter 1 this game over opens a dialog within 60 frames, answered CLOSED;
            // the next game over brings the one interstitial.
            GameOver(game);
            game.Run("frames 60", "answer CLOSED", "frames 130");
            GameOver(game);
            game.Run("frames 60");
            Assert.Equal(1, interstitialsShown());
            Assert.Null(NativeDialogs.Current);
            // The third game over shows nothing and the count stays 1; the fourth asks to rate
            // again.
            GameOver(game);
            game.Run("frames 60");
            Assert.Null(NativeDialogs.Current);
            Assert.Equal(1, interstitialsShown());
            GameOver(game);
            game.Run("frames 60");
            Assert.Contains("Please Rate Us", NativeDialogs.Current);
            game.Run("answer REMIND", "frames 130");
            // REMIND pays nothing here, and coins stay 0.
            Assert.Equal(0, Coins);
            // Forcing the counter back to its starting value of 1 now brings no dialog on the next
            // game over, and still no coins.
            PlayerPrefs.SetInt("AdCounter", 1);
            GameOver(game);
            game.Run("frames 60");
            Assert.Null(NativeDialogs.Current);
            Assert.Equal(0, Coins);
        }
    }

    [Fact]
    public void RestoreIsAskedOnlyForAHigherCloudBestAndNoKeepsTheDevice()
    {
        string services = Game.NewFolder();
        // The first game writes the cloud copy directly, with best 99, 777 coins and car102 owned.
        using (new Game(services: services))
        {
            // the cloud profile, saved by the game
            PlayerPrefs.SetInt("BestScore", 99);
            PlayerPrefs.SetInt("CurrentCoin", 777);
            PlayerPrefs.SetInt("car102", 1);
            GameDataCloudManager.Instance.UpdateGameData2Cloud();
        }
        // Local bests 100 and 99 are not below the cloud's 99, so no dialog opens; only 98 asks,
        // and NO keeps the device's 98, 0 coins and no car102.
        foreach (int best in new[] { 100, 99, 98 })
            using (var game = new Game(services: services))
            {
                PlayerPrefs.SetInt("BestScore", best);
                game.Town();
                Assert.Equal(best < 99, NativeDialogs.Current != null);
                if (best < 99)
                {
                    game.Run("answer NO", "frames 240");
                    Assert.Equal("Best 98", game.Text("MenuBest"));
                    Assert.Equal("0 coin", game.Text("Coins"));
                    Assert.Equal(0, PlayerPrefs.GetInt("car102", 0));
                }
            }
        Directory.Delete(services, true);
    }

    [Fact]
    public void CurrentGameDataHasEveryKeyWithItsDefault()
    {
        using (var game = new Game())
        {
            // Entries are key#value joined by @; the count is ten profile keys, one per car and
            // four per passenger, and the first eleven end with the first car key.
            string[] entries = GameDataCloudManager.Instance.GetCurrentGameData().Split('@');
            Assert.Equal(10 + CarDataManager.cars.Length + 4 * PassengerDataManager.passengers.Length, entries.Length);
            Assert.Equal(new[] { "CurrentCoin#0", "BestScore#0", "CODE:TAXI#0", "CurrentMissionIndex#0", "IsNewbieMissionComplete#0",
                "CurrentUCID#101", "FacebookLoginBonus#0", "FacebookLikeBonus#0", "FacebookShareBonus#0", "RateBonus#0", "car101#0" }, entries.Take(11));
            // The last four belong to the passenger keyed 16, in level, coin, kill, exp order; a
            // passenger's level defaults to 1.
            Assert.Equal(new[] { "16passengerLevel#1", "16earnedCoin#0", "16killCount#0", "16Exp#0" }, entries.Skip(entries.Length - 4));
            // Each call reflects the prefs as they stand, so changed values show up at once.
            PlayerPrefs.SetInt("CurrentCoin", 5);
            PlayerPrefs.SetInt("3Exp", 7);
            string data = GameDataCloudManager.Instance.GetCurrentGameData();
            Assert.StartsWith("CurrentCoin#5@", data);
            Assert.Contains("@3Exp#7@", data);
        }
    }
}
