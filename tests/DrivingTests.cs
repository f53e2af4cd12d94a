/*
 * xUnit tests that drive the parking game's Level scene through command strings passed to Do, then
 * read scene objects and static game state to check cameras, HUD text, steering, parking,
 * checkpoints and moving props. Every test begins with Drive, which goes through the splash and
 * level-select scenes, picks a mode and level through LevelSelectScreen's static fields, loads
 * Level and sends GoPark. Later steps mix messages to the main camera, speed values on the
 * vehicle, touches, trigger enters and exits, and waits, and many results depend on how long a
 * wait lasts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests : GameTest
{
    /// <summary>
    /// The quoted object receives the method named after this prefix, with an optional argument
    /// after a space, as in "BringDownCamera true".
    /// </summary>
    const string Cam = "send \"Main Camera\" ";
    static CameraFollow CF => Get<CameraFollow>("Main Camera");
    static Vector3 CamAt => Obj("Main Camera").transform.position;
    static float GpsZ => Obj("GPS").transform.eulerAngles.z;
    /// <summary>
    /// The value appended after this prefix becomes the vehicle's speed; a negative value is used
    /// further down for reversing.
    /// </summary>
    const string Car = "set \"Mini Zeal\" speed ";
    // From the saved view 3 (the first-launch default) to the cockpit view 2.
    static readonly string[] ToCockpit = { Cam + "ChangeCamera", Cam + "ChangeCamera", Cam + "ChangeCamera" };

    /// <summary>
    /// LevelMode, LevelNumber and setup are applied after the level-select scene loads and before
    /// Level loads, so whatever Level reads while loading already sees them. The fuel tutorial flag
    /// is set after Level loads and before GoPark is sent.
    /// </summary>
    static void Drive(string mode = "Cars", int level = 1, Action setup = null)
    {
        Do("scene 1_SplashScreen", "wait 0.01", "scene 3_LevelSelectScreen", "wait 0.01");
        LevelSelectScreen.LevelMode = mode;
        LevelSelectScreen.LevelNumber = level;
        setup?.Invoke();
        // The drive button slides in for 0.2 s and GoPark is ignored while it moves.
        Do("scene Level", "wait 0.3");
        GameConstants.IsFuelTutorialShown = true;
        Do(Cam + "CarSelectButtonPressed GoPark", "wait 1");
    }

    /// <summary>
    /// With count 4 the verb is applied to ParkingPoint1 through ParkingPoint4 of the "Parking
    /// Spot" object, in that order.
    /// </summary>
    static void Points(string verb, int count)
    {
        for (int i = 1; i <= count; i++)
            Do(verb + " \"Parking Spot\" ParkingPoint" + i);
    }

    /// <summary>A finger on the wheel at each angle (clockwise from up), a frame each.</summary>
    static void Steer(params int[] degrees)
    {
        // The wheel centre is at (200, 200) with radius 80 and y grows upward: 0° gives (200,
        // 280), 90° gives (280, 200) and 180° gives (200, 120). Each touch is followed by one 0.01
        // s wait.
        foreach (double d in degrees)
            Do($"touch {200 + Math.Round(80 * Math.Sin(d * Math.PI / 180))} {200 + Math.Round(80 * Math.Cos(d * Math.PI / 180))}", "wait 0.01");
    }

    /// <summary>
    /// Vectors are treated as equal when their distance is under 0.01.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f);

    [Fact]
    public void FollowCameraSitsBehindAndTheButtonCyclesFourSavedViews()
    {
        Drive();
        // A precision of 0 rounds both values to whole numbers. The camera starts 5 behind the
        // car, and after the car moves to z 20 it settles 5 behind again at z 15.
        Assert.Equal(-5, CamAt.z, 0);
        Obj("Mini Zeal").transform.position = new Vector3(0, 0, 20);
        Do("wait 2");
        Assert.Equal(15, CamAt.z, 0);

        // The saved view starts at 3 and ChangeCamera cycles 3, 4, 1, 2 and back to 3; only view 2
        // shows CockpitImage.
        Assert.Equal(3, GameConstants.CameraIndex);
        Do(Cam + "ChangeCamera");
        Assert.Equal((4, 16.75f), (GameConstants.CameraIndex, CF.height));
        Do(Cam + "ChangeCamera");
        Assert.Equal((1, 10f), (GameConstants.CameraIndex, CF.distance));
        Do(Cam + "ChangeCamera");
        Assert.Equal((2, true), (GameConstants.CameraIndex, Shown("CockpitImage")));
        Do(Cam + "ChangeCamera");
        Assert.Equal((3, false), (GameConstants.CameraIndex, Shown("CockpitImage")));

        // ChangeTutorialCamera jumps straight to the cockpit view 2 with a follow distance of
        // 0.15.
        Do(Cam + "ChangeTutorialCamera");
        Assert.Equal((2, true, 0.15f), (GameConstants.CameraIndex, Shown("CockpitImage"), CF.distance));
    }

    [Fact]
    public void SpeedometerAndTimeAtTopSpeedKeepABestAndTopGearReportsIt()
    {
        Drive();
        // A speed of 12 is shown as the three-digit text "036"; the zero-padding also shows in
        // "000" and "004" below.
        Do(Car + "12", "wait 0.01");
        Assert.Equal("036", Text("SpeedometerTxt"));

        // While the speed stays at 40 the running time reaches 01.0 sec but the best stays 00.0;
        // the best of 1.0 is stored and shown only after the speed drops to 0.
        Do(Car + "40", "wait 1");
        Assert.Equal("Best : 00.0 sec", Text("BestHighSpeedText"));
        Assert.Matches(@"^01\.0 sec$", Text("HighSpeedText"));
        Do(Car + "0", "wait 0.01");
        Assert.Equal("000", Text("SpeedometerTxt"));
        Assert.Equal(1.0f, GameConstants.GameBestHighSpeed, 1);
        Assert.Equal("Best : 01.0 sec", Text("BestHighSpeedText"));
        Assert.True(Shown("TopSpeedShine"));

        Drive("TopGear");
        Do(Car + "40", "wait 0.5");
        string printed = Printed(Car + "0", "wait 0.01");
        // In TopGear mode, half a second at speed 40 ends in a printed ReportScore line; the
        // pattern accepts any value from 490 to 509.
        Assert.Matches(@"ReportScore (49|50)\d to TopGear", printed);
    }

    [Fact]
    public void GpsArrowPointsToTheSlotAndTheIndicatorToItsFloor()
    {
        // On level 4 the arrow starts at 0 and the floor indicator is shown at 90.
        Drive("Cars", 4);
        Assert.Equal(0, GpsZ, 0);
        Assert.True(Shown("GPSIndctr"));
        Assert.Equal(90, Obj("GPSIndctr").transform.localEulerAngles.z, 0);

        // The slot now lies to the vehicle's left.
        Obj("Mini Zeal").transform.position = new Vector3(30, 9, 30);
        Do("wait 1");
        Assert.Equal(90, GpsZ, 0);
        Assert.Equal(270, Obj("GPSIndctr").transform.localEulerAngles.z, 0);
        // Only the height changes from the previous position, so hiding the indicator depends on y
        // alone: at 9 it points at 270, at 6.5 it disappears.
        Obj("Mini Zeal").transform.position = new Vector3(30, 6.5f, 30);
        Do("wait 1");
        Assert.False(Shown("GPSIndctr"));
    }

    [Fact]
    public void AmbulanceRunLightsUpAndCollectsCheckpointsInTurn()
    {
        // Ambulance level 5 starts with every light on, the counter at 0 of 3, the slot and the
        // second checkpoint hidden, and the arrow at 315.
        Drive("Ambulances", 5);
        Assert.All(Get<AmbulanceLights>("AmbLights").Lights, light => Assert.True(light.enabled));
        Assert.Equal("0 / 3", Text("CheckpointText"));
        Assert.True(Shown("CheckpointText"));
        Assert.False(Shown("Parking Spot") || Shown("Checkpoint2"));
        Assert.Equal(315, GpsZ, 0);

        // One collected checkpoint hides checkpoint 1, shows checkpoint 2 and turns the arrow to
        // 0.
        Do(Cam + "CheckPointCollected", "wait 0.01");
        Assert.Equal("1 / 3", Text("CheckpointText"));
        Assert.False(Shown("Checkpoint1"));
        Assert.True(Shown("Checkpoint2"));
        Assert.Equal(0, GpsZ, 0);
    }

    [Fact]
    public void ParkingAreaLowersTheCameraAndBridgeAndFacingMessagesTurnIt()
    {
        Drive();
        // After lowering, distance and height are only checked within ranges, while the ParkColl1
        // collider grows from 20×13×30 to 35×21×45 and gets its size back when raised.
        Do(Cam + "BringDownCamera true", "wait 1");
        Assert.InRange(CF.distance, 1.85f, 2);
        Assert.InRange(CF.height, 2.15f, 2.3f);
        Near(new Vector3(35, 21, 45), CF.ParkColl1.size);
        Do(Cam + "BringDownCamera false", "wait 1");
        Assert.Equal((5f, 3.5f), (CF.distance, CF.height));
        Near(new Vector3(20, 13, 30), CF.ParkColl1.size);

        // From the cockpit view 2, CheckCamera moves to view 3, and a second CheckCamera leaves it
        // at 3.
        Do(ToCockpit);
        Do(Cam + "CheckCamera");
        Assert.Equal(3, GameConstants.CameraIndex);
        Do(Cam + "CheckCamera");
        Assert.Equal(3, GameConstants.CameraIndex);

        // At speed 1 ChangeCameraFacing leaves the camera behind the car at z below -4; at speed 5
        // it ends in front at z above 4.
        Do(Car + "1", Cam + "ChangeCameraFacing", "wait 2");
        Assert.True(CamAt.z < -4);
        Do(Car + "5", Cam + "ChangeCameraFacing", "wait 3");
        Assert.True(CamAt.z > 4);
    }

    [Fact]
    public void RainLightningFlashesDarkAndBack()
    {
        // The setup stores 12 stars for level 1 and selects the Rain season before Level loads.
        // The loop runs at most 500 frames (5 s) until the ambient intensity has hit 0 and then 1,
        // and a failure message lists every script exception kept in Engine.Errors.
        Drive(setup: () => { PlayerPrefs.SetInt("LevelStars1", 12); GameConstants.LastSeasonSelected = "Rain"; });
        bool dark = false, back = false;
        for (int i = 0; i < 500 && !back; i++)
        {
            Do("wait 0.01");
            dark |= RenderSettings.ambientIntensity == 0;
            back = dark && RenderSettings.ambientIntensity == 1;
        }
        Assert.True(back, string.Join("\n", Engine.Errors));
    }

    [Fact]
    public void ScreenshotPosesTakesShowsAndShares()
    {
        Drive();
        // The score is set before the four points are entered; the 2.1 s wait that follows is
        // longer than the hold the parking tests need.
        CameraFollow.ScoreForScreenshot = 750;
        Points("enter", 4);
        Do("wait 2.1", Cam + "ShowScreenshotAnim", "wait 0.5");
        Assert.Equal(new[] { "1", "750", "Mini Zeal" }, new[] { 1, 2, 3 }.Select(i => Text("ScreenshotTexts" + i)));
        Assert.Equal("Screenshot Point", Obj("Main Camera").transform.parent.name);
        Near(new Vector3(0, 1.65f, -5), Obj("Main Camera").transform.localPosition);

        // Within 0.3 s of activating the screenshot camera its material has a texture, the camera
        // object is hidden again and the image is shown; one second later the image is hidden too.
        Do("activate \"Screenshot Camera\"", "wait 0.3");
        Assert.NotNull(Get<ScreenshotCamera>("Screenshot Camera").SSMaterial.mainTexture);
        Assert.False(Shown("Screenshot Camera"));
        Assert.True(Shown("ScreenshotImage"));
        Do("wait 1");
        Assert.False(Shown("ScreenshotImage"));

        // The loading indicator is still shown 4.9 s after ShareImage and gone by 5.1 s.
        Do(Cam + "ShareImage", "wait 4.9");
        Assert.True(Shown("ScreenshotLoading"));
        Do("wait 0.2");
        Assert.False(Shown("ScreenshotLoading"));
    }

    [Fact]
    public void SteeringWheelDragTurnsTheVehicleAndRecentresOnRelease()
    {
        Drive();
        // Relative to the centre, the finger moves from (90, 90) at 45° to (90, 0) at 90°, a 45°
        // clockwise turn. The expected 45/270 counts 270° of turn as full input, and the wheel's z
        // angle of 315 equals -45.
        Do("touch 290 290", "wait 0.01", "touch 290 200", "wait 0.02");
        Assert.Equal(45f / 270, SteeringWheel.SteeringRotation, 4);
        Assert.Equal(45f / 270, Get<EVP.VehicleController>("Mini Zeal").steerInput, 4);
        Assert.Equal(315, Obj("SteeringWheel").transform.eulerAngles.z, 0);

        Do("release", "wait 0.5");
        Assert.Equal(0, SteeringWheel.SteeringRotation);
        Assert.Equal(0, Get<EVP.VehicleController>("Mini Zeal").steerInput);
        Assert.Equal(0, Obj("SteeringWheel").transform.eulerAngles.z, 0);
    }

    [Fact]
    public void FourPointsForTwoSecondsParkAndEndTheFollowCamera()
    {
        Drive();
        Do(ToCockpit);
        Assert.True(Shown("CockpitImage"));
        Points("enter", 4);
        // Leaving and re-entering point 4 after 1.5 s restarts the hold: 0.6 s after re-entry it
        // has not parked, and 2.1 s after re-entry it has.
        Do("wait 1.5", "exit \"Parking Spot\" ParkingPoint4", "enter \"Parking Spot\" ParkingPoint4", "wait 0.6");
        Assert.False(ParkingSpot.IsParked);
        Do("wait 1.5");
        Assert.True(ParkingSpot.IsParked && HUD.ParkingComplete);
        Assert.False(Shown("CockpitImage"));
        Vector3 cam = CamAt;
        // After parking, moving the car leaves the camera where it was, within 0.01.
        Obj("Mini Zeal").transform.position = new Vector3(0, 0, 10);
        Do("wait 0.5");
        Near(cam, CamAt);

        Do("send \"HUD Camera\" BlinkParkText true");
        Assert.True(Shown("ParkText"));
        // Leaving point 4 clears the parked flag and hides the blinking ParkText in one frame.
        Do("exit \"Parking Spot\" ParkingPoint4", "wait 0.01");
        Assert.False(ParkingSpot.IsParked);
        Assert.False(Shown("ParkText"));
    }

    [Fact]
    public void PoleBarrierAndRoadBlockerGoBackAndForth()
    {
        Drive();
        Transform pole = Obj("PoleBarrier").transform, blocker = Obj("RoadBlocker").transform;
        bool opened = false, closed = false, down = false, up = false;
        // The loop runs at most 2600 frames (26 s). Each flag needs the one before it, so the pole
        // must open past 79.9° before closing below 0.1°, and the blocker must drop below -0.299
        // before rising above 0.319.
        for (int i = 0; i < 2600 && !(closed && up); i++)
        {
            Do("wait 0.01");
            opened |= pole.localEulerAngles.z > 79.9f;
            closed |= opened && pole.localEulerAngles.z < 0.1f;
            down |= blocker.localPosition.y < -0.299f;
            up |= down && blocker.localPosition.y > 0.319f;
        }
        Assert.True(closed && up);
    }

    [Fact]
    public void TrailerWheelMeshesFollowTheirColliders()
    {
        Drive("Trailers", 2);
        Assert.True(Get<RigidbodySleepPrevention>("Freightranger 230_Back").enabled);
        // The collider is moved and turned directly, and after two frames the wheel mesh stands at
        // the same position and x angle.
        Obj("WheelCollider1").transform.position = new Vector3(3, 1, -8);
        Obj("WheelCollider1").transform.rotation = Quaternion.Euler(30, 0, 0);
        Do("wait 0.02");
        Near(new Vector3(3, 1, -8), Obj("Wheels1").transform.position);
        Assert.Equal(30, Obj("Wheels1").transform.eulerAngles.x, 1);
    }

    [Fact]
    public void WalletCallsReachTheAndroidPlugin()
    {
        Drive();
        // Console output is captured so the plugin calls can be compared line by line; the finally
        // block puts the previous writer back even when a call throws.
        TextWriter before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            var wallet = new WalletElement("coins");
            wallet.awardVirtualCurrency("10");
            wallet.spendVirtualCurrency("5");
            wallet.getTotalVirtualCurrency();
            wallet.setWalletListener();
            wallet.setCallbackHandlerName("Main Camera");
            wallet.setCurrencyIcon("coin");
        }
        finally
        {
            Console.SetOut(before);
        }
        const string P = "com.vmax.unity.plugin.android.WalletElementPlugin";
        var calls = new[] { "awardVirtualCurrency(10)", "spendVirtualCurrency(5)", "getTotalVirtualCurrency()", "setWalletListener()",
            "setCallbackHandlerName(Main Camera)", "setCurrencyIcon(coin)" }.Select(c => P + "." + c);
        // The expected lines are the constructor line with the currency name, then one line per
        // call in call order, each prefixed by the plugin class name; empty lines from the split
        // are dropped.
        Assert.Equal(calls.Prepend("AndroidJavaObject " + P + "(coins)"), output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void ReverseShowsPlainSpeedAndOnlyABeatenBestIsKept()
    {
        // The stored best of 5 is set before Level loads. Reversing at -4 is shown as 004, without
        // a sign.
        Drive(setup: () => GameConstants.GameBestHighSpeed = 5);
        Do(Car + "-4", "wait 0.01");
        Assert.Equal("004", Text("SpeedometerTxt"));
        // At 20.9 no timing text appears, while at 21 the timer runs. One second at 21 does not
        // beat the best of 5, so the best stays 5 and TopSpeedShine stays hidden. The ?? guards
        // against a null text.
        Do(Car + "20.9", "wait 0.5");
        Assert.DoesNotContain("sec", Text("HighSpeedText") ?? "");
        Do(Car + "21", "wait 1", Car + "0", "wait 0.01");
        Assert.Equal(5, GameConstants.GameBestHighSpeed);
        Assert.Equal("Best : 05.0 sec", Text("BestHighSpeedText"));
        Assert.False(Shown("TopSpeedShine"));
    }

    [Fact]
    public void LastCheckpointHidesTheCounterAndRevealsTheSlot()
    {
        Drive("Ambulances", 5);
        // After three collections the counter reads 3 / 3 and is hidden along with the last
        // checkpoint, the slot appears and the arrow points at 0.
        Do(Cam + "CheckPointCollected", Cam + "CheckPointCollected", Cam + "CheckPointCollected", "wait 0.01");
        Assert.Equal("3 / 3", Text("CheckpointText"));
        Assert.False(Shown("CheckpointText") || Shown("Checkpoint3"));
        Assert.True(Shown("Parking Spot"));
        Assert.Equal(0, GpsZ, 0);
    }

    [Fact]
    public void TheCockpitViewIsNeverLowered()
    {
        // In the cockpit view, lowering keeps distance 0.15 and height -0.02, and the collider
        // keeps its 20×13×30 size.
        Drive();
        Do(ToCockpit);
        Do(Cam + "BringDownCamera true", "wait 1");
        Assert.Equal((0.15f, -0.02f), (CF.distance, CF.height));
        Near(new Vector3(20, 13, 30), CF.ParkColl1.size);
    }

    [Fact]
    public void ThreePointsOrUnderTwoSecondsDoNotParkAndLeavingClearsIt()
    {
        Drive();
        // Three points held for 3 s do not park. Adding the fourth for 1.9 s does not park either,
        // and leaving it then keeps both flags false.
        Points("enter", 3);
        Do("wait 3");
        Assert.False(ParkingSpot.IsParked);
        Do("enter \"Parking Spot\" ParkingPoint4", "wait 1.9");
        Assert.False(ParkingSpot.IsParked);
        Do("exit \"Parking Spot\" ParkingPoint4", "wait 3");
        Assert.False(ParkingSpot.IsParked || HUD.ParkingComplete);
    }

    [Fact]
    public void SteeringClampsHoldsWhileTheFingerStaysAndEasesBack()
    {
        Drive();
        // Angles 30 to 420 in 30° steps turn the wheel 390° clockwise, past the 270° that gives
        // full input, so the value clamps at 1. A later touch far from the wheel at (600, 600)
        // keeps it there.
        Steer(Enumerable.Range(1, 14).Select(i => 30 * i).ToArray());
        Assert.Equal(1, SteeringWheel.SteeringRotation);
        Do("touch 600 600", "wait 0.1");
        Assert.Equal(1, SteeringWheel.SteeringRotation);
        Do("release", "wait 0.01");
        // One frame after release the value has dropped from 1 to 0.85, and it is back at 0 within
        // a further 0.4 s.
        Assert.Equal(0.85f, SteeringWheel.SteeringRotation, 4);
        Do("wait 0.4");
        Assert.Equal(0, SteeringWheel.SteeringRotation);
        // Angles 330 down to 30 turn the wheel 300° counter-clockwise, so the value clamps at -1.
        Steer(Enumerable.Range(1, 11).Select(i => 360 - 30 * i).ToArray());
        Assert.Equal(-1, SteeringWheel.SteeringRotation);
        Do("release", "wait 0.5");
        // Touches at 30, 0 and -30 degrees turn the wheel 60° counter-clockwise, giving -60/270,
        // checked to two digits.
        Steer(30, 0, -30);
        Assert.Equal(-60f / 270, SteeringWheel.SteeringRotation, 2);
    }
}
