/*
 * Checks the title screen: a first host writes best score and coins into a data folder, then a
 * second host on that folder presses Start, shows Loading..., and within 180 more frames shows
 * those values in the town with the free coin ready.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleButtonLoadsTownWithSavedBestAndCoins()
    {
        string data = Game.NewFolder();
        using (new Game(data: data))
        {
            UnityEngine.PlayerPrefs.SetInt("BestScore", 321);
            UnityEngine.PlayerPrefs.SetInt("CurrentCoin", 45);
        }
        using (var game = new Game(data: data))
        {
            game.Run("click Start", "frames 60");
            Assert.Contains("LoadingLabel: Loading...", game.Screen);
            game.Run("frames 180");
            Assert.DoesNotContain("Loading...", game.Screen);
            Assert.Equal("Best 321", game.Text("MenuBest"));
            Assert.Equal("45 coin", game.Text("Coins"));
            Assert.Equal("Get Free Coin", game.Text("FreeCoin/Label"));
            Assert.True(game.Printed("Local notification"));
        }
        System.IO.Directory.Delete(data, true);
    }
}
