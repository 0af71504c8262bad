/*
 * Plays runs through the Game harness and calls MissionManager directly to check the mission
 * rules. These cover which count each mission type tests, that missions advance in order with the
 * index saved, that a random mission follows the 24 fixed ones, the bonus tiers, and how the
 * progress label counts and fails. Until steps the game 10 frames at a time until a condition
 * holds. Check sets currentMissionIndex before asking CheckMissionSuccess, and a success moves the
 * index on.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The missions of a run, its result and bonus, and the rules they rest on.</summary>
public class MissionTests
{
    static MissionManager Missions { get { return MissionManager.Instance; } }

    static void Until(Game game, Func<bool> done, int maxFrames)
    {
        // The condition is checked before each 10-frame step and once more after the loop. For 600
        // that is at most 60 steps, and the message names the limit on failure.
        for (int i = 0; i < maxFrames && !done(); i += 10)
            game.Run("frames 10");
        Assert.True(done(), "not reached in " + maxFrames + " frames");
    }

    static int Coins() { return PlayerPrefs.GetInt("CurrentCoin", 0); }

    /// <summary>The mission at index, checked once with the run's numbers; the index is put back.</summary>
    static bool Check(int index, int score = 0, int coin = 0, int passengers = 0, int kill = 0, int lost = 0, int combo = 0, int fuel = 0)
    {
        Missions.currentMissionIndex = index;
        // The arguments follow CheckMissionSuccess's order: score, coin, passengers, kill, lost,
        // combo, fuel.
        return Missions.CheckMissionSuccess(score, coin, passengers, kill, lost, combo, fuel);
    }

    [Fact]
    public void DeliveryReachesTheFirstMissionAndItsBonus()
    {
        // The data folder is made here rather than by Game, so it outlives the first Game and the
        // second start reads the saved mission index.
        string data = Game.NewFolder();
        using (var game = new Game(data: data).Town().NewRun())
        {
            Assert.Equal("MISSION: Take more than 1 passengers.", game.Text("Mission"));
            game.Run("click TouchToStart");
            Player taxi = PlayManager.Instance.player;
            // Waits until the taxi has picked up one passenger.
            Until(game, () => taxi.passengers.Count == 1, 600);
            Person p = taxi.passengers[0];
            game.Run("press Up");
            // Up is held until the gap along z to the passenger's destination falls below half of
            // RealSpeed. Then it is released and the arrival awaited.
            Until(game, () => p.destination.transform.position.z - taxi.transform.position.z < taxi.RealSpeed * 0.5f, 1200);
            game.Run("release Up");
            Until(game, () => p.state == Person.PERSON_STATE.ARRIVED, 600);
            // During the run the label already shows the count reached, (1/1), and SUCCESS.
            Assert.Equal("MISSION: Take more than 1 passengers. (1/1) SUCCESS", game.Text("Mission"));

            // turn left off the ground into the water
            game.Run("press LR 0 0", "press Up", "frames 60", "release LR");
            Until(game, () => game.Text("GameOver") == "WASTED", 900);
            Assert.Equal("MISSION: Take more than 1 passengers.", game.Text("ResultMission"));
            Assert.Equal("SUCCESS", game.Text("MissionSuccess"));
            // SUCCESS on the result screen fades in: its alpha starts below 1 and reaches 1 within
            // 40 more frames.
            Assert.True(game.Get<UILabel>("MissionSuccess").alpha < 1f);
            game.Run("frames 40");
            Assert.Equal(1f, game.Get<UILabel>("MissionSuccess").alpha);

            int before = Coins();
            game.Run("click MissionBonus", "frames 2");
            int bonus = Coins() - before;
            // Mission 0 pays a bonus of 500 to 999 coins. The message shows the amount in a yellow
            // color tag, and the button hides after one use.
            Assert.InRange(bonus, 500, 999);
            Assert.Equal("Get [FFFF00]" + bonus + "[-] coins", game.Text("DialogManager/Message"));
            Assert.False(Find("MissionBonus").activeInHierarchy);

            game.Run("click Home", "frames 30");
            game.NewRun();
            Assert.Equal("MISSION: Get more than score 50.", game.Text("Mission"));
        }
        // the progress survives a restart of the program
        using (var game = new Game(data: data).Town().NewRun())
            Assert.Equal("MISSION: Get more than score 50.", game.Text("Mission"));
        // Game did not make this folder and so does not delete it, which leaves the cleanup to
        // this test.
        System.IO.Directory.Delete(data, true);
    }

    static GameObject Find(string name) { return TaxiHost.Session.Find(name); }

    [Fact]
    public void EachMissionTypeChecksItsOwnCount()
    {
        using (var game = new Game().Town())
        {
            // index: 0 passengers 1, 1 score 50, 2 coin 10, 3 combo 3, 5 fuel 3, 6 no kill, 7 kill 2, 14 no lost
            Assert.False(Check(0, passengers: 0, score: 999, coin: 999));
            Assert.True(Check(0, passengers: 1));
            Assert.False(Check(1, score: 49, coin: 999));
            Assert.True(Check(1, score: 50));
            Assert.False(Check(2, coin: 9, score: 999));
            Assert.True(Check(2, coin: 10));
            Assert.False(Check(3, combo: 2, passengers: 9));
            Assert.True(Check(3, combo: 3));
            Assert.False(Check(5, fuel: 2, kill: 9));
            Assert.True(Check(5, fuel: 3));
            Assert.False(Check(6, kill: 1));
            // The no-kill and no-lost missions pass on a zero in their own count, whatever the
            // others are.
            Assert.True(Check(6, kill: 0, lost: 3));
            Assert.False(Check(7, kill: 1, fuel: 9));
            Assert.True(Check(7, kill: 2));
            Assert.False(Check(14, lost: 1));
            Assert.True(Check(14, lost: 0, kill: 3));
        }
    }

    [Fact]
    public void MissionsGoInOrderAndTheIndexIsSaved()
    {
        using (var game = new Game().Town())
        {
            Missions.currentMissionIndex = 0;
            // Passengers 1 passes mission 0, and the index goes to 1 both in memory and under
            // CurrentMissionIndex.
            Assert.True(Missions.CheckMissionSuccess(0, 0, 1, 0, 0, 0, 0));
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentMissionIndex", 0));
            Assert.Equal("MISSION: Get more than score 50.", Missions.GetCurrentMissionText());
            // a failed run keeps the mission
            Assert.False(Missions.CheckMissionSuccess(49, 0, 0, 0, 0, 0, 0));
            Assert.Equal(1, Missions.currentMissionIndex);
            Assert.True(Missions.CheckMissionSuccess(50, 0, 0, 0, 0, 0, 0));
            Assert.Equal("MISSION: Get more than 10 coins.", Missions.GetCurrentMissionText());
            Assert.Equal(2, PlayerPrefs.GetInt("CurrentMissionIndex", 0));
            // The index is 2, far from the end, so the fixed missions are not complete.
            Assert.False(Missions.IsNewbieMissionComplete);
        }
    }

    [Fact]
    public void AfterTheTwentyFourthEachRunGetsARandomMission()
    {
        using (var game = new Game().Town())
        {
            // the last mission: do not lose a passenger
            Assert.True(Check(23));
            Assert.Equal(23, Missions.currentMissionIndex);
            Assert.True(Missions.IsNewbieMissionComplete);

            Missions.GenerateNewMission();
            Mission before = Missions.GetCurrentMission();
            game.NewRun();
            // Starting a run after the fixed list draws a fresh Mission object, so the one made
            // just before is no longer current.
            Assert.NotSame(before, Missions.GetCurrentMission());
            Assert.Equal(Missions.GetCurrentMissionText(), game.Text("Mission"));

            var seen = new System.Collections.Generic.HashSet<MISSION_TYPE>();
            for (int i = 0; i < 400; i++)
            {
                Missions.GenerateNewMission();
                Mission m = Missions.GetCurrentMission();
                seen.Add(m.type);
                switch (m.type)
                {
                    // Each drawn type must keep its value in its own range, such as 500 to 1999
                    // for score. Types outside the switch carry 0, and 400 draws must show all 8
                    // types.
                    case MISSION_TYPE.OVER_SCORE: Assert.InRange(m.value, 500, 1999); break;
                    case MISSION_TYPE.OVER_COIN: Assert.InRange(m.value, 80, 349); break;
                    case MISSION_TYPE.OVER_PASSENGER: Assert.InRange(m.value, 5, 29); break;
                    case MISSION_TYPE.OVER_KILL: Assert.InRange(m.value, 10, 29); break;
                    case MISSION_TYPE.OVER_COMBO: Assert.InRange(m.value, 10, 24); break;
                    case MISSION_TYPE.OVER_EAT_FUEL: Assert.InRange(m.value, 5, 14); break;
                    default: Assert.Equal(0, m.value); break;
                }
                Assert.StartsWith("MISSION: ", Missions.GetCurrentMissionText());
            }
            Assert.Equal(8, seen.Count);
        }
    }

    [Fact]
    public void MissionBonusTiers()
    {
        using (var game = new Game().Town())
        {
            // At index 3 every bonus is in 500 to 999. At index 4 it falls into three tiers: 5 to
            // 19, 20 to 300, and 500 to 2000.
            Missions.currentMissionIndex = 3;
            for (int i = 0; i < 200; i++)
                Assert.InRange(Missions.GetMissionBonus(), 500, 999);

            Missions.currentMissionIndex = 4;
            int low = 0, mid = 0, high = 0;
            for (int i = 0; i < 4000; i++)
            {
                int b = Missions.GetMissionBonus();
                Assert.InRange(b, 5, 2000);
                if (b < 20) low++;
                else if (b < 500) { Assert.True(b <= 300); mid++; }
                else high++;
            }
            // 70%, 25%, 5% (a draw of the middle tier may truncate to 20: counted there)
            Assert.InRange(low, 2600, 3000);
            Assert.InRange(mid, 850, 1150);
            Assert.InRange(high, 120, 290);
        }
    }

    [Fact]
    public void ProgressCountStopsAtTheTargetAndBrokenMissionsFail()
    {
        using (var game = new Game().Town())
        {
            Missions.currentMissionIndex = 7; // kill 2
            game.NewRun();
            PlayManager pm = PlayManager.Instance;
            // Each call adds one to the count, which stops at the target of 2, so a third call
            // still shows (2/2).
            pm.SetIncreaseMissionCount(1);
            Assert.Equal("MISSION: Kill more than 2 people. (1/2)", game.Text("Mission"));
            pm.SetIncreaseMissionCount(1);
            Assert.Equal("MISSION: Kill more than 2 people. (2/2) SUCCESS", game.Text("Mission"));
            pm.SetIncreaseMissionCount(1);
            Assert.Equal("MISSION: Kill more than 2 people. (2/2) SUCCESS", game.Text("Mission"));

            Missions.currentMissionIndex = 6; // do not kill: a kill breaks it
            // Switching to the no-kill mission mid-run and reporting a kill turns the label to
            // FAIL at once, before the run ends.
            pm.OnPlayerKilledPerson();
            Assert.Equal("MISSION: Do NOT kill anyone. FAIL", game.Text("Mission"));
        }
    }
}
