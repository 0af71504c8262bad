/*
 * Checks the result-screen share flow, the faces scene, language choice, graphics and coin prefs,
 * the back key, the FPS label, the string table and the crossshock scene with its local ad server.
 * Each test owns a Game harness; tests that change process-wide state, such as environment
 * variables, Locale or the string bag, put it back in finally blocks so later tests start in
 * English. WithAdServer ties the ad tests together: it seeds icon and ad files in the services
 * folder, starts the server on a free port, points the proxy variables at it and loads the scene
 * before the test body runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TaxiHost;
using UnityEngine;
using Xunit;

public class ShareTests
{
    /// <summary>A run driven backwards off the ground into the water: the result screen.</summary>
    static Game Result(Game game)
    {
        // Down reverses the taxi off the ground; the panel is polled every 60 frames up to 40
        // times, 2400 frames in all, then 30 more frames pass before its WASTED title is checked.
        game.Town().NewRun().Run("click TouchToStart", "press Down");
        for (int i = 0; i < 40 && !Session.Find("ResultPanel").activeInHierarchy; i++)
            game.Run("frames 60");
        game.Run("frames 30");
        Assert.True(Session.Find("ResultPanel").activeInHierarchy);
        Assert.Equal("WASTED", game.Text("GameOver"));
        return game;
    }

    [Fact]
    public void ShareCapturesTheResultAndOpensTheChooserWithThePng()
    {
        using (var game = Result(new Game()))
        {
            string name = SB.GET("title");
            // After 60 frames the capture sits under CapturePosition as one child, carries the
            // best score and fills a 1024-wide texture.
            game.Run("click Share", "frames 60");
            Assert.Equal(1, Session.Find("CapturePosition").transform.childCount);
            Assert.Equal("BEST 0", game.Text("CaptureBest"));
            Assert.Equal(1024, game.Get<UITexture>("ResultTexture").mainTexture.width);
            // Single fails unless exactly one Android line was printed, so one click opens one
            // chooser.
            string chooser = EngineHost.Printed.Single(l => l.StartsWith("[Android]"));
            Assert.StartsWith("[Android] Share chooser \"YO BRO! WANNA SHARE?\": action=android.intent.action.SEND type=image/png stream=file://", chooser);
            Assert.Contains(" text=" + name + " subject=" + name + " : I recorded 0 ride the Yellow Cab.", chooser);
            string png = Regex.Match(chooser, "stream=file://(\\S+)").Groups[1].Value;
            Assert.Equal(game.Data, Path.GetDirectoryName(png));
            // LoadImage replaces the initial 2×2 size with the decoded one, so the height checked
            // is the file's own.
            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(png)));
            Assert.Equal(1024, image.height);

            // Each site button prints the same text built from the title, and the image line shows
            // the capture is passed at 1024×1024.
            game.Run("click ShareFacebook", "click ShareTwitter", "click ShareInstagram");
            foreach (string site in new[] { "Facebook", "Twitter", "Instagram" })
                Assert.True(game.Printed("Share " + site + ": " + name + " : I recorded 0 ride the Yellow Cab."), site);
            Assert.True(game.Printed("[image 1024x1024]"));
        }
    }

    [Fact]
    public void NothingIsSharedWithoutACaptureOfThisRun()
    {
        using (var game = Result(new Game()))
        {
            // Before any capture the three site buttons print nothing, even with five frames
            // allowed for late output.
            game.Run("click ShareFacebook", "click ShareTwitter", "click ShareInstagram", "frames 5");
            Assert.DoesNotContain(EngineHost.Printed, l => l.StartsWith("Share ") || l.StartsWith("[Android]"));
            // Clicking Share is what fills ResultTexture.
            game.Run("click Share", "frames 60");
            Assert.NotNull(game.Get<UITexture>("ResultTexture").mainTexture);
            // the next run starts without the last run's capture
            game.Run("click Retry", "frames 30");
            Assert.Null(game.Get<UITexture>("ResultTexture").mainTexture);
        }
    }

    [Fact]
    public void FacesSceneWritesAFacePngPerPersonWithWhiteMadeTransparent()
    {
        using (var game = new Game())
        {
            // The faces scene writes its screenshots within one frame; for every passenger, its
            // model name with _face.png must decode as 256×256 with the centre pixel at (128,128)
            // at alpha 0.
            game.Run("load faces", "frames 1");
            string dir = Path.Combine(game.Data, "screenshots");
            Assert.Equal(17, Directory.GetFiles(dir).Length);
            foreach (PassengerData p in PassengerDataManager.passengers)
            {
                var face = new Texture2D(2, 2);
                Assert.True(face.LoadImage(File.ReadAllBytes(Path.Combine(dir, p.model + "_face.png"))));
                Assert.Equal((256, 256), (face.width, face.height));
                Assert.Equal(0f, face.GetPixel(128, 128).a);
            }
        }
    }

    [Fact]
    public void KoreanSystemLanguageGivesKoreanTextsAndFont()
    {
        // Both variables are saved first; LC_ALL is cleared because, when set, it overrides LANG
        // in the POSIX locale lookup, so LANG alone takes effect.
        string lang = Environment.GetEnvironmentVariable("LANG"), all = Environment.GetEnvironmentVariable("LC_ALL");
        Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
        Environment.SetEnvironmentVariable("LC_ALL", null);
        try
        {
            using (var game = new Game().Town())
            {
                Assert.Equal("게임시작", game.Text("Play/Label"));
                Assert.Equal("최고점수 0", game.Text("MenuBest"));
                Assert.Equal("0 코인", game.Text("Coins"));
                // The Korean font is loaded as well as the texts.
                Assert.NotNull(Locale.font_kr);
            }
        }
        finally
        {
            // Locale and the string bag are static, so they are set back to English and the font
            // dropped; otherwise later tests would see Korean.
            Environment.SetEnvironmentVariable("LANG", lang);
            Environment.SetEnvironmentVariable("LC_ALL", all);
            Locale.cc = CountryCode.EN;
            Locale.font_kr = null;
            StringBag.SetStringBag();
        }
    }

    [Fact]
    public void SavedLowGraphicsSetsQualityOneAndCoinPrefsRefreshTheMenu()
    {
        // Both games share this data folder; the first only writes isGraphicLow, which the second
        // finds at start-up.
        string data = Game.NewFolder();
        using (new Game(data: data))
            PlayerPrefs.SetInt("isGraphicLow", 1);
        using (var game = new Game(data: data).Town())
        {
            // The saved flag gives quality level 1; setting coins through MyPlayerPrefs stores
            // them in PlayerPrefs and updates the menu label with no frame run.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            MyPlayerPrefs.SetInt("CurrentCoin", 77);
            Assert.Equal("77 coin", game.Text("Coins"));
            Assert.Equal(77, PlayerPrefs.GetInt("CurrentCoin", 0));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void BackKeyQuitsOnTheMenuOnly()
    {
        using (var game = new Game())
        {
            // On the title screen Escape does nothing; after Town the same key asks the host to
            // quit and prints the quit call.
            game.Run("key Escape", "frames 1");
            Assert.False(EngineHost.QuitRequested);
            game.Town().Run("key Escape", "frames 1");
            Assert.True(EngineHost.QuitRequested);
            Assert.True(game.Printed("Application.Quit"));
        }
    }

    [Fact]
    public void FpsLabelShowsTheRateInItsColourBand()
    {
        using (var game = new Game().Town())
        {
            Assert.Equal("60", game.Text("FPS"));
            // At 60 fps the label is green: RGB 19, 255, 0 as fractions of 255.
            Assert.Equal(new Color(19f / 255f, 1f, 0f), game.Get<UILabel>("FPS").color);
        }
    }

    [Fact]
    public void EveryLookedUpIdHasBothLanguagesAndUnknownIdsAreEmpty()
    {
        using (new Game())
        {
            // The ids the game looks up are each car class name, each passenger name and the
            // title; each needs a row of exactly three cells, the id then two non-empty texts.
            var ids = Enum.GetNames(typeof(CAR_CLASS)).Concat(PassengerDataManager.passengers.Select(p => p.name)).Append("title");
            foreach (string id in ids)
            {
                string[] row = StringBag.stringBag.FirstOrDefault(r => r[0] == id);
                Assert.True(row != null && row.Length == 3 && row[1] != "" && row[2] != "", id);
            }
            // An id with no row gives an empty string rather than an error.
            Assert.Equal("", SB.GET("no_such_id"));
            try
            {
                // The bag is rebuilt after each country change, so lookups follow the new
                // language.
                Locale.cc = CountryCode.KR;
                StringBag.SetStringBag();
                Assert.Equal("콤보", SB.GET("combo"));
            }
            finally
            {
                Locale.cc = CountryCode.EN;
                StringBag.SetStringBag();
            }
            Assert.Equal("Combo", SB.GET("combo"));
        }
    }

    /// <summary>The ad server in this process on a free port, with icons a.png, b.png, c.png, reached
    /// through the proxy setting as the host reaches it.</summary>
    static void WithAdServer(Game game, Action<CrossShockServer.Server> body, params string[] ads)
    {
        // Three 6×6 PNG icons a, b and c are written for the server, and ads.txt gets one line per
        // ad.
        string icons = Directory.CreateDirectory(Path.Combine(game.Services, "icons")).FullName;
        foreach (string n in new[] { "a", "b", "c" })
            File.WriteAllBytes(Path.Combine(icons, n + ".png"), new Texture2D(6, 6).EncodeToPNG());
        File.WriteAllLines(Path.Combine(game.Services, "ads.txt"), ads);
        // Both spellings of the proxy variable are saved, set and restored in finally, as clients
        // differ in which one they read.
        string[] names = { "HTTP_PROXY", "http_proxy" };
        string[] old = names.Select(Environment.GetEnvironmentVariable).ToArray();
        // Port 0 lets the system pick a free port, which server.Port reports; the server is
        // disposed after the variables are restored.
        using (var server = CrossShockServer.Server.Start(Path.Combine(game.Services, "ads.txt"), icons, 0))
        {
            try
            {
                foreach (string n in names)
                    Environment.SetEnvironmentVariable(n, "http://127.0.0.1:" + server.Port);
                game.Run("load crossshock", "frames 2");
                body(server);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++)
                    Environment.SetEnvironmentVariable(names[i], old[i]);
            }
        }
    }

    /// <summary>
    /// The GetList button's label, pressed by both ad tests.
    /// </summary>
    const string PressGetList = "gui 리스트\\n(GetList)";

    [Fact]
    public void CrossShockListsAdsCachesIconsOpensTheClickUrlAndChecksRewardsOnResume()
    {
        using (var game = new Game())
            WithAdServer(game, server =>
            {
                // The screen must show the contents of the android_id file in the data folder.
                Assert.Contains("GUI: AndroidId>" + File.ReadAllText(Path.Combine(game.Data, "android_id")), game.Screen);
                game.Run("gui 프로그램시작\\nGet_GameStart", "frames 5");
                // The start call caches all three icons in the data folder under one-letter names,
                // which ?.png matches.
                Assert.Equal(3, Directory.GetFiles(game.Data, "?.png").Length);
                game.Run(PressGetList, "frames 5");
                // Each ad shows its name and introduction as separate lines; carriage returns are
                // removed before matching.
                string screen = game.Screen;
                foreach (string text in new[] { "Alpha Run", "Run far", "Beta", "Race", "Gamma", "Think" })
                    Assert.Contains("GUI: " + text + "\n", screen.Replace("\r", ""));
                // Three icon requests in all, one per ad, across both presses.
                Assert.Equal(3, server.Log.Count(l => l.StartsWith("GET /Icon/")));

                game.Run("gui Click", "frames 5");
                Assert.True(game.Printed("OpenURL: https://example.com/alpha"));
                // Pausing and resuming after a click makes the game check the reward; the reply
                // 1|10 carries Alpha's reward of 10.
                game.Run("pause", "resume", "frames 5");
                Assert.EndsWith("RewardClear=1 -> 1|10", server.Log.Last());
                // Click#1 is the second Click button and opens Beta's URL.
                game.Run("gui Click#1", "frames 5");
                Assert.True(game.Printed("OpenURL: https://example.com/beta"));
                const string Feed = "gui 게임정보\\nGameFeed('5 Level Up')";
                // The feed button is pressed twice, five frames apart, and the result line shows
                // 2.
                game.Run(Feed, "frames 5", Feed, "frames 5");
                Assert.Contains("GUI: Result>2|Level up 5", game.Screen);
                // The last button asks the host to quit.
                game.Run("gui 종료", "frames 1");
                Assert.True(EngineHost.QuitRequested);
            }, "Alpha Run|KA|a.png|Run far|10|https://example.com/alpha", "Beta|KB|b.png|Race|20|https://example.com/beta",
               "Gamma|KC|c.png|Think|5|https://example.com/gamma");
    }

    [Fact]
    public void AdItemsParseAndIconsLeavingTheDataFolderAreNotCached()
    {
        // An item parses five &-separated fields: name, app key, icon, introduction and an integer
        // reward; a non-numeric reward throws FormatException.
        var item = new adItem("Alpha&KA&a.png&Run far&10");
        Assert.Equal(("Alpha", "KA", "a.png", "Run far", 10), (item.Name, item.AppKey, item.IconName, item.Introduce, item.a_Reward));
        Assert.Throws<FormatException>(() => new adItem("Alpha&KA&a.png&Run far&ten"));

        using (var game = new Game())
            WithAdServer(game, server =>
            {
                // the URL's "/Icon/../Icon/a.png" is served as a.png; the file would go beside the data folder
                string outside = Path.GetFullPath(Path.Combine(game.Data, "../Icon/a.png"));
                // The icon is fetched and answered 200, yet no file lands outside the data folder.
                game.Run(PressGetList, "frames 5");
                Assert.Contains("GET /Icon/a.png -> 200 (", server.Log.Last());
                Assert.False(File.Exists(outside));
                // A second press fetches it again, two icon requests in all, since it was never
                // cached.
                game.Run(PressGetList, "frames 5");
                Assert.Equal(2, server.Log.Count(l => l.StartsWith("GET /Icon/")));

                // an empty list ("0|") keeps the ads already shown
                server.Ads.Clear();
                // The server answers 0| and the Climber ad stays on screen.
                game.Run(PressGetList, "frames 5");
                Assert.EndsWith("-> 0|", server.Log.Last());
                Assert.Contains("GUI: Climber", game.Screen);
            }, "Climber|KU|../Icon/a.png|Climbs out|1|https://example.com/up");
    }
}
