using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PoliceTests
{
    readonly ITestOutputHelper log;
    public PoliceTests(ITestOutputHelper log) { this.log = log; }

    static Game WithCar(int ucid)
    {
        string data = Game.NewFolder();
        using (new Game(data: data))
        {
            PlayerPrefs.SetInt("car" + ucid, 1);
            PlayerPrefs.SetInt("CurrentUCID", ucid);
        }
        return new Game(data: data).Town();
    }

    [Theory]
    [InlineData(402)]
    [InlineData(305)]
    [InlineData(306)]
    public void Scratch(int ucid)
    {
        using (var game = WithCar(ucid))
        {
            game.NewRun();
            var pm = PlayManager.Instance;
            game.Run("click TouchToStart", "frames 60", "press Skill");
            for (int i = 0; i < 30; i++)
            {
                game.Run("frames 10");
                log.WriteLine(i + " taxi " + pm.player.transform.position + " rot " + pm.player.transform.eulerAngles + " sp " + pm.player.RealSpeed + " v " + pm.player.GetComponent<Rigidbody>().velocity);
            }
        }
    }
}
