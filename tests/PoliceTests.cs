using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 17-19: kills, police and car skills, played on the town with seed 1.</summary>
public class PoliceTests
{
    const int YellowCab = 101, Ambulance = 206, Attacker = 305, Turner = 306, Tank = 401, ClassicX = 402, FuelTruck = 404;

    static PlayManager PM { get { return PlayManager.Instance; } }
    static Transform Taxi { get { return PM.player.transform; } }

    /// <summary>A run with the car unlocked and chosen in the saved prefs, as a saved game holds it.</summary>
    static Game NewRun(int ucid)
    {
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

    static Person PersonAt(float x, float z)
    {
        return Object.FindObjectsOfType<Person>().Single(p => Vector3.Distance(p.transform.position, new Vector3(x, p.transform.position.y, z)) < 0.5f);
    }

    /// <summary>Drives off north, swerves right over the person standing at (3, 37) and stops.</summary>
    static Person RunOver(Game game)
    {
        Person victim = PersonAt(3, 37);
        game.Run("click TouchToStart", "press Up", "frames 105", "press LR 300 100", "frames 30", "release LR", "frames 30", "release Up");
        Assert.Equal(Person.PERSON_STATE.DEAD, victim.state);
        return victim;
    }

    static void Until(Game game, System.Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
            game.Run("frames 1");
        Assert.True(done());
    }

    static PoliceCar WaitForPolice(Game game)
    {
        Until(game, () => PM.policeCars.Count > 0, 90);
        game.Run("frames 1");   // its Start puts the gauge over it
        return PM.policeCars[0];
    }

    static GameObject Find(string name) { return TaxiHost.Session.Find(name); }

    static float Gauge(Game game)
    {
        return game.Get<UITexture>("Gauge(Clone)/gauge").fillAmount;
    }

    /// <summary>Puts the moving taxi on the line of people at x 3, facing north.</summary>
    static void PutTaxiAt(float z)
    {
        Taxi.position = new Vector3(3f, Taxi.position.y, z);
        Taxi.rotation = Quaternion.identity;
    }

    [Fact]
    public void RunningOverAPersonKillsThemAndTrafficKillsToo()
    {
        using (var game = NewRun(YellowCab))
        {
            Person byTraffic = PersonAt(140, 151);   // stands on the traffic loop
            Person victim = RunOver(game);
            Assert.True(victim.GetComponentInChildren<Animator>().GetBool("Death_b"));
            Assert.Equal(1, PM.killCount);
            Assert.Equal(1, PlayerPrefs.GetInt(victim.UPID + "killCount", 0));
            var effect = Find("PersonKillEffect(Clone)").GetComponent<Show3DEffect>();
            Assert.Same(victim.gameObject, effect.target);
            Assert.Same(PM.uiCamera.transform, effect.transform.parent);

            Until(game, () => byTraffic.state == Person.PERSON_STATE.DEAD, 600);
            Assert.Equal(1, PM.killCount);   // only the taxi's kills count
            game.Run("frames 300");
            Assert.True(victim == null);   // gone 5 s after death, a new person in its place
            Assert.Equal(28, Object.FindObjectsOfType<Person>().Length);
        }
    }

    [Fact]
    public void PoliceComesFromTheFarthestSpotChasesAndArrests()
    {
        using (var game = NewRun(YellowCab))
        {
            RunOver(game);
            Assert.Empty(PM.policeCars);
            PoliceCar police = WaitForPolice(game);
            Assert.True(Vector3.Distance(police.transform.position, new Vector3(20, police.transform.position.y, -20)) < 1f);
            Assert.Same(Taxi, police.GetComponent<AIFollow>().target);
            game.Run("frames 30");
            string screen = game.Screen;
            Assert.Contains("GamePanel/PoliceWarning [texture", screen);
            Assert.Contains("GamePanel/Gauge(Clone)/gauge [no texture fill", screen);
            Assert.True(game.Get<UITexture>("ArrestGauge").gameObject.activeInHierarchy);

            float far = Vector3.Distance(police.transform.position, Taxi.position);
            game.Run("frames 120");
            Assert.True(Vector3.Distance(police.transform.position, Taxi.position) < far - 20f);
            Until(game, () => PM.player.isNearbyPolice, 300);
            game.Run("frames 60");
            Assert.InRange(game.Get<UITexture>("ArrestGauge").fillAmount, 0.01f, 0.99f);
            Until(game, () => PM.State == GAME_STATE.RESULT, 300);
            Assert.True(PM.IsArrested);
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
            Assert.Equal(skill != CAR_SKILL.FUEL, game.Get<Transform>("Skill").gameObject.activeInHierarchy);
            game.Run("click TouchToStart", "frames 30");
            Vector3 start = Taxi.position;
            switch (skill)
            {
                case CAR_SKILL.JUMP:
                    game.Run("press Skill", "frames 60");
                    Assert.True(Taxi.position.y > 5f && Taxi.position.z > start.z + 1f);
                    Until(game, () => Taxi.position.y < start.y + 0.01f, 420);   // lands again
                    game.Run("frames 30");
                    Assert.Equal(start.y, Taxi.position.y, 2);
                    break;
                case CAR_SKILL.DASH:
                    // a police car straight ahead is knocked away by the dashing taxi
                    PM.OnPlayerKilledPerson();
                    PoliceCar police = WaitForPolice(game);
                    police.transform.position = Taxi.position + Vector3.forward * 12f;
                    game.Run("press Skill", "frames 20");
                    Assert.True(Taxi.position.z > start.z + 8f);
                    Assert.True(police.GetComponent<Rigidbody>().velocity.z > 5f);
                    break;
                case CAR_SKILL.TURN:
                    game.Run("press Skill", "frames 30");
                    Assert.Equal(90f, Taxi.eulerAngles.y, 0);
                    game.Run("frames 40");
                    Assert.Equal(180f, Taxi.eulerAngles.y, 0);
                    Assert.Equal(start, Taxi.position);
                    break;
                case CAR_SKILL.FUEL:
                    // the first item comes at once, the next after 20-30 s instead of 40-60 s
                    Assert.Single(Object.FindObjectsOfType<Item>());
                    Until(game, () => Object.FindObjectsOfType<Item>().Length == 2, 1800);
                    Assert.InRange(Time.time, 20f, 30.5f + 5f);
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

            Until(game, () => Vector3.Distance(police.transform.position, Taxi.position) < 10f, 600);
            Transform turret = Object.FindObjectOfType<TankTurret>().transform;
            Vector3 toPolice = police.transform.position - turret.position;
            toPolice.y = 0;
            Assert.True(Vector3.Angle(turret.forward, toPolice) < 10f);   // tracks police within 30

            // a traffic car stands beside the police car
            AICar car = PM.GetAiCars()[0];
            car.transform.position = police.transform.position - toPolice.normalized * 2f + Vector3.Cross(Vector3.up, toPolice.normalized) * 2.5f;
            before = Gauge(game);
            game.Run("press Skill");
            Until(game, () => Find("BigExplosion(Clone)") != null, 30);
            float distance = Vector3.Distance(Find("BigExplosion(Clone)").transform.position, police.transform.position);
            Assert.InRange(distance, 0f, 6f);
            Assert.Equal(before - (6f - distance) * 0.1f, Gauge(game), 1);
            Assert.Null(Find("HomingMissile(Clone)"));
            Vector3 wreck = car.transform.position;
            Assert.NotNull(car.transform.Find("FX_Smoke(Clone)"));
            game.Run("frames 30");
            Assert.Equal(wreck, car.transform.position);

            // more missiles: smoke under 30 life, gone at 0 with the police mode
            for (int i = 0; i < 40 && PM.policeCars.Count > 0; i++)
            {
                if (Vector3.Distance(police.transform.position, Taxi.position) < 12f)
                    game.Run("press Skill");
                game.Run("frames 15");
            }
            Assert.NotNull(police.transform.Find("FX_Smoke(Clone)"));
            Assert.False(PM.IsPoliceMode);
            Assert.False(PM.policeWarningTexture.enabled);
            Assert.False(game.Get<UITexture>("ArrestGauge").gameObject.activeInHierarchy);

            // with no police the turret idles; a person where the missile comes down dies
            game.Run("frames 30");
            Transform start = Object.FindObjectOfType<TankMissileStartPos>().transform;
            Person person = PM.GetPeople().First(p => p.state == Person.PERSON_STATE.WAITING);
            person.transform.position = new Vector3(start.position.x, person.transform.position.y, start.position.z) + start.forward * 6f;
            game.Run("press Skill", "frames 20");
            Assert.Equal(Person.PERSON_STATE.DEAD, person.state);
            Assert.True(PM.killCount > 1);   // a blast kill counts as the taxi's
            game.Run("frames 310");
            Assert.True(police == null);
        }
    }

    [Fact]
    public void BumpingABuildingSlowsTheTaxiAndCountsAgainstThePassenger()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            Until(game, () => PM.player.passengers.Count == 1, 300);
            Person passenger = PM.player.passengers[0];
            game.Run("press Down");
            Until(game, () => PM.player.RealSpeed < -15f, 120);
            Until(game, () => passenger.collisionCounter > 0, 300);   // backs into the building behind
            Assert.InRange(PM.player.RealSpeed, -4f, 0f);   // from about -30
            Assert.Equal(1, passenger.collisionCounter);
        }
    }

