/*
 * Drives scripted runs through the Game harness and checks PlayManager and Player state for kills,
 * police chases, arrests and car skills. Every test starts from NewRun, which writes the chosen
 * car into the prefs of a fresh data folder before the town loads, so each run begins with a known
 * car. Helpers steer with harness command strings such as press, release, click and frames. Until
 * polls one frame at a time and fails the test when its condition is still false at the frame
 * limit. The static shortcuts read PlayManager.Instance on every use, so they follow the current
 * run's objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Kills, police and car skills, on the town of seed 1 (people stand at x 3, z 37, 65, 93...).</summary>
public class PoliceTests
{
    /// <summary>
    /// Car ids passed to NewRun as UCIDs. NewRun asserts that PlayManager picked the same id, so a
    /// wrong id fails at setup and not later in the skill checks.
    /// </summary>
    const int YellowCab = 101, Ambulance = 206, Attacker = 305, Turner = 306, Tank = 401, ClassicX = 402, FuelTruck = 404;
    const Person.PERSON_STATE Dead = Person.PERSON_STATE.DEAD;

    static PlayManager PM => PlayManager.Instance;
    static Player Car => PM.player;
    static Transform Taxi => PM.player.transform;
    static GameObject Find(string name) => TaxiHost.Session.Find(name);
    /// <summary>
    /// Reads the fill of the cloned gauge under the game panel. The tank test treats it as the
    /// police car's life on a 0..1 scale, so a drop of 0.025 stands for 2.5 life.
    /// </summary>
    static float Gauge(Game game) => game.Get<UITexture>("Gauge(Clone)/gauge").fillAmount;

    /// <summary>A run with the car unlocked and chosen in the saved prefs.</summary>
    static Game NewRun(int ucid)
    {
        // The prefs are written inside a first Game on the new data folder, which is disposed
        // before a second Game on the same folder loads the town. The run then starts with
        // "car"+ucid set to 1 and that car chosen.
        string data = Game.NewFolder();
        using (new Game(data: data))
        {
            PlayerPrefs.SetInt("car" + ucid, 1);
            PlayerPrefs.SetInt("CurrentUCID", ucid);
        }
        var game = new Game(data: data).Town().NewRun();
        Assert.Equal(ucid, PM.CurrentCarData.UCID);
        return game;
    }

    /// <summary>
    /// Checks done before each frame and runs one frame while it is false, for at most maxFrames
    /// frames. The final assert checks it again, so a condition that is never met fails here and
    /// not in later asserts. With maxFrames 0 only the assert runs.
    /// </summary>
    static void Until(Game game, System.Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            game.Run("frames 1");
        Assert.True(done());
    }

    /// <summary>
    /// Finds the one person whose x plus z distance from the point is under 0.5. Single throws when
    /// no one or more than one person stands there, so the lookup fails if an earlier step moved
    /// that person.
    /// </summary>
    static Person PersonAt(float x, float z) =>
        Object.FindObjectsOfType<Person>().Single(p => Mathf.Abs(p.transform.position.x - x) + Mathf.Abs(p.transform.position.z - z) < 0.5f);

    /// <summary>
    /// Puts the taxi in the x 3 column where people stand and keeps its height. The identity
    /// rotation faces it toward larger z, the direction the shot helpers drive in.
    /// </summary>
    static void PutTaxiAt(float z)
    {
        Taxi.position = new Vector3(3f, Taxi.position.y, z);
        Taxi.rotation = Quaternion.identity;
    }

    /// <summary>Drives off north, swerves right over the person at z 37 and stops.</summary>
    static Person RunOver(Game game)
    {
        // The victim is looked up before driving, while it still stands at its spot.
        Person victim = PersonAt(3, 37);
        // 105 frames of throttle north, 30 frames steering right, 30 frames straight, then the
        // throttle is let go. The Dead assert below fails if this path no longer crosses the
        // person.
        game.Run("click TouchToStart", "press Up", "frames 105", "press LR 300 100", "frames 30", "release LR", "frames 30", "release Up");
        Assert.Equal(Dead, victim.state);
        return victim;
    }

    /// <summary>Over speed 25 (no one boards then) the taxi is put short of the person at z 37.</summary>
    static Person HitAtSpeed(Game game)
    {
        Person person = PersonAt(3, 37);
        game.Run("click TouchToStart", "press Up");
        // Throttle is held until real speed passes 25, a speed at which no one boards. Only then
        // is the taxi moved 9 units short of the person at z 37, so the hit happens at that speed.
        Until(game, () => Car.RealSpeed > 25f, 300);
        PutTaxiAt(28f);
        game.Run("frames 30", "release Up");
        // A position past z 40 shows the taxi drove through the person and did not stop at them.
        Assert.True(Taxi.position.z > 40f);
        return person;
    }

    static PoliceCar WaitForPolice(Game game)
    {
        // Police must appear within 90 frames of the kill that calls them.
        Until(game, () => PM.policeCars.Count > 0, 90);
        game.Run("frames 1");   // Start: the gauge
        return PM.policeCars[0];
    }

    [Fact]
    public void RunningOverAPersonKillsThemAndTrafficKillsToo()
    {
        using (var game = NewRun(YellowCab))
        {
            Person byTraffic = PersonAt(140, 151);   // stands on a traffic loop
            Person victim = RunOver(game);
            Assert.True(victim.GetComponentInChildren<Animator>().GetBool("Death_b"));
            Assert.Equal(1, PM.killCount);
            Assert.Equal(1, PlayerPrefs.GetInt(victim.UPID + "killCount", 0));
            // The kill effect's target is the victim object, which ties the effect to this kill.
            Assert.Same(victim.gameObject, Find("PersonKillEffect(Clone)").GetComponent<Show3DEffect>().target);

            Until(game, () => byTraffic.state == Dead, 600);
            Assert.Equal(1, PM.killCount);   // only the taxi's kills count
            game.Run("frames 300");
            Assert.True(victim == null);   // gone 5 s after death, a new person in its place
            // The town is back to 28 people, the same count RunTests finds at the start of a run.
            Assert.Equal(28, Object.FindObjectsOfType<Person>().Length);
        }
    }

    [Fact]
    public void PoliceComesFromTheFarthestSpotChasesAndArrests()
    {
        using (var game = NewRun(YellowCab))
        {
            RunOver(game);
            // No police car exists in the frame the kill is confirmed. WaitForPolice then gives it
            // up to 90 frames to appear.
            Assert.Empty(PM.policeCars);
            PoliceCar police = WaitForPolice(game);
            Assert.True(Vector3.Distance(police.transform.position, new Vector3(20, -0.2f, -20)) < 1f);   // farthest PoliceGen
            Assert.Same(Taxi, police.GetComponent<AIFollow>().target);
            // The distance to the taxi must shrink by more than 15 units over 120 frames, which
            // shows the police car is following and not just standing.
            float far = Vector3.Distance(police.transform.position, Taxi.position);
            game.Run("frames 120");
            Assert.True(Vector3.Distance(police.transform.position, Taxi.position) < far - 15f);
            string screen = game.Screen;
            // The screen dump lists each shown widget by path. The police gauge is matched by its
            // exact printed fill.
            Assert.Contains("GamePanel/PoliceWarning [texture", screen);
            Assert.Contains("GamePanel/ArrestGaugeRoot/ArrestGauge [texture", screen);
            Assert.Contains("GamePanel/Gauge(Clone)/gauge [no texture fill 0.95]", screen);
            Assert.Contains("View: police car ", screen);

            // 60 frames after the taxi counts as near the police, the arrest gauge must be partly
            // drawn, neither empty nor full.
            Until(game, () => Car.isNearbyPolice, 300);
            game.Run("frames 60");
            Assert.InRange(game.Get<UITexture>("ArrestGauge").fillAmount, 0.01f, 0.99f);
            // With no input the arrest completes. The run ends with the ARRESTED title, and the
            // last result value is 1.
            Until(game, () => PM.State == GAME_STATE.RESULT, 300);
            Assert.Equal("ARRESTED", game.Text("GameOver"));
            Assert.EndsWith("\n1\n", game.Text("ResultValues"));
        }
    }

    [Theory]
    [InlineData(ClassicX)]
    [InlineData(Attacker)]
    [InlineData(Turner)]
    [InlineData(FuelTruck)]
    public void SkillButtonUsesTheCarsSkill(int ucid)
    {
        using (var game = NewRun(ucid))
        {
            CAR_SKILL skill = PM.CurrentCarData.skill;
            // The skill button is hidden only for the fuel skill. The dash case skips the start
            // tap because HitAtSpeed taps TouchToStart itself.
            Assert.Equal(skill != CAR_SKILL.FUEL, Find("Skill").activeInHierarchy);
            if (skill != CAR_SKILL.DASH)
                game.Run("click TouchToStart", "frames 30");
            // This position, taken after 30 idle frames of the started run, is the reference for
            // the jump and turn checks.
            Vector3 start = Taxi.position;
            switch (skill)
            {
                case CAR_SKILL.JUMP:
                    game.Run("press Skill", "frames 60");
                    // After 60 frames the taxi is higher than 5 and more than 1 unit ahead, so the
                    // jump carries it both up and forward.
                    Assert.True(Taxi.position.y > 5f && Taxi.position.z > start.z + 1f);
                    Until(game, () => Taxi.position.y < start.y + 0.01f, 420);   // lands again
                    break;
                case CAR_SKILL.DASH:
                    // a police car and a traffic car straight ahead are knocked away by the dashing taxi
                    HitAtSpeed(game);
                    PoliceCar police = WaitForPolice(game);
                    // Both cars are moved into the taxi's path only after the police car exists,
                    // so the dash meets them within its 20 frames.
                    AICar traffic = PM.GetAiCars()[0];
                    start = Taxi.position;
                    police.transform.position = start + Taxi.forward * 12f;
                    traffic.transform.position = start + Taxi.forward * 7f - Taxi.right * 2f;   // drives east across
                    game.Run("press Skill", "frames 20");
                    // Dot products with Taxi.forward measure motion along the taxi's heading. The
                    // taxi covers over 8 units, and both cars are pushed forward, the police car
                    // faster than 5 and the traffic car faster than 1.
                    Assert.True(Vector3.Dot(Taxi.position - start, Taxi.forward) > 8f);
                    Assert.True(Vector3.Dot(police.GetComponent<Rigidbody>().velocity, Taxi.forward) > 5f);
                    Assert.True(Vector3.Dot(traffic.GetComponent<Rigidbody>().velocity, Taxi.forward) > 1f);
                    game.Run("frames 240");   // friction: the taxi stands again
                    // Two positions sampled 30 frames apart must lie within 0.001 of each other,
                    // which means the taxi is at rest.
                    start = Taxi.position;
                    game.Run("frames 30");
                    Assert.InRange(Vector3.Distance(start, Taxi.position), 0f, 0.001f);
                    break;
                case CAR_SKILL.TURN:
                    game.Run("press Skill", "frames 30");
                    // The turn reaches 90 degrees after 30 frames and 180 after 70, with the
                    // position unchanged, so the taxi turns on the spot.
                    Assert.Equal(90f, Taxi.eulerAngles.y, 0);
                    game.Run("frames 40");
                    Assert.Equal(180f, Taxi.eulerAngles.y, 0);
                    Assert.Equal(start, Taxi.position);
                    break;
                case CAR_SKILL.FUEL:
                    // the first item comes at once, the next within 30 s (40-60 s for other cars)
                    Assert.Single(Object.FindObjectsOfType<Item>());
                    // 1800 frames are 30 s at the 60 frames a second the other tests use.
                    Until(game, () => Object.FindObjectsOfType<Item>().Length == 2, 1800);
                    break;
            }
        }
    }

    [Fact]
    public void TankMissileDamagesPoliceByDistanceWrecksCarsKillsPeople()
    {
        using (var game = NewRun(Tank))
        {
            RunOver(game);
            PoliceCar police = WaitForPolice(game);
            float before = Gauge(game);
            game.Run("frames 60");
            Assert.Equal(before - 0.025f, Gauge(game), 3);   // life drains 2.5 a second

            // The turret check waits until the police car is within 10 units. The angle is
            // measured flat, with y zeroed, and must be under 10 degrees.
            Until(game, () => Vector3.Distance(police.transform.position, Taxi.position) < 10f, 600);
            Transform turret = Object.FindObjectOfType<TankTurret>().transform;
            Vector3 toPolice = police.transform.position - turret.position;
            toPolice.y = 0;
            Assert.True(Vector3.Angle(turret.forward, toPolice) < 10f);   // tracks police within 30

            AICar car = PM.GetAiCars()[0];   // a traffic car beside the police car
            // Puts the traffic car 2 units from the police car toward the turret and 2.5 units to
            // the side. That is about 3.2 units away, inside the 6-unit blast radius, so the same
            // missile hits both.
            car.transform.position = police.transform.position - toPolice.normalized * 2f + Vector3.Cross(Vector3.up, toPolice.normalized) * 2.5f;
            before = Gauge(game);
            game.Run("press Skill");
            // The missile object is gone once the big explosion exists.
            Until(game, () => Find("BigExplosion(Clone)") != null, 30);
            Assert.Null(Find("HomingMissile(Clone)"));
            float distance = Vector3.Distance(Find("BigExplosion(Clone)").transform.position, police.transform.position);
            Assert.InRange(distance, 0f, 6f);
            // Damage is 0.1 of the gauge per unit inside 6 units. For example, an explosion 2
            // units from the police car removes (6 - 2) x 0.1 = 0.4, checked to one decimal.
            Assert.Equal(before - (6f - distance) * 0.1f, Gauge(game), 1);
            Vector3 wreck = car.transform.position;
            game.Run("frames 30");
            Assert.Equal(wreck, car.transform.position);   // stopped for the run, smoking
            Assert.NotNull(car.transform.Find("FX_Smoke(Clone)"));

            // more missiles: smoke under 30 life, gone at 0 with the police mode
            for (int i = 0; i < 40 && PM.policeCars.Count > 0; i++)
            {
                if (Vector3.Distance(police.transform.position, Taxi.position) < 12f)
                    game.Run("press Skill");
                game.Run("frames 15");
            }
            Assert.NotNull(police.transform.Find("FX_Smoke(Clone)"));
            Assert.False(PM.IsPoliceMode || PM.policeWarningTexture.enabled || Find("ArrestGauge").activeInHierarchy);

            // no police: the turret idles; a person where the missile comes down dies
            game.Run("frames 30");
            Transform from = Object.FindObjectOfType<TankMissileStartPos>().transform;
            // The first waiting person is taken, so the one moved is neither riding nor dead.
            Person person = PM.GetPeople().First(p => p.state == Person.PERSON_STATE.WAITING);
            // The person is placed 6 units ahead of the missile start, level with it on the
            // ground.
            person.transform.position = new Vector3(from.position.x, person.transform.position.y, from.position.z) + from.forward * 6f;
            game.Run("press Skill", "frames 20");
            Assert.Equal(Dead, person.state);
            Assert.True(PM.killCount > 1);   // a blast kill counts as the taxi's
            game.Run("frames 300");
            // The wrecked police car is destroyed within the next 300 frames.
            Assert.True(police == null);
            Vector3 stood = Taxi.position;   // the recoil died out by friction
            game.Run("frames 30");
            Assert.InRange(Vector3.Distance(stood, Taxi.position), 0f, 0.001f);
        }
    }

    [Fact]
    public void BumpingABuildingSlowsTheTaxiAndCountsAgainstThePassenger()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            // A passenger is needed because the collision counter that is checked belongs to the
            // passenger.
            Until(game, () => Car.passengers.Count == 1, 300);
            Person passenger = Car.passengers[0];
            game.Run("press Down");   // backs into the building behind the start
            Until(game, () => Car.RealSpeed < -15f, 120);
            Until(game, () => passenger.collisionCounter > 0, 300);
            // In the first frame the counter rises, the reverse speed of over 15 has dropped to
            // between -4 and 0, and the single bump counts once.
            Assert.InRange(Car.RealSpeed, -4f, 0f);
            Assert.Equal(1, passenger.collisionCounter);
        }
    }

    [Fact]
    public void OnlyHitsAtSpeedEightOrMoreKill()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            // Boarding fills the taxi's seat, so the people at x 3 stay on the road.
            Until(game, () => Car.passengers.Count == 1, 300);   // full: people stay at their spots
            Person slow = PersonAt(3, 37), fast = PersonAt(3, 65);
            // The taxi starts 2.8 units short of the person at z 37 from a standstill. After 20
            // frames of throttle it touches that person under speed 8, then reaches the person at
            // z 65 going faster.
            PutTaxiAt(34.2f);
            game.Run("press Up", "frames 20");
            Assert.True(Car.RealSpeed < 8f && Taxi.position.z > 34.5f);   // touched at under 8
            Until(game, () => fast.state == Dead, 240);
            Assert.NotEqual(Dead, slow.state);
            Assert.Equal(1, PM.killCount);
        }
    }

    [Fact]
    public void AmbulanceHealsInsteadOfKilling()
    {
        using (var game = NewRun(Ambulance))
        {
            // The ambulance has no skill button.
            Assert.False(Find("Skill").activeInHierarchy);
            Person person = HitAtSpeed(game);
            // A hit at over 25 leaves a heal effect on the person. After 90 more frames there is
            // still no kill and no police.
            Assert.NotNull(person.transform.Find("HealEffect(Clone)"));
            Assert.NotEqual(Dead, person.state);
            game.Run("frames 90");
            Assert.Equal(0, PM.killCount);
            Assert.Empty(PM.policeCars);
        }
    }

    [Fact]
    public void ArrestGaugeFillsNearPoliceAndDrainsAway()
    {
        using (var game = NewRun(YellowCab))
        {
            RunOver(game);
            WaitForPolice(game);
            // policeArrestingAmount grows while the taxi is near the police. The arrest gauge
            // shows its complement, 1 minus the amount, to four decimals.
            Until(game, () => Car.policeArrestingAmount > 0.1f, 600);
            float near = Car.policeArrestingAmount;
            game.Run("frames 15");
            Assert.True(Car.policeArrestingAmount > near);
            Assert.Equal(1f - Car.policeArrestingAmount, game.Get<UITexture>("ArrestGauge").fillAmount, 4);

            game.Run("press Up");   // away: outside 15 units the gauge drains 0.5 a second
            Until(game, () => !Car.isNearbyPolice, 240);
            // Five frames pass before sampling, so the measured 30 frames fall wholly in the
            // draining state. 30 frames at 0.5 a second remove 0.25.
            game.Run("frames 5");
            float away = Car.policeArrestingAmount;
            game.Run("frames 30");
            Assert.Equal(away - 0.25f, Car.policeArrestingAmount, 2);
            Until(game, () => Car.policeArrestingAmount == 0f, 120);
            // Once drained to exactly 0, the gauge is drawn full.
            Assert.Equal(1f, game.Get<UITexture>("ArrestGauge").fillAmount);
        }
    }

    [Fact]
    public void AtMostThreePoliceCarsChase()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            // One passenger boards first so the others stay at their spots. The taxi then reaches
            // over 20 and is placed at z 20, behind the people.
            Until(game, () => Car.passengers.Count == 1, 300);
            game.Run("press Up");
            Until(game, () => Car.RealSpeed > 20f, 300);
            PutTaxiAt(20f);
            float z = 30f;   // four people close together on the road: four kills within the second
            foreach (Person p in PM.GetPeople().Where(p => p.state == Person.PERSON_STATE.WAITING).Take(4))
                p.transform.position = new Vector3(3f, p.transform.position.y, z += 3f);
            Until(game, () => PM.killCount >= 4, 60);
            game.Run("frames 90");
            // Four kills still leave exactly three police cars 90 frames later.
            Assert.Equal(3, Object.FindObjectsOfType<PoliceCar>().Length);
        }
    }

}
