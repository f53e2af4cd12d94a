/*
 * Drives the vehicle choice stage of the "Level" scene by sending messages to the Main Camera.
 * Open loads the splash for its defaults, runs the test's setup, sets LevelSelectScreen's mode and
 * level number, loads "Level" and returns the camera's CameraTouchOrbit. Tests check the vehicle
 * row each mode loads, switching and buying cars, season looks gated by star totals, fuel spent on
 * driving, and how StartLevel hands the chosen vehicle to CameraFollow. CF is read again on each
 * use, so it reflects the camera of the scene that is currently loaded.
 */
using System;
using UnityEngine;
using Xunit;

public class VehicleSelectTests : GameTest
{
    /// <summary>
    /// S is followed by a camera method and its argument. B calls CarSelectButtonPressed with a
    /// button name.
    /// </summary>
    const string S = "send \"Main Camera\" ", B = S + "CarSelectButtonPressed ";
    static CameraFollow CF => Get<CameraFollow>("Main Camera");
    static Vector3 Pos(string name) => Obj(name).transform.position;
    /// <summary>
    /// Puts the whole count on level 1's record. The season tests rely on that one record reaching
    /// 12, 50 or 100.
    /// </summary>
    static void Stars(int n) => PlayerPrefs.SetInt("LevelStars1", n);

    static void Are(bool shown, params string[] names) => Assert.All(names, name => Assert.Equal(shown, Shown(name)));

    // Splash defaults, the test's data, then the "Level" scene.
    static CameraTouchOrbit Open(string mode, Action setUp = null, int level = 1)
    {
        Do("scene 1_SplashScreen", "wait 0.01");
        setUp?.Invoke();
        // The mode and level are set after the setup runs, so they win over anything the setup
        // leaves.
        LevelSelectScreen.LevelMode = mode;
        LevelSelectScreen.LevelNumber = level;
        Do("scene Level", "wait 0.3");
        return Get<CameraTouchOrbit>("Main Camera");
    }

    static float Yaw()
    {
        // The camera's forward direction is projected onto the ground. Atan2(x, z) gives the
        // heading around y in radians, and 57.3 turns it into degrees. For example, forward (1, 0,
        // 0) gives about 90.
        Vector3 f = Obj("Main Camera").transform.rotation * Vector3.forward;
        return Mathf.Atan2(f.x, f.z) * 57.3f;
    }

    [Fact]
    public void Level1FromTheLevelSelectSetsUpCityVehiclesSeasonsAndTexts()
    {
        Do("scene 1_SplashScreen", "wait 0.01");
        // Stars of 3 and 4 make 7. Mini Zeal is marked unowned at 1500, so its lock and price
        // appear.
        Stars(3);
        PlayerPrefs.SetInt("LevelStars2", 4);
        GameConstants.GameTotalCoins = 1234;
        GameConstants.SetPurchaseStatus("Mini Zeal", false);
        GameConstants.SetVehiclePrice("Mini Zeal", 1500);
        // This arrives through the level select rather than Open, so level 1 is chosen by a tap.
        Do("scene 3_LevelSelectScreen", "wait 1", "tap Level_1", "wait 6");

        Assert.NotNull(Obj("City(Clone)"));
        // The level prefab is instantiated as a clone, and its Parking Spot sprite becomes the
        // follow camera's parking slot.
        Transform level = HUD.LevelInstance.transform;
        Assert.Equal("Level Levels/1(Clone)", level.name);
        Assert.Same(level.Find("Parking Spot").GetComponent<tk2dSprite>(), CF.ParkingSlot);
        Assert.Null(CF.Checkpoints);
        Assert.Equal(level.Find("Car Initial Position").position, Pos("Mini Zeal"));
        // The Cars row has seven vehicles.
        Assert.Equal(7, Get<CameraTouchOrbit>("Main Camera").CurrentVehicleCollections.Count);
        // With 7 stars, lock parts 4 to 6 are on and 1 to 3 are off. Rain and Snow are created but
        // hidden, and only the next-car arrow shows for the first car.
        Are(true, "Mini Zeal", "SeasonLocks4", "SeasonLocks5", "SeasonLocks6", "RT_NextCar", "LockIcon");
        Are(false, "Vagabond", "Rain(Clone)", "Snow(Clone)", "SeasonLocks1", "SeasonLocks2", "SeasonLocks3", "LT_PreviousCar");
        // The snow object sits at height 15 even while hidden.
        Assert.Equal(new Vector3(0, 15, 0), Pos("Snow(Clone)"));
        Assert.Equal("Level - 1", Text("LevelNumber"));
        Assert.Equal("1234", Text("LT_CoinsText"));
        // The stars total here is over 510, not the level select's 500.
        Assert.Equal("007/510", Text("RT_StarsText"));
        Assert.Equal("Top speed  90 mph", Text("DN_TopSpeed"));
        Assert.Equal("1500", Text("DN_BuyWithCoinsText"));
    }

