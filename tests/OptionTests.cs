/*
 * Opens the options panel of a started town and checks sound, graphics, credits, the Facebook
 * login with its friend, like and share bonuses, restoring purchases, the code box and the friends
 * JSON parser. FacebookAccount writes a facebook.json and small PNG pictures into the services
 * folder, and the game reads them on login. Tests that share a data folder start Game twice on it
 * to show what is saved, then delete the folder themselves.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TaxiHost;
using UnityEngine;
using Xunit;

public class OptionTests
{
    /// <summary>facebook.json with "me" (an 8x8 photo) and three invitable friends (5x5, 6x6, 7x7 pictures, month-first birthdays).</summary>
    static void FacebookAccount(string services)
    {
        string Png(string name, int size)
        {
            // Each picture is a blank square of the given size, so its width later tells which
            // picture was loaded. The me entry names its file as the relative me.png, while
            // friends get absolute file URIs.
            string path = Path.Combine(services, name + ".png");
            File.WriteAllBytes(path, new Texture2D(size, size).EncodeToPNG());
            return new System.Uri(path).AbsoluteUri;
        }
        Png("me", 8);
        // Friends get ids 2, 3 and 4 and pictures 5, 6 and 7 pixels wide. 12/25/1990 is
        // month-first and has no day-first reading, since there is no month 25, and the login test
        // runs under en-GB with it.
        string friends = string.Join(",", new[] { "Bo", "Cy", "Di" }.Select((n, i) =>
            "{\"id\":\"" + (i + 2) + "\",\"first_name\":\"" + n + "\",\"birthday\":\"12/25/1990\",\"picture\":{\"data\":{\"url\":\"" + Png(n, 5 + i) + "\"}}}"));
        File.WriteAllText(Path.Combine(services, "facebook.json"),
            "{\"me\":{\"id\":\"1\",\"name\":\"Ann Lee\",\"first_name\":\"Ann\",\"picture\":\"me.png\"},\"friends\":[],\"invitable_friends\":[" + friends + "]}");
    }

    static Game Options(Game game)
    {
        game.Town().Run("click Options", "frames 2");
        return game;
    }

    [Fact]
    public void SoundGraphicCreditAndExit()
    {
        string data = Game.NewFolder();
        using (var game = Options(new Game(data: data)))
        {
            // BGM and SFX each toggle. With both off, both audio sources are muted and the BGM
            // icon gives way to icon2.
            game.Run("click BGM", "click SFX");
            Assert.Equal("BGM Off", game.Text("BGM/Label"));
            Assert.Equal("SFX Off", game.Text("SFX/Label"));
            Assert.False(game.Get<UITexture>("BGM/icon").enabled);
            Assert.True(game.Get<UITexture>("BGM/icon2").enabled);
            Assert.True(SoundManager.Instance.bgmSource.mute);
            Assert.True(SoundManager.Instance.source.mute);
            game.Run("click Graphic");
            Assert.Equal("Graphic\nLow", game.Text("Graphic/Label"));
            // Graphic switches between Low at quality level 1 and High at level 2.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            game.Run("click Graphic");
            Assert.Equal("Graphic\nHigh", game.Text("Graphic/Label"));
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            game.Run("click CreditButton");
            Assert.Contains("OptionPanel/Credit/CreditText: " + SB.GET("title"), game.Screen);
            game.Run("click CreditExit");
            Assert.DoesNotContain("CreditText", game.Screen);
            // SFX is turned back on before Exit, so the second start shows that each toggle is
            // saved on its own: BGM stays off and SFX is on.
            game.Run("click SFX", "click Exit");
            Assert.DoesNotContain("OptionPanel", game.Screen);
        }
        using (var game = Options(new Game(data: data)))
        {
            Assert.Equal("BGM Off", game.Text("BGM/Label"));
            Assert.Equal("SFX On", game.Text("SFX/Label"));
            Assert.True(SoundManager.Instance.bgmSource.mute);
            Assert.False(SoundManager.Instance.source.mute);
            game.Run("click BGM");
            Assert.Equal("BGM On", game.Text("BGM/Label"));
            Assert.False(SoundManager.Instance.bgmSource.mute);
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void FacebookLoginFriendLikeShareAndLogout()
    {
        // a phone whose dates are day-first
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        using (var game = new Game())
        {
            // with no account a share is an error and pays nothing
            Options(game).Run("click FacebookShare", "frames 2");
            Assert.False(game.Printed("Facebook post:"));
            Assert.Equal("0 coin", game.Text("Coins"));
            FacebookAccount(game.Services);
            game.Run("click FacebookLogin", "frames 5");
            Assert.Equal("Facebook\nLogout", game.Text("FacebookLogin/Label"));
            // The login icon takes the 8-pixel picture of me.
            Assert.Equal(8, game.Get<UITexture>("FacebookLogin/icon2").mainTexture.width);
            Assert.Equal("+1000 coins", game.Text("DialogManager/Message"));
            // Login pays 1000, the like another 1000 and the share 5000, giving running totals of
            // 1000, 2000 and 7000.
            Assert.Equal("1000 coin", game.Text("Coins"));

            game.Run("click FriendButton", "frames 5");
            string name = game.Text("FacebookFriend/Name");
            Assert.Contains(name, new[] { "Bo", "Cy", "Di" });
            // The friend shown is one of the three, so the picture width is matched to the name:
            // 5, 6 or 7.
            Assert.Equal(name == "Bo" ? 5 : name == "Cy" ? 6 : 7, game.Get<UITexture>("FacebookFriend/Picture").mainTexture.width);

            game.Run("click Like", "frames 2");
            Assert.True(game.Printed("OpenURL: https://page.example/game-page"));
            Assert.Equal("2000 coin", game.Text("Coins"));
            Assert.DoesNotContain("Like/Balloon", game.Screen);

            game.Run("click FacebookShare", "frames 2");
            Assert.True(game.Printed("Facebook post: https://store.example/app/android"));
            Assert.Equal("+5000 coins", game.Text("DialogManager/Message"));
            Assert.Equal("7000 coin", game.Text("Coins"));

            game.Run("click FacebookLogin", "frames 2");
            Assert.Equal("Facebook\nLogin", game.Text("FacebookLogin/Label"));
            game.Run("click FriendButton", "frames 5");
            // After logout the friend button still shows the same friend's name.
            Assert.Equal(name, game.Text("FacebookFriend/Name"));
        }
        // The culture is put back so that later tests run under the machine's own.
        CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void RestoreOpensShopMessagesAndEndsLoading()
    {
        using (var game = Options(new Game()))
        {
            Assert.False(Session.Find("Restore").activeSelf);
            // The game hides the button; its handler is sent as the button would send it.
            Session.Find("OptionPanel").SendMessage("OnClickRestore");
            // The handler shows Loading... and opens the car panel in place of the menu. The
            // restore result arrives after the next frame step and ends the loading.
            Assert.Contains("LoadingLabel: Loading...", game.Screen);
            Assert.True(Session.Find("CarPanel").activeInHierarchy);
            Assert.False(Session.Find("MenuPanel").activeInHierarchy);
            game.Run("frames 2");
            Assert.True(game.Printed("Restore purchases: nothing bought"));
            Assert.Equal("Restore Success", game.Text("DialogManager/Message"));
            Assert.DoesNotContain("Loading...", game.Screen);
        }
    }

    [Fact]
    public void EachFacebookBonusIsPaidOnce()
    {
        string data = Game.NewFolder();
        using (var game = new Game(data: data))
        {
            FacebookAccount(game.Services);
            Options(game).Run("click FacebookLogin", "frames 5", "click Like", "click FacebookShare", "frames 3");
            Assert.Equal("7000 coin", game.Text("Coins"));
            // 150 frames let the earlier dialog close. Logging out and in and clicking like and
            // share again then pays nothing and opens no dialog.
            game.Run("frames 150", "click FacebookLogin", "click FacebookLogin", "frames 5",
                "click Like", "click FacebookShare", "frames 3");
            Assert.Equal("7000 coin", game.Text("Coins"));
            Assert.False(Session.Find("DialogManager/Message").activeSelf);
        }
        using (var game = new Game(data: data))
        {
            FacebookAccount(game.Services);
            Options(game).Run("click FacebookLogin", "frames 5", "click Like", "click FacebookShare", "frames 3");
            Assert.Equal("Facebook\nLogout", game.Text("FacebookLogin/Label"));
            // A new start on the same data logs in again but still has 7000, so the paid bonuses
            // are saved with the data.
            Assert.Equal("7000 coin", game.Text("Coins"));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void CodeIsOnlyTaxiAndOnlyOnce()
    {
        string data = Game.NewFolder();
        using (var game = Options(new Game(data: data)))
        {
            // Lowercase, wrong and empty codes pay nothing. Only TAXI in capitals pays 5000, and
            // neither a second click nor a later start on the same data pays again.
            foreach (string code in new[] { "taxi", "TAX", "CAR", "" })
                game.Run("type CodeInput " + code, "click CodeButton");
            Assert.Equal("0 coin", game.Text("Coins"));
            game.Run("type CodeInput TAXI", "click CodeButton", "click CodeButton");
            Assert.Equal("5000 coin", game.Text("Coins"));
        }
        using (var game = Options(new Game(data: data)))
        {
            game.Run("type CodeInput TAXI", "click CodeButton");
            Assert.Equal("5000 coin", game.Text("Coins"));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void BrokenFriendsJsonGivesEmptyList()
    {
        using (new Game())
        {
            var manager = MyFacebookManager.Instance;
            // Malformed JSON, an empty string, null, an array, and friends without a data array
            // each give an empty list.
            foreach (string json in new[] { "{", "", "null", "[1,2]", "{\"friends\":{}}", "{\"friends\":{\"data\":5}}" })
                Assert.Empty(manager.ParseFriendsFromJson(json));
            // With true as the second argument the same single friend gives an empty list, while
            // the default call gives one friend with id 2.
            Assert.Empty(manager.ParseFriendsFromJson("{\"friends\":{\"data\":[{\"id\":\"2\"}]}}", true));
            Assert.Equal("2", manager.ParseFriendsFromJson("{\"friends\":{\"data\":[{\"id\":\"2\"}]}}").Single().id);
        }
    }
}
