/*
 * Drives the level select screen with host command lines such as scene, wait, tap, send, key and
 * activate, then checks texts, icons, popups, static game values and saved data. Each test calls
 * Open. Open loads the splash scene so its defaults are written, seeds star records and applies
 * the test's own changes, then opens the level select and returns what that visit printed. The
 * icon helpers read named child parts of an icon. Static flags such as CanUnlockLevelWithCoin are
 * reset in the constructor because they outlive a test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameConstants;
using static LevelSelectScreen;

public class LevelSelectTests : GameTest
{
    // Static: any earlier non-fresh visit sets it.
    public LevelSelectTests() => CanUnlockLevelWithCoin = false;

    // Splash defaults, stars (3 a level), the test's changes, then the level select; returns the printout.
    static string Open(int stars = 7, bool fresh = false, Action set = null, int precision = 0)
    {
        // The splash runs first so it writes its default save. The star records and the test's
        // changes below then land on top of those defaults.
        Do("scene 1_SplashScreen", "wait 0.01");
        IsFreshGame = fresh;
        // Spreads the stars three per level. For 7 this writes LevelStars1=3, LevelStars2=3 and
        // LevelStars3=1, and the loop stops when stars goes to -2. For 0 it writes nothing.
        for (int n = 1; stars > 0; n++, stars -= 3)
            PlayerPrefs.SetInt("LevelStars" + n, Math.Min(3, stars));
        // Works the same way for precision records, so 10 gives 3, 3, 3 and 1 on
        // LevelStarsPrecision1 to 4.
        for (int n = 1; precision > 0; n++, precision -= 3)
            PlayerPrefs.SetInt("LevelStarsPrecision" + n, Math.Min(3, precision));
        // The test's own changes run after the star records, so they can override any of them
        // before the screen opens.
        set?.Invoke();
        // Only the level select visit is captured, so splash output is not in the returned text.
        return Printed(Select, "wait 0.3");
    }

    /// <summary>
    /// B calls ButtonActions with a button name as its argument. S is followed by a method name and
    /// its argument, as in "UnlockRowLevel 03-500".
    /// </summary>
    const string Select = "scene 3_LevelSelectScreen", B = "send LevelSelectScreen ButtonActions ", S = "send LevelSelectScreen ";
    /// <summary>
    /// A part that is not a child of the icon makes Find return null, so reading gameObject throws
    /// and the test fails.
    /// </summary>
    static GameObject Part(string icon, string part) => Obj(icon).transform.Find(part).gameObject;
    /// <summary>
    /// Uses activeSelf rather than activeInHierarchy, so a part counts as on even while its icon or
    /// panel is hidden.
    /// </summary>
    static bool On(string icon, string part) => Part(icon, part).activeSelf;
    static string Sprite(string icon) => Part(icon, "BG").GetComponent<tk2dSprite>().CurrentSprite.name;
    static string Label(string icon, string part) => Part(icon, part).GetComponent<tk2dTextMesh>().text;
    /// <summary>
    /// An icon counts as locked only when both the lock part is on and the LevelLocked tag is set.
    /// Either one alone reads as open.
    /// </summary>
    static bool Locked(string icon) => On(icon, "LockIcon") && Obj(icon).tag == "LevelLocked";

    [Fact]
    public void ScreenOpensAndTheFirstVisitEndsTheFreshGame()
    {
        // This is a fresh game with seven stars, coins, fuel 5, level 10 and a saved score. The
        // printout must report a bottom banner ad.
        Assert.Contains("Ad: banner at the bottom", Open(7, true, () =>
            { GameTotalCoins = 1234; CurrentFuelLevel = 5; LevelNumber = 10; PlayerPrefs.SetInt("LevelScore1", 900); }));
        // The star count is padded to three digits over the normal total of 500.
        Assert.Equal(("007/500", "1234"), (Text("StarsTxt"), Text("CoinsTxt")));
        // Row 1 needs 10 stars, so 7 leaves 3 to go. In a fresh game that row's coin unlock
        // buttons stay hidden.
        Assert.Equal(("Requires 10 stars, 3 more to go", false), (Text("RowsStarsText1"), Shown("RowUnlockButtons1")));
        // Fuel bars are lit up to the fuel level, so fuel 5 shows FuelBar5 but not FuelBar6.
        Assert.True(Shown("precisionLock") && Shown("FuelBar5") && !Shown("FuelBar6"));
        Assert.Equal("Fill slots now", Text("LocalizedTexts1"));
        Assert.Equal(1.4f, Obj("ScrollArea").transform.localPosition.y, 3);
        // The fresh flag is still set while the screen is open. One second later it has been
        // cleared.
        Assert.True(IsFreshGame);
        Do("wait 1");
        Assert.False(IsFreshGame);
        // On the next visit, which is no longer fresh, row 1's unlock buttons appear and row 2's
        // stay hidden.
        Do(Select, "wait 0.1");
        Assert.True(Shown("RowUnlockButtons1") && !Shown("RowUnlockButtons2"));
    }

    [Fact]
    public void NormalIconsShowSetNumberScoreStarsAndLocks()
    {
        Open(7, true);
        // In a fresh game with 7 stars, levels 2 and 3 are locked and level 4 shows no video
        // button.
        Assert.True(Locked("Level_2") && Locked("Level_3") && !On("Level_1", "LockIcon") && !On("Level_4", "VedioBtn"));

        IsFreshGame = false;
        PlayerPrefs.SetInt("LevelScore1", 900);
        // Marks level 6 as video unlocked, so it opens below even without enough stars.
        SetVideoUnlockedLevel(6, true);
        Do(Select, "wait 0.1");
        // Each icon's BG sprite names its vehicle set. For example, level 9 is a fuel truck level.
        Assert.Equal(new[] { "Level_Car", "Level_Truck", "Level_Bus", "Level_Ambulance", "Level_FuelTruck" },
            new[] { 1, 3, 4, 5, 9 }.Select(n => Sprite("Level_" + n)));
        Assert.Equal(("4", "900"), (Label("Level_4", "LevelNumberTxt"), Label("Level_1", "LevelScoreTxt")));
        // Three stars on level 1 light LevelStars3 but not LevelStars4.
        Assert.True(On("Level_1", "LevelStars3") && !On("Level_1", "LevelStars4"));
        // Once the game is not fresh, level 2 opens and level 4 shows its lock and video button.
        // Level 5 is locked with no video button, and level 6 is open through its video unlock.
        Assert.True(!Locked("Level_2") && Locked("Level_4") && On("Level_4", "VedioBtn"));
        Assert.True(Locked("Level_5") && !On("Level_5", "VedioBtn") && !Locked("Level_6"));

        // The level unlock purchase opens even the last normal level, 100.
        IsLevelUnlockPurchased = true;
        Do(Select, "wait 0.1");
        Assert.False(Locked("Level_100"));
    }

    [Fact]
    public void PrecisionIconsShowSetScoreStarsAndLocks()
    {
        // Opens the precision tab with 10 precision stars (3, 3, 3, 1), a requirement of 11 saved
        // as LevelRowStarsReq0, and a score on precision level 2.
        Open(0, false, () =>
        {
            PlayerPrefs.SetInt("LevelRowStarsReq0", 11);
            PlayerPrefs.SetInt("LevelScorePrecision2", 500);
            SplashScreen.isNormalLevel = false;
        }, 10);
        Assert.Equal(new[] { "Level_Car", "Level_Bus", "Level_Truck", "Level_FuelTruck" },
            new[] { 1, 3, 4, 6 }.Select(n => Sprite("Precision_" + n)));
        Assert.Equal(("2", "500"), (Label("Precision_2", "LevelNumberTxt"), Label("Precision_2", "LevelScoreTxt")));
        Assert.True(On("Precision_3", "LevelStars3") && !On("Precision_4", "LevelStars2"));
        // Precision levels 1 and 6 are open and 2 and 7 are locked.
        Assert.Equal(new[] { false, true, false, true }, new[] { 1, 2, 6, 7 }.Select(n => Locked("Precision_" + n)));

        IsLevelUnlockPurchased = true;
        Do(Select, "wait 0.1");
        // With the purchase, the last precision level, 30, is open too.
        Assert.False(Locked("Precision_30"));
    }

    [Fact]
    public void TabSwitchIsRememberedForTheNextVisit()
    {
        Open(7, false, () => PlayerPrefs.SetInt("LevelStarsPrecision1", 2));
        // Switching tabs through NormalLevelCheck clears isNormalLevel and changes the star text
        // to the precision total of 150.
        Do("send NormalLevelCheck LoadThisTab PrecisionSelect", "wait 0.3");
        Assert.Equal((false, "002/150"), (SplashScreen.isNormalLevel, Text("StarsTxt")));
        // The tab choice survives a reopen. The screen stays on precision with the PrecisionLevels
        // panel at x -5.09.
        Do(Select, "wait 0.3");
        Assert.Equal("002/150", Text("StarsTxt"));
        Assert.Equal(-5.09f, Obj("PrecisionLevels").transform.localPosition.x, 3);
        // Switching back restores the normal tab and its 007/500 count.
        Do("send NormalLevelCheck LoadThisTab LevelSelect", "wait 0.3");
        Assert.Equal((true, "007/500"), (SplashScreen.isNormalLevel, Text("StarsTxt")));
    }

    [Fact]
    public void TappingAnOpenIconLoadsItsLevelOrLeavesTheScreen()
    {
        // Ten stars give levels 1 to 3 three each and level 4 one, which leaves level 4 open.
        Open(10);
        Do("tap Level_4", "wait 0.4");
        // Tapping level 4 chooses it straight away, sets the mode to "Buses" and shows the loading
        // screen.
        Assert.Equal((4, "Buses", true), (LevelNumber, LevelMode, Shown("LoadingBG")));
        // The loading text is "Loading", three spaces, a two-digit percentage, a space and a
        // percent sign.
        Assert.Matches(@"^Loading   \d\d %$", Text("PercentageLoadedTxt"));
        Do("wait 6");
        Assert.Equal("Level", Scene);
        // The intro icon returns to the title screen and the garage icon opens the Garage scene.
        Do(Select, "wait 0.1", "tap Level_intro", "wait 6");
        Assert.Equal("2_TitleScreen", Scene);
        Do(Select, "wait 0.1", "tap Level_garage", "wait 6");
        Assert.Equal("Garage", Scene);
        // On the precision tab a tap sets the level number before any wait.
        Do(Select, "wait 0.3", "send NormalLevelCheck LoadThisTab PrecisionSelect", "wait 0.3", "tap Precision_3");
        Assert.Equal(3, LevelNumber);
    }

    [Fact]
    public void TappingALockedIconOffersStarsOrVideoButNotInAFreshGame()
    {
        Open(7, true);
        // In a fresh game, tapping locked icons opens no popup and starts no loading.
        Do("tap Level_4", "tap Level_2", "wait 0.5");
        Assert.False(Shown("NotEnoughStarsPopup") || Shown("WatchVideoPopup") || Shown("LoadingBG"));

        IsFreshGame = false;
        // Outside a fresh game, locked level 5 offers only the not-enough-stars popup.
        Do(Select, "wait 0.1", "tap Level_5");
        Assert.True(Shown("NotEnoughStarsPopup") && !Shown("WatchVideoPopup"));
        // Locked level 4 offers the video popup instead and chooses no level.
        Do(B + "CloseNotEnoughStars", "tap Level_4");
        Assert.True(Shown("WatchVideoPopup") && !Shown("NotEnoughStarsPopup") && LevelNumber == 0);
    }

    [Fact]
    public void RewardedVideosGiveFuelUnlockTheVideoLevelOrPlayALockedOne()
    {
        Open(7, false, () => CurrentFuelLevel = 17);
        // The first fuel video takes 17 to 19 and the second stops at 20.
        Do(B + "ShowVideoAd");
        int once = CurrentFuelLevel;
        Do(B + "ShowVideoAd");
        Assert.Equal((19, 20), (once, CurrentFuelLevel));

        // Watching the unlock video from level 4 records that level as video unlocked, moves
        // IsVideoAdUnlockable on to 5 and opens level 4.
        Do("tap Level_4", B + "WatchVideoToUnlockLevel", "wait 0.4");
        Assert.True(GetVideoUnlockedLevel(4) && IsVideoAdUnlockable == 5 && LevelNumber == 4);
        Do(Select, "wait 0.1");
        Assert.False(Locked("Level_4"));

        // The unlock video on locked level 6 marks a locked level as being played and closes the
        // stars popup.
        Do("tap Level_6", B + "WatchVideoForLevelUnlock");
        Assert.True(IsPlayingLockedLevel && !Shown("NotEnoughStarsPopup"));
        Do("wait 0.4");
        // Level 6 is played in Trucks mode without being recorded as video unlocked.
        Assert.Equal((6, "Trucks", false), (LevelNumber, LevelMode, GetVideoUnlockedLevel(6)));
        Do("wait 6");
        Assert.Equal("Level", Scene);
    }

    [Fact]
    public void RowUnlockTakesTheCoinsAndReloadsElseNotEnoughCoins()
    {
        Open(7, false, () => GameTotalCoins = 1000);
        // The argument names row 3 and price 500. The popup quotes the price before anything is
        // taken.
        Do(S + "UnlockRowLevel 03-500");
        Assert.True(Shown("BuyLevelsWithCoinsPopup") && Text("UnlockusingCoinsText").Contains("500"));
        // Confirming with 1000 coins leaves 500, sets row 3's requirement to 0, and shows
        // "Unlocked" after the reload.
        Do(S + "YesUnlockLevel", "wait 0.1");
        Assert.Equal((500, 0, "Unlocked"), (GameTotalCoins, GetLevelRowStarsReq(3), Text("RowsStarsText3")));

        // Row 4 at 600 with only 500 coins opens NotEnoughCoinsPopup. The coins and row 4's
        // requirement of 50 stay as they were.
        Do(S + "UnlockRowLevel 04-600", S + "YesUnlockLevel");
        Assert.True(Shown("NotEnoughCoinsPopup"));
        Assert.Equal((500, 50), (GameTotalCoins, GetLevelRowStarsReq(4)));
    }

    [Fact]
    public void BackKeyClosesThePopupElseReturnsToTheTitle()
    {
        Open(7, false, () => CurrentFuelLevel = 0);
        // With no fuel, level 1 opens NoFuelPopup, and the first Escape only closes it.
        Do("tap Level_1", "wait 0.1", "key Escape");
        Assert.False(Shown("NoFuelPopup"));
        // The next Escape leaves for the title screen, but the scene is still the level select
        // after one second.
        Do("key Escape", "wait 1");
        Assert.Equal("3_LevelSelectScreen", Scene);
        // A further Escape during the wait prints no banner.
        Assert.DoesNotContain("banner", Printed("key Escape"));
        Do("wait 5");
        Assert.Equal("2_TitleScreen", Scene);
    }

    [Fact]
    public void PopupButtonsCloseOpenPrecisionAndGoToTheCoinStore()
    {
        Open();
        // Each popup is paired with the ButtonActions name that closes it.
        foreach (var (popup, close) in new[] { ("NoFuelPopup", "CloseFuelPopup"), ("NotEnoughStarsPopup", "CloseNotEnoughStars"),
            ("WatchVideoPopup", "CloseWatchVideoPopup"), ("BuyLevelsWithCoinsPopup", "CloseBuyWithCoinsPopup"), ("UnlockPrecisionPopUp", "ClosePrecisionPopUp") })
        {
            Do("activate " + popup, B + close);
            Assert.False(Shown(popup));
        }
        Do(B + "UnlockPrecision");
        Assert.True(Shown("UnlockPrecisionPopUp"));
        // GoToStore tells the store to open its Coins tab and return to the level select. It
        // closes the popup, and later the Garage scene loads.
        Do("activate NotEnoughCoinsPopup", B + "GoToStore");
        Assert.Equal(("Coins", "3_LevelSelectScreen", false), (Store.OpenThisTab, Store.PreviousScreen, Shown("NotEnoughCoinsPopup")));
        Do("wait 6");
        Assert.Equal("Garage", Scene);
    }

    [Fact]
    public void FuelCountdownGivesOneFuelBackEveryFiveMinutes()
    {
        Open(7, false, () => CurrentFuelLevel = 15);
        // With fuel 15 the countdown starts at 4:59. After 299 seconds one fuel has come back and
        // FuelBar16 is lit.
        Assert.Equal("4:59 min", Text("FuelTimer"));
        Do("wait 299");
        Assert.True(CurrentFuelLevel == 16 && Shown("FuelBar16"));
    }

    [Fact]
    public void CrossPromotionInstallOpensTheStoreAndHidesItForGood()
    {
        const string Panel = "CCTCrossPromotion", Send = S + "CrossPromotionDisplay ";
        Open();
        Assert.True(Shown(Panel));
        // Close only hides the panel for this visit, since it is shown again on the reopen below.
        Do(Send + "Close");
        Assert.False(Shown(Panel));

        Do(Select, "wait 0.1");
        // Install opens the store page, records IsAppInstalled, and keeps the panel hidden on
        // later visits.
        Assert.Contains("OpenURL market://details?id=com.example.crosspromo", Printed(Send + "Install"));
        Assert.True(IsAppInstalled && !Shown(Panel));
        Do(Select, "wait 0.1");
        Assert.False(Shown(Panel));
    }

    [Fact]
    public void RowTextsShowUnlockedRowsAndThePrecisionShortfallUntilAPurchase()
    {
        // 25 stars fill levels 1 to 8 with three each and put one on level 9. 12 precision stars
        // fill four precision levels.
        Open(25, false, null, 12);
        Assert.Equal("Unlocked", Text("RowsStarsText2"));
        Assert.Equal(10, IsVideoAdUnlockable);
        // Precision row 2 needs 20 stars, and 20 minus 12 leaves 8 to go.
        Assert.Equal(("Unlocked", "Requires 20 stars, 8 more to go"), (Text("RowsStarsTextPrecision1"), Text("RowsStarsTextPrecision2")));

        IsLevelUnlockPurchased = true;
        Do(Select, "wait 0.1");
        Assert.Equal("Unlocked", Text("RowsStarsText33"));
        // After the purchase, all 33 rows read as unlocked with no unlock buttons, and the
        // precision lock is gone.
        Assert.True(!Enumerable.Range(1, 33).Any(i => Shown("RowUnlockButtons" + i)) && !Shown("precisionLock"));
    }

    [Fact]
    public void EachLevelIsInExactlyOneVehicleSetAndItsIconShowsIt()
    {
        Open();
        Sets("Level_", 100, ("Level_Car", CarsLevel), ("Level_Bus", BusLevel),
            ("Level_Ambulance", AmbulanceLevel), ("Level_FuelTruck", TrailersLevel), ("Level_Truck", TrucksLevel));
        Sets("Precision_", 30, ("Level_Car", CarsPrecision), ("Level_Bus", BusPrecision),
            ("Level_FuelTruck", TrailersPrecision), ("Level_Truck", TrucksPrecision));
    }

    static void Sets(string icon, int count, params (string sprite, int[] levels)[] sets)
    {
        // The sorted union of all sets must equal 1..count exactly, so a level that is missing or
        // listed twice fails.
        Assert.Equal(Enumerable.Range(1, count), sets.SelectMany(s => s.levels).OrderBy(n => n));
        foreach (var (sprite, levels) in sets)
            Assert.All(levels, n => Assert.Equal(sprite, Sprite(icon + n)));
    }

    [Fact]
    public void OpeningALevelNeedsOneFuel()
    {
        Open(7, false, () => CurrentFuelLevel = 0);
        Do("tap Level_1");
        Assert.True(Shown("NoFuelPopup"));
        Do("wait 6");
        // A tap without fuel chooses no level and never leaves the screen.
        Assert.Equal((0, "3_LevelSelectScreen"), (LevelNumber, Scene));
    }

    [Fact]
    public void BackKeyClosesPopupsFuelStarsBuyCoinsVideoInThatOrder()
    {
        Open();
        string[] order = { "NoFuelPopup", "NotEnoughStarsPopup", "BuyLevelsWithCoinsPopup", "NotEnoughCoinsPopup", "WatchVideoPopup" };
        foreach (string popup in order)
            Do("activate " + popup);
        for (int i = 1; i <= order.Length; i++)
        {
            Do("key Escape");
            // Each Escape closes only the first popup still shown in this order. After i presses,
            // exactly the popups from index i on are still shown.
            Assert.Equal(order.Skip(i), order.Where(Shown));
        }
    }

    [Fact]
    public void RowCoinArgumentIsTwoDigitRowThenPrice()
    {
        Open(7, false, () => GameTotalCoins = 1500);
        // A two-digit row and a price: "12-1500" means row 12 for 1500 coins.
        Do(S + "UnlockRowLevel 12-1500");
        Assert.Equal("Unlock these levels for 1500 coins?", Text("UnlockusingCoinsText"));
        Do(S + "YesUnlockLevel");
        // Spending exactly all 1500 coins is allowed. It leaves 0 and zeroes only row 12's
        // requirement, while rows 11 and 13 keep theirs.
        Assert.Equal((0, 0), (GameTotalCoins, GetLevelRowStarsReq(12)));
        Assert.DoesNotContain(0, new[] { GetLevelRowStarsReq(11), GetLevelRowStarsReq(13) });
    }

    [Fact]
    public void CountdownRestsAtAFullTank()
    {
        Open(7, false, () => CurrentFuelLevel = 20);
        Do("wait 1");
        // At the full tank of 20 the timer reads "00 : 00" and no time is left to count down.
        Assert.Equal(("00 : 00", 0), (Text("FuelTimer"), TimeTillNextFuelFill));
    }

    [Fact]
    public void VideoOnALockedPrecisionIconOpensThatPrecisionLevel()
    {
        Open(7, false, () => SplashScreen.isNormalLevel = false);
        // On the precision tab, with no precision stars, Precision_5 is locked and offers the
        // stars popup.
        Do("tap Precision_5");
        Assert.True(Shown("NotEnoughStarsPopup"));
        // The video there opens precision level 5 in Cars mode.
        Do(B + "WatchVideoForLevelUnlock", "wait 0.4");
        Assert.Equal((5, "Cars"), (LevelNumber, LevelMode));
    }
}