    [Theory]
    [InlineData("Trucks", true, "Razor Load XL", 4)]
    [InlineData("Buses", false, "Omni Coach", 4)]
    [InlineData("Ambulances", true, "Lifeguard S3", 2)]
    [InlineData("Trailers", false, "Freightranger 230", 4)]
    public void EachModeLoadsItsRowInNormalAndPrecisionLevels(string mode, bool normal, string first, int count)
    {
        var orbit = Open(mode, () => SplashScreen.isNormalLevel = normal, 2);

        // Normal levels come from the Levels prefabs and precision levels from the Precision
        // prefabs.
        Assert.Equal(normal ? "Level Levels/2(Clone)" : "Level Precision/2(Clone)", HUD.LevelInstance.name);
        Assert.Equal(count, orbit.CurrentVehicleCollections.Count);
        Assert.Equal(first, Text("DN_CarName"));
        Assert.True(Shown(first));
        // Trailer rigs stand 0.2 higher than the other first vehicles.
        Assert.Equal(mode == "Trailers" ? 0.2f : 0, Pos(first).y, 3);
        // Only Ambulances levels set checkpoints. Elsewhere Checkpoints is null, so the ?[] gives
        // null.
        Assert.Equal(mode == "Ambulances" ? Obj("Checkpoint1") : null, CF.Checkpoints?[0]);
    }

