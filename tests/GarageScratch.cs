using System;
using UnityEngine;
using Xunit;
public class GarageScratch
{
    [Fact]
    public void Dest()
    {
        using (var game = new Game().Town().NewRun())
        {
            game.Run("click TouchToStart", "frames 200");
            Player taxi = PlayManager.Instance.player;
            Console.WriteLine("DEST " + taxi.passengers[0].destination.name);
        }
    }
}
