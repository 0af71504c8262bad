/*
 * Drives the garage and passengers screens through the Game harness with clicks and frame steps.
 * Coins, owned cars, experience and levels are seeded in PlayerPrefs, and the tests then check
 * labels, PlayerPrefs and static manager state. Two tests call CarDataManager.GetRandomCar and
 * PassengerDataManager.Levelup directly to pin down the draw weights and the experience amounts.
 * The helpers Find, Coins, Active and Star read the live scene through TaxiHost.Session. Each test
 * holds its Game in a using block, so the temporary folders are deleted and any logged script
 * error fails the test on dispose.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The car shop and the passengers screen, and the rules they rest on.</summary>
public class GarageTests
{
    static GameObject Find(string name) { return TaxiHost.Session.Find(name); }

    /// <summary>
    /// Coins are read straight from the saved CurrentCoin key, with 0 when it is missing, so they
    /// show what the game stored rather than what a label prints.
    /// </summary>
    static int Coins() { return PlayerPrefs.GetInt("CurrentCoin", 0); }

    /// <summary>
    /// activeInHierarchy is false whenever a parent is inactive, so the children of a closed panel
    /// count as hidden with it.
    /// </summary>
    static bool Active(string name) { return Find(name).activeInHierarchy; }

    static bool Star(int entry, int star)
    {
        // Reads whether star number star of the given passenger entry is shown, using activeSelf
        // so the star's own flag counts even when its parent is hidden.
        return Find("passenger_ui_temp(Clone)#" + entry).transform.Find("stars/star" + star).gameObject.activeSelf;
    }

    [Fact]
    public void CarShopDrawsAndChoosesTheNextRunsCar()
    {
        // Seed 3 fixes the Random sequence, so the one draw below lands on the same car in every
        // run.
        using (var game = new Game(seed: 3))
        {
            // Set before the town loads, so the game starts with 1500 coins and car 305 already
            // owned.
            PlayerPrefs.SetInt("CurrentCoin", 1500);
            PlayerPrefs.SetInt("car305", 1); // Attacker: 2 seats, DASH
            game.Town().Run("click Garage", "frames 2");

            CarShopContent[] entries = Find("CarGrid").GetComponentsInChildren<CarShopContent>();
            Assert.Equal(25, entries.Length);
            Assert.Equal("Yellow Cab", game.Text("CarName"));
            Assert.Equal("BRONZE", game.Text("CarClass"));
            // The five lines of CarContents compare with car 305's further down: the third is the
            // seat count (1 here and 2 there, matching the two passenger slots of the run) and the
            // last is the skill, "-" when there is none.
            Assert.Equal("40\n100\n1\ncoin +0% score +0%\n-", game.Text("CarContents"));
            Assert.Equal("Yellow Cab", game.Text("Yellow Cab/name"));
            // Tank is not owned, so its grid name comes wrapped in a gray color tag, from [808080]
            // to [-].
            Assert.Equal("[808080]Tank[-]", game.Text("Tank/name"));

            game.Run("click Draw", "frames 2");
            CarData drawn = PlayManager.Instance.CurrentCarData;
            // With seed 3 the draw gives a car that is not owned yet. An owned car could also be
            // drawn, as RandomCarWeightsCutOwnedCarsByTheFailCount shows, and then the NEW CAR
            // line would not appear.
            Assert.NotEqual(101, drawn.UCID);
            Assert.Equal("NEW CAR\n" + drawn.carName, game.Text("DialogManager/Message"));
            Assert.Equal(drawn.carName, game.Text("CarName"));
            Assert.Equal(drawn.carName, game.Text(drawn.carName + "/name"));
            Assert.Equal(1, PlayerPrefs.GetInt("car" + drawn.UCID, 0));
            // A draw costs 1000 coins: 1500 - 1000 = 500.
            Assert.Equal(500, Coins());

            // an owned car becomes the showcase and the next run's car; a locked one is only shown
            game.Run("click Attacker", "frames 2");
            Assert.Equal("GOLD", game.Text("CarClass"));
            Assert.Equal("50\n120\n2\ncoin +0% score +0%\nDash Attack", game.Text("CarContents"));
            Assert.Equal(305, PlayManager.Instance.CurrentCarData.UCID);
            // MainCar's first child is the showcase model, and for car 305 its name begins with
            // Tractor, not with the car's name.
            Assert.StartsWith("Tractor", Find("MainCar").transform.GetChild(0).name);
            game.Run("click Tank", "frames 2");
            Assert.Equal("Tank", game.Text("CarName"));
            Assert.Equal(305, PlayManager.Instance.CurrentCarData.UCID);

            game.Run("click CarsOk", "frames 2");
            Assert.True(Active("MenuPanel"));
            Assert.False(Active("CarPanel"));
            game.Run("click Garage", "frames 2");
            // Reopening the garage shows the chosen car again, so the choice outlives closing the
            // panel.
            Assert.Equal("Attacker", game.Text("CarName"));
            game.Run("key Escape", "frames 2");
            Assert.True(Active("MenuPanel"));

            game.NewRun();
            // Car 305 has two seats, so Passenger2's slot is shown and Passenger3's is not, and
            // its skill shows the Skill button.
            Assert.True(Active("Passenger2/Slot"));
            Assert.False(Active("Passenger3/Slot"));
            Assert.True(Active("Skill"));
            Assert.StartsWith("Tractor", Find("Player").transform.GetChild(0).name);
        }
    }

    [Fact]
    public void PassengersScreenLevelsUpWithFullExp()
    {
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("CurrentCoin", 700);
            // Passenger keys are prefixed with the passenger index. These belong to entry 3 and
            // come back below in its PassengerContents as 1,234 coin and 2.
            PlayerPrefs.SetInt("3Exp", 250);
            PlayerPrefs.SetInt("3earnedCoin", 1234);
            PlayerPrefs.SetInt("3killCount", 2);
            game.Town().Run("click Passengers");

            // The passenger grid reuses CarShopContent for its 17 entries.
            Assert.Equal(17, Find("PassengerGrid").GetComponentsInChildren<CarShopContent>().Length);
            Assert.True(Star(16, 1));
            Assert.False(Star(16, 2));
            Assert.Equal("Bikini Girl", game.Text("PassengerName"));
            Assert.Equal("Not enough EXP", game.Text("LevelUp/Label"));

            game.Run("click passenger_ui_temp(Clone)#3", "frames 2");
            Assert.Equal("FireFighter", game.Text("PassengerName"));
            Assert.Equal("1  +score 0%\nFast transport\n1,234 coin\n2", game.Text("PassengerContents"));
            // 250 exp fills level 1, so the bar is full and the level up is offered for 500 coins.
            Assert.Equal(1f, game.Get<UITexture>("ExpBar").fillAmount);
            Assert.Equal("LevelUp\n[FFFF00]500 coin[-]", game.Text("LevelUp/Label"));

            game.Run("click LevelUp", "frames 2");
            // 700 - 500 = 200 coins are left.
            Assert.Equal(200, Coins());
            Assert.StartsWith("2  +score 10%", game.Text("PassengerContents"));
            Assert.True(Star(3, 2));
            Assert.False(Star(3, 3));
            // Levelup leaves the saved exp at 250, the full amount of the old level, and the bar
            // now measures it against 1500 for level 2, about 0.167. The 3 is the number of
            // decimal places compared.
            Assert.Equal(250f / 1500f, game.Get<UITexture>("ExpBar").fillAmount, 3);
            // The exp for the new level is not full, so the LevelUp collider is turned off and the
            // button cannot be pressed.
            Assert.False(Find("LevelUp").GetComponent<Collider>().enabled);

            game.Run("key Escape", "frames 2");
            Assert.True(Active("MenuPanel"));
            Assert.False(Active("PassengerPanel"));
            // PassengersOk leaves the screen just as Escape does.
            game.Run("click Passengers", "frames 2", "click PassengersOk", "frames 2");
            Assert.True(Active("MenuPanel"));
        }
    }

    /// <summary>How often the one car not owned is drawn, with every other car owned.</summary>
    static float NewCarShare(int fails)
    {
        // The fail count is written before drawing so that GetRandomCar reads it on each call.
        // 4000 draws keep the standard error under 0.008, so the bounds of 0.025 and 0.03 are wide
        // margins.
        PlayerPrefs.SetInt("DrawCarFailCount", fails);
        int hits = 0;
        // Index 1 is the only car the caller has left unowned.
        for (int i = 0; i < 4000; i++)
            if (CarDataManager.GetRandomCar() == 1)
                hits++;
        return hits / 4000f;
    }

    [Fact]
    public void RandomCarWeightsCutOwnedCarsByTheFailCount()
    {
        using (var game = new Game().Town())
        {
            // unlockCars is static, so marking every car but index 1 as owned changes what
            // GetRandomCar sees without going through the shop.
            for (int i = 0; i < CarDataManager.cars.Length; i++)
                CarDataManager.unlockCars[i] = i != 1;
            // Green Hatchback weighs 60 against the 753 of the owned cars times the factor
            Assert.InRange(NewCarShare(0), 60f / (60 + 0.4f * 753) - 0.025f, 60f / (60 + 0.4f * 753) + 0.025f);
            // The factors 0.4, 0.3, 0.1, 0.1 and 0.4 for fail counts 0, 2, 6, 20 and -10 fit a
            // drop of 0.05 per fail, held between 0.1 and 0.4. At 2 fails the share is 60 / (60 +
            // 0.3 × 753) ≈ 0.21, and at 6 fails it is 60 / 135.3 ≈ 0.44.
            Assert.InRange(NewCarShare(2), 60f / (60 + 0.3f * 753) - 0.025f, 60f / (60 + 0.3f * 753) + 0.025f);
            Assert.InRange(NewCarShare(6), 60f / (60 + 0.1f * 753) - 0.03f, 60f / (60 + 0.1f * 753) + 0.03f);
            Assert.InRange(NewCarShare(20), 60f / (60 + 0.1f * 753) - 0.03f, 60f / (60 + 0.1f * 753) + 0.03f);
            Assert.InRange(NewCarShare(-10), 60f / (60 + 0.4f * 753) - 0.025f, 60f / (60 + 0.4f * 753) + 0.025f);
        }
    }

    [Fact]
    public void DrawNeedsCoinsAndAnOwnedCarCountsAFail()
    {
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("CurrentCoin", 999);
            PlayerPrefs.SetInt("DrawCarFailCount", 2);
            // 999 is one coin short of the 1000 a draw costs.
            game.Town().Run("click Garage", "frames 2", "click Draw", "frames 2");
            Assert.Equal("Not enough coins.", game.Text("DialogManager/Message"));
            Assert.Equal(999, Coins());
            // A refused draw takes no coins, leaves only the starting car owned and keeps the fail
            // count at 2.
            Assert.Equal(1, CarDataManager.unlockCars.Count(u => u));
            Assert.Equal(2, PlayerPrefs.GetInt("DrawCarFailCount", 0));

            PlayerPrefs.SetInt("CurrentCoin", 1000);
            for (int i = 0; i < CarDataManager.cars.Length; i++)
                CarDataManager.unlockCars[i] = true;
            // With every car owned the draw must hit an owned car. It still takes 1000 coins and
            // adds one fail (2 to 3), and the dialog shows only the car's name, with no NEW CAR
            // line.
            game.Run("click Draw", "frames 2");
            Assert.Equal(0, Coins());
            Assert.Equal(3, PlayerPrefs.GetInt("DrawCarFailCount", 0));
            Assert.Equal(game.Text("CarName"), game.Text("DialogManager/Message"));
        }
    }

    [Fact]
    public void LevelUpOnlyWithFullExpAndEnoughCoins()
    {
        using (var game = new Game())
        {
            PlayerPrefs.SetInt("CurrentCoin", 499);
            // Passenger 0 is one exp short of 250, passenger 1 has exactly 250, and passenger 2 is
            // set to the top level, 5.
            PlayerPrefs.SetInt("0Exp", 249);
            PlayerPrefs.SetInt("1Exp", 250);
            PlayerPrefs.SetInt("2passengerLevel", 5);
            game.Town().Run("click Passengers", "frames 2");

            // 249 of 250: the button cannot be pressed
            Assert.False(Find("LevelUp").GetComponent<Collider>().enabled);
            Assert.Equal("Not enough EXP", game.Text("LevelUp/Label"));
            game.Run("click LevelUp", "frames 2");
            // The click reaches a disabled collider and does nothing, so the level stays at the
            // default of 1.
            Assert.Equal(1, PlayerPrefs.GetInt("0passengerLevel", 1));

            // full exp but too few coins
            game.Run("click passenger_ui_temp(Clone)#1", "click LevelUp", "frames 2");
            Assert.Equal("Not enough coins.", game.Text("DialogManager/Message"));
            Assert.Equal(1, PlayerPrefs.GetInt("1passengerLevel", 1));
            // The refused level up keeps both the level and the coins, since 499 is one short of
            // the 500 price.
            Assert.Equal(499, Coins());

            // level 5: no bar and no button
            game.Run("click passenger_ui_temp(Clone)#2", "frames 2");
            Assert.False(Active("LevelUp"));
            Assert.False(Active("ExpBar"));
            // At level 5 the bar and the button are hidden and all five stars are shown.
            Assert.True(Star(2, 5));
        }
    }

    [Fact]
    public void LevelupSetsTheExpOfEachLevelAndStopsAtFive()
    {
        using (var game = new Game().Town())
        {
            // The exp saved after each level up is the full amount of the level just left: level 1
            // to 2 writes 250, and level 4 to 5 writes 15000.
            int[] exp = { 250, 1500, 5000, 15000 };
            for (int level = 1; level <= 4; level++)
            {
                PassengerDataManager.Levelup(7);
                Assert.Equal(level + 1, PlayerPrefs.GetInt("7passengerLevel", 1));
                Assert.Equal(exp[level - 1], PlayerPrefs.GetInt("7Exp", 0));
            }
            // At level 5 a further Levelup changes nothing, neither the level nor an exp of 16000
            // set above the last amount.
            PlayerPrefs.SetInt("7Exp", 16000);
            PassengerDataManager.Levelup(7);
            Assert.Equal(5, PlayerPrefs.GetInt("7passengerLevel", 1));
            Assert.Equal(16000, PlayerPrefs.GetInt("7Exp", 0));
        }
    }
}
