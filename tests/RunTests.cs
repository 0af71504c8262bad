/*
 * Plays runs from the menu through to the result screen, checking screen texts, prefs and
 * PlayManager state against the rules for fares, time limits, fuel, boarding and the end of a run.
 * Most tests open a Game through Started, which loads the town if needed, begins a new run and
 * taps TouchToStart. The Game is disposed when its using block ends. Until runs single frames
 * until a condition holds, and fails with the frame limit in its message. Deliver and
 * DriveIntoWater chain these waits, so later steps start from a delivered passenger or an ended
 * run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using State = Person.PERSON_STATE;

/// <summary>A run from Play to its result, and the rules they rest on.</summary>
public class RunTests
{
    /// <summary>
    /// These getters read PlayManager.Instance on every use, so after Retry they point at the
    /// current run's player.
    /// </summary>
    static PlayManager PM { get { return PlayManager.Instance; } }
    static Player Taxi { get { return PM.player; } }
    static Vector3 At { get { return Taxi.transform.position; } }

    static Game Started(Game game = null)
    {
        // With no game given, a fresh Game loaded at the town is used. WithPref supplies one whose
        // prefs were set first.
        game = (game ?? new Game().Town()).NewRun();
        game.Run("click TouchToStart");
        return game;
    }

    static Game WithPref(string key, int value)
    {
        var game = new Game();
        // The pref is written after the Game exists and before Town runs, so it is in place when
        // the town and the run start.
        PlayerPrefs.SetInt(key, value);
        return game.Town();
    }

    static GameObject Find(string name) { return TaxiHost.Session.Find(name); }
    static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }
    /// <summary>
    /// Counts every game object with exactly this name. The tests use it to count spawned "(Clone)"
    /// objects.
    /// </summary>
    static int Count(string name) { return EngineHost.AllGameObjects().Count(g => g.name == name); }
    /// <summary>
    /// Parses the first space-separated word, so "12 coin" gives 12. Text without a leading number
    /// throws.
    /// </summary>
    static int Number(string label) { return int.Parse(label.Split(' ')[0]); }

    /// <summary>
    /// The default limit of 3000 frames is 50 s at 60 frames a second.
    /// </summary>
    static void Until(Game game, Func<bool> done, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            game.Run("frames 1");
        Assert.True(done(), "not reached in " + maxFrames + " frames");
    }

    static Person Boarded(Game game, int count = 1)
    {
        // Waits until exactly count passengers ride, then returns the one in that seat, counting
        // from 1.
        Until(game, () => Taxi.passengers.Count == count, 600);
        return Taxi.passengers[count - 1];
    }

    /// <summary>Holds up toward the passenger's destination and lets go so the taxi coasts to a stop there.</summary>
    static Person Deliver(Game game)
    {
        Person p = Boarded(game);
        float z = p.destination.transform.position.z;
        game.Run("press Up");
        // The throttle is let go once the z distance left is under half the speed, so the taxi
        // coasts the rest of the way. At speed 30 it lets go 15 units short. Only z is compared,
        // so the destination must lie straight ahead.
        Until(game, () => z - At.z < Taxi.RealSpeed * 0.5f);
        game.Run("release Up");
        Until(game, () => p.state == State.ARRIVED, 600);
        return p;
    }

    /// <summary>Steers left until heading west, then drives off the ground's left edge.</summary>
    static void DriveIntoWater(Game game)
    {
        game.Run("press Up", "press LR 100 300");
        // Full throttle while steering left, until forward.x is under -0.9, which is within about
        // 26 degrees of west. The taxi then drives straight until the run reaches its result.
        Until(game, () => Taxi.transform.forward.x < -0.9f);
        game.Run("release LR");
        Until(game, () => PM.State == GAME_STATE.RESULT);
    }

    [Fact]
    public void FirstRunReadsTheTutorialAndPutsFuelOnItemSpots()
    {
        using (var game = new Game().Town())
        {
            game.Run("click Play", "frames 30");
            Assert.Equal("Tutorial", game.Text("TutorialTitle"));
            foreach (int page in new[] { 1, 2, 3 })
            {
                Assert.Equal(SB.GET("tutorial" + page), game.Text("TutorialText"));
                game.Run("click TutorialNext");
            }
            // After the third Next the panel is hidden, and the run waits for the start tap with
            // full fuel and no coins.
            Assert.False(Find("TutorialPanel").activeInHierarchy);
            Assert.Equal("Touch to Start", game.Text("TouchToStart"));
            Assert.Equal("MISSION: Take more than 1 passengers.", game.Text("Mission"));
            Assert.Equal("100%", game.Text("FuelLabel"));
            Assert.Equal("0 coin", game.Text("GamePanel/Coin"));
            Assert.Equal(28, Object.FindObjectsOfType<Person>().Length);
            // 10 to 15 traffic cars exist, each standing exactly on one of its own path points.
            Assert.InRange(Object.FindObjectsOfType<AICar>().Length, 10, 15);
            foreach (AICar car in Object.FindObjectsOfType<AICar>())
                Assert.Contains(car.path.GetPathPoints(false), w => w == car.transform.position);
            var spots = PM.itemGenPositions.Select(s => s.transform.position);
            Assert.Contains(Tagged("Fuel").Single().transform.position, spots);
            // After 2340 frames (39 s) there is still one fuel item. By 3600 frames (60 s) a
            // second stands on an item spot, which fits the 40 to 60 s gap of cars without the
            // fuel skill.
            game.Run("frames 2340");
            Assert.Single(Tagged("Fuel"));
            game.Run("frames 1260");
            Assert.Equal(2, Tagged("Fuel").Select(f => f.transform.position).Intersect(spots).Count());
        }
    }

    [Fact]
    public void TouchToStartPlaysWavesAndDrivesTheTraffic()
    {
        using (var game = new Game().Town().NewRun())
        {
            AICar car = Object.FindObjectsOfType<AICar>().First();
            Vector3 from = car.transform.position;
            game.Run("frames 60");
            // Traffic stays still until the start tap.
            Assert.Equal(from, car.transform.position);
            game.Run("click TouchToStart", "frames 60", "click TouchToStart");
            Assert.Single(EngineHost.Printed, l => l == "[Analytics] start_game");   // hidden: no second tap
            Assert.DoesNotContain("Touch to Start", game.Screen);
            // In the 60 frames after the tap, a traffic car covers 10 to 15.5 units.
            Assert.InRange(Vector3.Distance(from, car.transform.position), 10f, 15.5f);
            // At least one person is in the Idle_Wave state.
            Assert.Contains(Object.FindObjectsOfType<Person>(), p => p.GetComponentInChildren<Animator>().CurrentState == "Idle_Wave");
        }
    }

    [Fact]
    public void UpDownSteerWheelsAndTheCamera()
    {
        using (var game = Started())
        {
            TargetCamera cam = PM.targetCamera;
            game.Run("frames 60");
            // the building behind the start (z -22..-16) pulls the camera in front of it
            Assert.InRange(cam.transform.position.z, -16.1f, -10f);
            // The Camera button changes the view. After 120 frames the field of view is 50 and the
            // height lies between 6 and 8.
            game.Run("click Camera", "frames 120");
            Assert.Equal(50f, cam.myCamera.fieldOfView);
            Assert.InRange(cam.transform.position.y, 6f, 8f);

            Transform wheel = Taxi.GetComponentInChildren<Wheel>().transform;
            Quaternion still = wheel.localRotation;
            game.Run("press Up", "frames 60");
            Assert.True(Taxi.RealSpeed > 10f && At.z > 5f);
            Assert.NotEqual(still, wheel.localRotation);
            // A touch at x 100 steers left and one at x 300 steers right, as the forward.x checks
            // show.
            game.Run("press LR 100 300", "frames 30");
            Assert.True(Taxi.transform.forward.x < -0.1f, "steers left");
            game.Run("release LR", "press LR 300 300", "frames 60");
            Assert.True(Taxi.transform.forward.x > 0f, "steers right");
            // 120 frames after letting go, speed is exactly 0. Down from rest then gives a
            // negative speed.
            game.Run("release LR", "release Up", "frames 120");
            Assert.Equal(0f, Taxi.RealSpeed);
            game.Run("press Down", "frames 30");
            Assert.True(Taxi.RealSpeed < 0f);
        }
    }

    [Fact]
    public void APassengerNearTheStartBoards()
    {
        using (var game = Started())
        {
            Person p = Boarded(game);
            string place = SB.GET(p.destination.name);
            game.Run("frames 2");
            // The face texture name pads modelIndex to two digits, so index 3 reads person03_face.
            Assert.Equal("person" + p.modelIndex.ToString("00") + "_face", game.Get<UITexture>("Passenger1").mainTexture.name);
            Assert.Equal(place, game.Text("Passenger1/Destination"));
            Assert.NotEmpty(game.Text("LeftTime"));
            // The distance shown is 1.5 times the world distance, rounded to whole metres, so 40
            // units read 60m.
            Assert.Equal(place + "\n" + (Vector3.Distance(At, p.destination.transform.position) * 1.5f).ToString("0") + "m", game.Text("ArrowDistance"));
            Assert.NotNull(p.destination.transform.Find("DestinationEffect(Clone)"));
            Assert.True(p.transform.Find("stars/star1").gameObject.activeSelf);
        }
    }

    [Fact]
    public void StoppingAtTheDestinationPaysAndDropsFuel()
    {
        using (var game = Started())
        {
            Person p = Deliver(game);
            // Player.Arrive's fare for this trip (a Yellow Cab and a level-1 passenger add no bonus)
            Vector3 to = p.destination.transform.position;
            float trip = Vector3.Distance(p.boardingPos, At), off = Vector3.Distance(At, to);
            // left is the limit without doubling, 0.12 s per unit from the boarding spot to the
            // destination, minus the seconds since boarding.
            float left = Vector3.Distance(p.boardingPos, to) * 0.12f - (Time.time - p.boardStartingTime);
            // TIME needs over 5 s left, CORRENT_GETOFF needs a stop within 5 units, and any other
            // want needs no bumps.
            bool met = p.wantType == PERSON_WANT_TYPE.TIME ? left > 5f : p.wantType == PERSON_WANT_TYPE.CORRENT_GETOFF ? off < 5f : p.collisionCounter == 0;
            // coins: 1 per 20 units driven, x1.5 when the want is met
            int coin = (int)((int)(trip / 20f) * (met ? 1.5f : 1f));
            // score: trip/10 x time left x (2 - 0.0555 x distance off), at least 50, x0.12, then +5% a combo step
            int score = (int)(Math.Max(50, (int)(trip * 0.1f * left * (2f - 0.0555f * off))) * 0.12f);
            score += (int)(score * PM.Combo * 0.05f);
            Assert.Equal("[FFFF00]+" + coin + " coin[-]\n+" + score + " score", game.Text("Earned"));
            Assert.StartsWith("Combo 1", game.Text("Combo"));
            Assert.True(Vector3.Angle(p.transform.forward, to - p.transform.position) < 1f, "jumps out toward the destination");
            // After 300 frames the counters show the totals, and the prefs keyed by the person's
            // UPID hold this fare. The person is destroyed and replaced, leaving 28.
            game.Run("frames 300");
            Assert.Equal(coin + " coin", game.Text("GamePanel/Coin"));
            Assert.Equal(score.ToString(), game.Text("Score"));
            Assert.Equal(coin, PlayerPrefs.GetInt(p.UPID + "earnedCoin"));
            Assert.Equal(score, PlayerPrefs.GetInt(p.UPID + "Exp"));
            Assert.True(p == null, "the person is gone");
            Assert.Equal(28, Object.FindObjectsOfType<Person>().Length);

            // the dropped fuel came down to 1.5 and can be picked up: +5
            var drop = Tagged("GenFuel").Single();
            Assert.Equal(1.5f, drop.transform.position.y);
            float fuel = Taxi.CurrentFuel;
            // Moving the taxi onto the drop collects it within two frames. The range below 5
            // allows for the fuel burnt in those frames.
            Taxi.transform.position = new Vector3(drop.transform.position.x, At.y, drop.transform.position.z);
            game.Run("frames 2");
            Assert.InRange(Taxi.CurrentFuel - fuel, 4.9f, 5f);
            Assert.Empty(Tagged("GenFuel"));
        }
    }

    [Fact]
    public void ThePassengerLeavesWhenTheTimerRunsOut()
    {
        using (var game = Started())
        {
            Deliver(game);
            Person q = Boarded(game);
            game.Run("frames 2");
            // combo 1 cuts the limit by 2.5%
            float limit = Vector3.Distance(q.boardingPos, q.destination.transform.position) * 0.12f * 2f * 0.975f;
            Assert.InRange(int.Parse(game.Text("LeftTime")), (int)limit - 1, (int)limit);
            int frame = Time.frameCount;
            Until(game, () => q.state == State.ARRIVED, 6000);
            Assert.InRange(Time.frameCount - frame, limit * 60 - 5, limit * 60 + 5);
            // Losing the passenger counts it as lost, resets the combo to 0 and clears the timer
            // and the destination slot.
            Assert.Equal(1, PM.lostPassengerCount);
            Assert.Equal("Combo 0", game.Text("Combo"));
            Assert.DoesNotContain("LeftTime", game.Screen);
            Assert.Equal("", game.Text("Passenger1/Destination"));
        }
    }

    [Fact]
    public void FuelDrainsAndItemsFillUpToTheTank()
    {
        using (var game = Started())
        {
            game.Run("press Up");
            // Driving ahead picks up the start fuel. Because the tank is full, it stays within
            // 100.
            Until(game, () => Tagged("Fuel").Length == 0, 600);
            Assert.InRange(Taxi.CurrentFuel, 99.9f, 100f);
            Assert.DoesNotContain(true, PM.itemGenChecker);
            game.Run("release Up", "frames 1");
            float fuel = Taxi.CurrentFuel;
            // 600 idle frames (10 s) burn 12, which is 1.2 a second.
            game.Run("frames 600");
            Assert.InRange(Taxi.CurrentFuel, fuel - 12.05f, fuel - 11.95f);
            float left = Taxi.CurrentFuel / 100f;
            // The label truncates to whole percent and the bar fill is fuel/100. The needle runs
            // from 60 degrees when empty to -60 when full, so at 50% it sits at 0.
            Assert.Equal((int)(left * 100) + "%", game.Text("FuelLabel"));
            Assert.Equal(left, PM.fuelBar.fillAmount);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -120f * left + 60f), PM.fuelNeedle.transform.localRotation) < 0.1f);
        }
    }

    [Fact]
    public void RunningDryWarnsAt30And10PercentThenEndsTheRun()
    {
        using (var game = Started())
        {
            // A delivery comes first, so the result has a score and coins to carry over.
            Deliver(game);
            game.Run("frames 120");
            string score = game.Text("Score"), coin = Number(game.Text("GamePanel/Coin")).ToString();
            GameObject warning = Find("FuelWarning");
            foreach (int percent in new[] { 30, 10 })
            {
                // At 1.2 a second, the 65 from about 95 down to 30 take about 3250 frames, within
                // the 4000 allowed. Each warning appears within 0.1 below its mark with a red bar,
                // and is hidden 121 frames later.
                Until(game, () => warning.activeSelf, 4000);
                Assert.InRange(Taxi.CurrentFuel, percent - 0.1f, percent);
                Assert.Equal("FUEL " + percent + "%", game.Text("FuelWarning"));
                Assert.Equal(Color.red, PM.fuelBar.color);
                game.Run("frames 121");
                Assert.False(warning.activeSelf);
            }
            // The last 10 lasts about 500 frames at that rate, within the 1300 allowed.
            Until(game, () => PM.State == GAME_STATE.RESULT, 1300);
            Assert.Equal("FUEL SHORTAGE", game.Text("GameOver"));
            Assert.StartsWith(score + "\n" + coin + "\n1\n", game.Text("ResultValues"));
            // The result saves the run's score as BestScore and its coins as CurrentCoin, and
            // marks the new record.
            Assert.True(Find("NewRecord").activeInHierarchy);
            Assert.Equal("SUCCESS", game.Text("MissionSuccess"));
            Assert.Equal(score, PlayerPrefs.GetInt("BestScore").ToString());
            Assert.Equal(coin + " coin", game.Text("Coins"));
            Assert.Equal(coin, PlayerPrefs.GetInt("CurrentCoin").ToString());
        }
    }

    [Fact]
    public void DrivingOffTheSideEndsWasted()
    {
        using (var game = Started())
        {
            DriveIntoWater(game);
            Assert.Equal("WASTED", game.Text("GameOver"));
            // The run ends with the taxi in the water beyond x -30, with 40 water cubes spawned
            // and the game panel hidden.
            Assert.True(Taxi.FallIntoWater && At.x < -30f);
            Assert.Equal(40, Count("WaterCube(Clone)"));
            Assert.False(Find("GamePanel").activeInHierarchy);
        }
    }

    [Fact]
    public void PauseStopsTimeAndResumeGoesOn()
    {
        using (var game = Started())
        {
            // While paused for 120 frames, position and fuel stay exactly the same and the music
            // stops. Both move on again after Resume.
            game.Run("frames 120", "press Up", "frames 30", "click Pause");
            Vector3 where = At;
            float fuel = Taxi.CurrentFuel;
            game.Run("frames 120");
            Assert.True(where == At && fuel == Taxi.CurrentFuel);
            Assert.Contains("PauseMenu/Resume/Label: Resume", game.Screen);
            Assert.False(SoundManager.Instance.bgmSource.isPlaying);
            game.Run("click Resume", "frames 30");
            Assert.DoesNotContain("PauseMenu", game.Screen);
            Assert.True(SoundManager.Instance.bgmSource.isPlaying);
            Assert.True(At.z > where.z && Taxi.CurrentFuel < fuel);
        }
    }

    [Fact]
    public void CountersRollUpThenRetryAndHome()
    {
        using (var game = Started())
        {
            Deliver(game);
            // Earned reads "[FFFF00]+c coin[-]\n+s score". Splitting on '+' leaves "s score" as
            // the third piece, so Number yields the score.
            int score = Number(game.Text("Earned").Split('+')[2]);
            game.Run("frames 1");
            // The score rolls up. One frame later it lies strictly between 0 and the total, and it
            // reaches the total within 60 frames.
            Assert.InRange(int.Parse(game.Text("Score")), 1, score - 1);
            game.Run("frames 60");
            Assert.Equal(score.ToString(), game.Text("Score"));
            int coin = Number(game.Text("GamePanel/Coin"));
            DriveIntoWater(game);

            GameObject cone = Find("TrafficCone");
            cone.transform.position += Vector3.right * 5f;
            game.Run("click Retry", "frames 30");
            // Retry puts the moved cone back at its place and starts a fresh run with no coins and
            // no tutorial.
            Assert.Equal(new Vector3(-12, 0.5f, 50), cone.transform.position);
            Assert.Equal("Touch to Start", game.Text("TouchToStart"));
            Assert.Equal("0 coin", game.Text("GamePanel/Coin"));
            Assert.False(Find("TutorialPanel").activeInHierarchy);

            game.Run("click TouchToStart");
            DriveIntoWater(game);
            game.Run("click Home", "frames 30");
            // Home shows the first run's score as the best and its coins as the total, because the
            // second run earned nothing.
            Assert.Equal("Best " + score, game.Text("MenuBest"));
            Assert.Equal(coin + " coin", game.Text("Coins"));
        }
    }

    [Fact]
    public void FareOfArriveByWantTypeMetAndMissed()
    {
        using (var game = Started())
        {
            // 200 units from boarding pay 10 coins, x1.5 when the want type is met (Yellow Cab: no bonus)
            var cases = new[] {
                (PERSON_WANT_TYPE.TIME, 0, true, 2f, 10), (PERSON_WANT_TYPE.TIME, 0, false, 2f, 15),
                (PERSON_WANT_TYPE.CORRENT_GETOFF, 0, false, 2f, 15), (PERSON_WANT_TYPE.CORRENT_GETOFF, 0, false, 10f, 10),
                (PERSON_WANT_TYPE.DO_NOT_COLLISION, 0, false, 2f, 15), (PERSON_WANT_TYPE.DO_NOT_COLLISION, 1, false, 2f, 10) };
            // With the trip set to 200 units, (int)(200 / 20) gives 10 coins, or 15 when the want
            // is met. A late case idles until 4.5 s of the undoubled limit remain, short of the 5
            // s TIME needs. off puts the stop 2 or 10 units past the destination, against
            // CORRENT_GETOFF's 5-unit rule.
            foreach (var (want, bumps, late, off, coin) in cases)
            {
                Person p = Boarded(game);
                p.wantType = want;
                p.collisionCounter = bumps;
                Vector3 to = p.destination.transform.position;
                if (late)   // under 5 s of the real time left
                    game.Run("frames " + (int)((Vector3.Distance(p.boardingPos, to) * 0.12f - 4.5f) * 60));
                Vector3 stop = new Vector3(to.x, At.y, to.z + off);
                // Moving boardingPos after boarding fixes the trip length at exactly 200, whatever
                // road was driven.
                p.boardingPos = stop - Vector3.forward * 200f;
                int perfect = Count("PerfectEffect(Clone)");
                Taxi.transform.position = stop;
                // The taxi is placed on the stop, and the arrival must follow within 5 frames.
                Until(game, () => p.state == State.ARRIVED, 5);
                Assert.StartsWith("[FFFF00]+" + coin + " coin", game.Text("Earned"));
                // One PerfectEffect spawns with each 15-coin fare and none with a 10-coin fare.
                Assert.Equal(perfect + (coin == 15 ? 1 : 0), Count("PerfectEffect(Clone)"));
            }
        }
    }

    [Fact]
    public void TimeLimitIsDoubledUntilTheNewbieMissionsEnd()
    {
        foreach (int done in new[] { 0, 1 })
            using (var game = Started(WithPref("IsNewbieMissionComplete", done)))
            {
                Person p = Boarded(game);
                game.Run("frames 2");
                // done 0 doubles the limit and done 1 keeps it single. For example, 100 units give
                // 24 s or 12 s.
                float limit = Vector3.Distance(p.boardingPos, p.destination.transform.position) * 0.12f * (2 - done);
                Assert.InRange(int.Parse(game.Text("LeftTime")), (int)limit - 1, (int)limit);
            }
    }

    [Fact]
    public void BoardingOnlyWhenSlowAndNotFull()
    {
        using (var game = WithPref("CurrentUCID", 107).NewRun())   // Rubbish Truck: two seats
        {
            game.Run("press Up", "click TouchToStart");
            bool passedClose = false;
            int seated = -1;
            // Only frames at speed 20 or more are checked. The seat count is fixed at the first
            // such frame and must not change while the taxi rides fast.
            while (At.z < 50f)
            {
                game.Run("frames 1");
                if (Taxi.RealSpeed < 20f)
                    continue;
                if (seated < 0)
                    seated = Taxi.passengers.Count;
                // A person counts as close when they are in a state before BOARDING, within 5
                // units, and a seat is still free. This proves the fast taxi did pass someone who
                // could have boarded.
                passedClose |= seated < 2 && PM.GetPeople().Any(q => q != null && q.state < State.BOARDING && Vector3.Distance(q.transform.position, At) < 5f);
                Assert.Equal(seated, Taxi.passengers.Count);
            }
            Assert.True(passedClose, "a person stood within 5 units of the fast taxi");
            game.Run("release Up");
            // After slowing, a second person boards.
            Person second = Boarded(game, 2);
            game.Run("frames 120");
            // 120 frames later there are still two riders, the third slot is hidden and no one is
            // left in FOUND_TAXI, so no one waits on the full taxi.
            Assert.Equal(2, Taxi.passengers.Count);
            Assert.Equal(SB.GET(second.destination.name), game.Text("Passenger2/Destination"));
            Assert.False(Find("Passenger3").activeSelf);
            Assert.DoesNotContain(PM.GetPeople(), q => q != null && q.state == State.FOUND_TAXI);
        }
    }
}