    [Fact]
    public void TopGearSpawnsAtOneOfFivePosesWithEveryVehicle()
    {
        // A fresh launch straight from the title screen: no level select has chosen a language.
        typeof(SmartLocalization.LanguageManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // TopGear uses level 0.
        var orbit = Open("TopGear", null, 0);

        Vector3 p = Pos("Mini Zeal");
        // x and z are rounded to two decimals and the heading to whole degrees. Adding 360 before
        // the modulo keeps it in 0 to 360, so -20 becomes 340.
        var pose = (Math.Round(p.x, 2), Math.Round(p.z, 2), Math.Round((Obj("Mini Zeal").transform.eulerAngles.y + 360) % 360));
        Assert.Contains(pose, new[] { (-53, -25, 100), (-80, -61.38, 21), (90, 9, 170), (-21, -111, 95), (-37.3, 22.6, 340.0) });
        // TopGear offers all 21 vehicles at once.
        Assert.Equal(21, orbit.CurrentVehicleCollections.Count);
        Assert.False(Shown("SeasonInfo"));
        Assert.Equal("Btn_Drive", Get<tk2dSprite>("DN_Drive").CurrentSprite.name);
        Assert.Equal("Top speed  90 mph", Text("DN_TopSpeed"));
    }

    [Fact]
    public void DraggingLeftTurnsTheViewLeftAndItKeepsOrbitingLeft()
    {
        Open("Cars");
        float before = Yaw();

        // Drags 50 pixels left from x 600 to 550, then releases.
        Do("touch 600 300", "wait 0.01", "touch 550 300", "wait 0.01", "release", "wait 0.5");
        Assert.True(Yaw() < before - 10);

        // Three seconds after the release the view settles into turning steadily. Another second
        // then turns it 10 degrees further left, compared to whole degrees.
        Do("wait 3");
        float settled = Yaw();
        Do("wait 1");
        Assert.Equal(settled - 10, Yaw(), 0);
    }

    [Fact]
    public void ChangeCarShowsTheNextThenThePreviousVehicle()
    {
        Open("Cars");

        // Right moves to index 1, Vagabond. The new car stands at the origin, the previous-car
        // arrow appears and Mini Zeal is hidden.
        Do(S + "ChangeCar Right", "wait 0.3");
        Assert.Equal("Vagabond", Text("DN_CarName"));
        Assert.Equal(1, CameraTouchOrbit.CurrentVehicleIndex);
        Assert.Equal(Vector3.zero, Pos("Vagabond"));
        Are(true, "Vagabond", "LT_PreviousCar");
        Assert.False(Shown("Mini Zeal"));

        Do(S + "ChangeCar Left", "wait 0.3");
        Assert.Equal("Mini Zeal", Text("DN_CarName"));
        Assert.True(Shown("Mini Zeal"));
    }

    [Fact]
    public void BuyingTakesTheCoinsElseOpensTheCarLockedPopupUntilClosed()
    {
        // Starts with 6000 coins so that buying Vagabond leaves 4000.
        Open("Cars", () => GameConstants.GameTotalCoins = 6000);
        Do(S + "ChangeCar Right", "wait 0.3", B + "BuyWithCoins", "wait 0.3");

        Assert.Equal(4000, GameConstants.GameTotalCoins);
        Assert.True(GameConstants.GetPurchaseStatus("Vagabond"));
        Assert.False(Shown("LockIcon"));
        // The purchase counts towards the owned vehicles, which reach 6.
        Assert.Equal(6, GameConstants.OwnedVehicles);
        Assert.Equal("4000", Text("LT_CoinsText"));

        // The next car cannot be bought with 4000. CarLockedPopup opens and no coins are taken.
        Do(S + "ChangeCar Right", "wait 0.3", B + "BuyWithCoins");
        Assert.True(Shown("CarLockedPopup"));
        Assert.Equal(4000, GameConstants.GameTotalCoins);
        Do(B + "CloseCarLockedPopup");
        Assert.False(Shown("CarLockedPopup"));
    }

    [Theory]
    [InlineData("Day", 1, 113, 187, 217, true)]
    [InlineData("Night", 2, 0, 0, 0, false)]
    [InlineData("Snow", 3, 200, 217, 215, false)]
    [InlineData("Rain", 4, 147, 154, 176, true)]
    public void ChoosingASeasonChangesLightingCityLookAndLabels(string season, int look, byte r, byte g, byte b, bool fog)
    {
        // Day needs no stars, and 100 stars unlock the other seasons. The saved season is set to a
        // different one, so ChangeSeason makes a real change.
        Open("Cars", () => { Stars(season == "Day" ? 0 : 100); GameConstants.LastSeasonSelected = season == "Day" ? "Night" : "Day"; });

        Do(S + "ChangeSeason " + season, "wait 0.5");

        // Each season sets its own background colour and fog. Night lowers the ambient intensity
        // to 0.4.
        Assert.Equal((Color)new Color32(r, g, b, 255), Camera.main.backgroundColor);
        Assert.Equal(fog, RenderSettings.fog);
        Assert.Equal(season == "Night" ? 0.4f : 1, RenderSettings.ambientIntensity);
        for (int i = 1; i <= 4; i++)
            Assert.Equal(i == look, Shown("SeasonLooks" + i));
        Assert.Equal(season == "Rain", Shown("Rain(Clone)"));
        Assert.Equal(season == "Snow", Shown("Snow(Clone)"));
        Assert.Equal("Mode " + season, Text("SeasonName"));
        // An unlocked season leaves the lock info as a single space.
        Assert.Equal(" ", Text("SeasonLockInfo"));
    }

    [Fact]
    public void DriveSpendsFuelAndShowsTheFuelTutorialOnceThenStartsTheLevel()
    {
        Open("Cars");
        // The first drive spends one fuel, 20 to 19, and shows the fuel tutorial in place of the
        // drive button.
        Do(B + "GoPark", "wait 0.1");
        Assert.Equal(19, GameConstants.CurrentFuelLevel);
        Are(true, "FuelTutPopup", "FuelDecreaseText");
        Assert.False(Shown("DN_Drive"));
        Do("wait 1");
        // While the tutorial is up, the follow camera stays off.
        Assert.False(CF.enabled);

        // The second drive spends another fuel. FuelBar19 slides to y -0.15 and fades out, and the
        // follow camera turns on between 0.6 and 0.7 seconds after GoPark.
        Do("scene Level", "wait 0.3", B + "GoPark", "wait 0.6");
        Assert.Equal(18, GameConstants.CurrentFuelLevel);
        Assert.Equal(-0.15f, Obj("FuelBar19").transform.localPosition.y, 3);
        Assert.Equal(0, Get<tk2dSprite>("FuelBar19").color.a);
        Assert.False(CF.enabled);
        Do("wait 0.1");
        Assert.True(CF.enabled);
    }

    [Fact]
    public void StartLevelLoadsCargoAndHandsTheTruckToTheFollowCamera()
    {
        // Trucks level 3 with Snow saved and 50 stars, so Snow is unlocked.
        Open("Trucks", () => { Stars(50); GameConstants.LastSeasonSelected = "Snow"; }, 3);
        float garageY = Obj("UP_Garage").transform.localPosition.y;

        // StartLevel puts the cargo on the truck's load point, moves UP_Garage up by 1 and
        // releases the truck's physics.
        Do(S + "StartLevel", "wait 1.1");

        Transform truck = Obj("Razor Load XL").transform;
        Assert.Equal(truck.Find("Truck Load").position, Pos("Cargo1(Clone)"));
        Assert.Equal(garageY + 1, Obj("UP_Garage").transform.localPosition.y, 3);
        Assert.Same(truck.Find("CentrePoint"), CF.target);
        Assert.False(truck.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Shown("Controls"));
        Assert.False(HUD.ChoosingCar);
        // The saved season's object is kept for the follow camera. The rain object, the other
        // trucks and the orbit component are removed.
        Assert.Same(Obj("Snow(Clone)"), CF.CurrentSeason);
        Assert.Null(Obj("Rain(Clone)"));
        Assert.Null(Obj("Crush 3500"));
        Assert.Null(Get<CameraTouchOrbit>("Main Camera"));
    }

    [Fact]
    public void TutorialRunDrivesTheFirstCarFromTheTutorialStart()
    {
        // Tutorial mode places the first car at Tut_1's start, hides the tutorial parking spot and
        // creates no other cars.
        Open("Cars", () => GameConstants.IsTutorialOn = true);
        Transform start = HUD.LevelInstance.transform.Find("Tut_1").Find("Car Initial Position");
        Assert.Equal(start.position, Pos("Mini Zeal"));
        Assert.False(Shown("Tut Parking Spot"));
        Assert.Null(Obj("Vagabond"));

        // Half a second later the follow camera turns on and aims its GPS at the tutorial start.
        Do("wait 0.5");
        Assert.True(CF.enabled);
        Assert.Same(start, CF.GPSDir);
        Assert.Same(Obj("Mini Zeal").transform.Find("CentrePoint"), CF.target);
    }

    [Fact]
    public void GarageTellsTheStoreTheVehicleAndBackOpensTheLevelSelect()
    {
        Open("Cars");
        // GoToGarage tells the store where to return and which vehicle to show, then loads the
        // Garage scene.
        Do(S + "ChangeCar Right", "wait 0.3", B + "GoToGarage", "wait 0.01");
        Assert.Equal("Level", Store.PreviousScreen);
        Assert.Equal("Vagabond", Store.GoToThisVehicle);
        Assert.Equal("Garage", Scene);

        Do("scene Level", "wait 0.3", B + "BackToLevelSelect", "wait 0.01");
        Assert.Equal("3_LevelSelectScreen", Scene);
    }

    [Fact]
    public void PowerUpButtonsWithSomeLeftSlideInAfterDrive()
    {
        // The fuel tutorial is already seen, so driving starts at once. Freeze has no power-ups
        // left.
        Open("Cars", () => { GameConstants.IsFuelTutorialShown = true; GameConstants.RemainingFreezePowerUps = 0; });
        float X(string name) => Obj(name).transform.localPosition.x;
        float invincibility = X("LT_Invincibility"), freeze = X("LT_Freeze");

        // Invincibility slides in by 1 on x, but freeze, with none left, stays where it was.
        Do(B + "GoPark", "wait 1.8");
        Assert.Equal(invincibility - 1, X("LT_Invincibility"), 3);
        Assert.Equal(freeze, X("LT_Freeze"));
    }

    [Fact]
    public void BackKeyClosesTheSeasonPopupThenTheCarPopup()
    {
        Open("Cars", () => GameConstants.LastSeasonSelected = "Rain");
        // Vagabond is unowned, so buying it opens CarLockedPopup, and Rain with default stars
        // opens SeasonLockPopup.
        Do(S + "ChangeCar Right", "wait 0.5", B + "BuyWithCoins", B + "GoPark");
        Are(true, "CarLockedPopup", "SeasonLockPopup");

        // Escape closes the season popup before the car popup.
        Do("key Escape");
        Assert.False(Shown("SeasonLockPopup"));
        Assert.True(Shown("CarLockedPopup"));
        Do("key Escape");
        Assert.False(Shown("CarLockedPopup"));
    }

    [Theory]
    [InlineData("Rain", 11, true, true)]
    [InlineData("Rain", 12, false, false)]
    [InlineData("Snow", 49, true, true)]
    [InlineData("Snow", 50, false, false)]
    [InlineData("Night", 99, true, true)]
    [InlineData("Night", 100, false, false)]
    public void SeasonStarThresholdsGateDrivingAndGreyTheButton(string season, int stars, bool popup, bool grey)
    {
        Open("Cars", () => { Stars(stars); GameConstants.LastSeasonSelected = season; });
        // Lock parts 1 to 3 stand for Night, Snow and Rain when unlocked. The same number plus 3
        // is the locked version.
        int lockNo = season == "Night" ? 1 : season == "Snow" ? 2 : 3;

        // A locked season greys the drive button, lowering its green channel from 255 to 170.
        Assert.Equal(grey ? 170 : 255, ((Color32)Get<tk2dSprite>("DN_Drive").color).g);
        Assert.Equal(grey, Text("SeasonLockInfo") != " ");
        Assert.Equal(!grey, Shown("SeasonLocks" + lockNo));
        Assert.Equal(grey, Shown("SeasonLocks" + (lockNo + 3)));

        // One star below the threshold, driving opens the season popup and spends no fuel. At the
        // threshold driving goes ahead and spends one.
        Do(B + "GoPark");
        Assert.Equal(popup, Shown("SeasonLockPopup"));
        Assert.Equal(popup ? 20 : 19, GameConstants.CurrentFuelLevel);
        if (popup)
            Assert.Equal($"Collect {(season == "Rain" ? 12 : season == "Snow" ? 50 : 100)} stars to unlock {season} mode", Text("SeasonLockPopupText"));
    }

    [Fact]
    public void ChangeCarPastEitherEndOfTheRowDoesNothing()
    {
        // Starting at index 1 of the two-car Ambulances row puts the last car up and hides the
        // next-car arrow.
        Open("Ambulances", () => CameraTouchOrbit.CurrentVehicleIndex = 1);
        Assert.False(Shown("RT_NextCar"));
        // Right at the end of the row changes nothing.
        Do(S + "ChangeCar Right", "wait 0.3");
        Assert.Equal("LifeGuard S4", Text("DN_CarName"));

        // The second Left stops at index 0, showing the first car with only the next-car arrow.
        Do(S + "ChangeCar Left", "wait 0.3", S + "ChangeCar Left", "wait 0.3");
        Assert.Equal(0, CameraTouchOrbit.CurrentVehicleIndex);
        Are(true, "Lifeguard S3", "RT_NextCar");
        Assert.False(Shown("LT_PreviousCar"));
    }

    [Theory]
    [InlineData("Blue Slinger", 20)]
    [InlineData("Nobody", 3)]
    public void TopGearFindsTheSavedVehicleInModeOrder(string vehicle, int index)
    {
        // In TopGear a saved vehicle name moves the index to that vehicle's place, 20 for Blue
        // Slinger. An unknown name leaves the preset index 3.
        Open("TopGear", () => { GameConstants.TopGearVehicle = vehicle; CameraTouchOrbit.CurrentVehicleIndex = 3; }, 0);

        Assert.Equal(index, CameraTouchOrbit.CurrentVehicleIndex);
        Assert.Equal(index == 3 ? "QuickSilver 5" : vehicle, Text("DN_CarName"));
    }

    [Fact]
    public void TrailerRigHandsTheFrontToTheCameraAndReleasesBothHalves()
    {
        const string F = "Freightranger 230_Front", R = "Freightranger 230_Back";
        Open("Trailers");
        // The trailer rig's front half and back half are separate objects.
        Do(S + "StartLevel", "wait 0.1");

        // The follow camera tracks the front half. The back half keeps its sleep prevention, and
        // both halves have physics released.
        Assert.Same(Obj(F).transform.Find("CentrePoint"), CF.target);
        Assert.True(Get<RigidbodySleepPrevention>(R).enabled);
        Assert.False(Get<Rigidbody>(F).isKinematic);
        Assert.False(Get<Rigidbody>(R).isKinematic);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NewlyUnlockedRainPlaysTheUnlockSoundOnlyWithSoundOn(bool sound)
    {
        Do("scene 1_SplashScreen", "wait 0.01");
        // 12 stars reach the Rain threshold, so loading the level records Rain as unlocked.
        Stars(12);
        GameConstants.IsSoundEnabled = sound;
        LevelSelectScreen.LevelMode = "Cars";

        string printed = Printed("scene Level", "wait 0.01");

        Assert.True(GameConstants.IsRainUnlocked);
        if (sound)
            Assert.Contains("Sound AudClips2", printed);
        else
            Assert.DoesNotContain("Sound", printed);
        // Once Rain is recorded as unlocked, loading again does not play the unlock sound.
        Assert.DoesNotContain("AudClips2", Printed("scene Level", "wait 0.01"));
    }
}