    [Fact]
    public void OnlyHitsAtSpeedEightOrMoreKill()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            Until(game, () => PM.player.passengers.Count == 1, 300);   // full: people stay at their spots
            Person slow = PersonAt(3, 37), fast = PersonAt(3, 65);
            PutTaxiAt(34.2f);
            game.Run("press Up", "frames 20");
            Assert.True(PM.player.RealSpeed < 8f && Taxi.position.z > 34.5f);
            Until(game, () => fast.state == Person.PERSON_STATE.DEAD, 240);
            Assert.NotEqual(Person.PERSON_STATE.DEAD, slow.state);
            Assert.Equal(1, PM.killCount);
        }
    }

    [Fact]
    public void AmbulanceHealsInsteadOfKilling()
    {
        using (var game = NewRun(Ambulance))
        {
            Assert.False(game.Get<Transform>("Skill").gameObject.activeInHierarchy);
            Person person = PersonAt(3, 37);
            game.Run("click TouchToStart", "press Up");
            Until(game, () => PM.player.RealSpeed > 25f, 300);
            PutTaxiAt(28f);
            game.Run("frames 30");
            Assert.True(Taxi.position.z > 40f);
            Assert.NotNull(person.transform.Find("HealEffect(Clone)"));
            Assert.NotEqual(Person.PERSON_STATE.DEAD, person.state);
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
            Until(game, () => PM.player.policeArrestingAmount > 0.1f, 600);
            float near = PM.player.policeArrestingAmount;
            game.Run("frames 15");
            Assert.True(PM.player.policeArrestingAmount > near);
            Assert.Equal(1f - PM.player.policeArrestingAmount, game.Get<UITexture>("ArrestGauge").fillAmount, 4);

            game.Run("press Up");   // drive away: outside 15 units the gauge drains 0.5 a second
            Until(game, () => !PM.player.isNearbyPolice, 240);
            game.Run("frames 5");
            float away = PM.player.policeArrestingAmount;
            game.Run("frames 30");
            Assert.Equal(away - 0.25f, PM.player.policeArrestingAmount, 2);
            Until(game, () => PM.player.policeArrestingAmount == 0f, 120);
            Assert.Equal(1f, game.Get<UITexture>("ArrestGauge").fillAmount);
            Assert.Equal(GAME_STATE.PLAYING, PM.State);
        }
    }

    [Fact]
    public void AtMostThreePoliceCarsChase()
    {
        using (var game = NewRun(YellowCab))
        {
            game.Run("click TouchToStart");
            Until(game, () => PM.player.passengers.Count == 1, 300);
            game.Run("press Up");
            Until(game, () => PM.player.RealSpeed > 20f, 300);
            PutTaxiAt(20f);   // over the people at z 37, 65 and 93
            Until(game, () => PM.killCount == 3, 300);
            game.Run("release Up");
            Until(game, () => PM.policeCars.Count == 3, 120);
            Assert.True(Taxi.position.z < 115f);
            game.Run("press Up");   // and over the one at z 121
            Until(game, () => PM.killCount == 4, 180);
            game.Run("frames 90");
            Assert.Equal(3, PM.policeCars.Count);
            Assert.Equal(3, Object.FindObjectsOfType<PoliceCar>().Length);
        }
    }
}
