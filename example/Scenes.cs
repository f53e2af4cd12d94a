/*
 * Builds each scene and resource in code for the engine. Install registers Build and Load. Build
 * picks a builder by scene name, and each builder creates objects with Make and wires the scene's
 * scripts by hand. Fill walks a script's public fields by reflection and makes a child object,
 * component or named asset for each one still null. Scripts that need a specific link get it set
 * before Fill runs, so Fill leaves it alone. Finished templates go to Engine.Prefab, and Load
 * caches level prefabs in levels so each path is built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds, from code, each scene that holds a script of the game, as the engine would load it: blank
/// placeholder objects for the art, and every field the scripts read set. Screen pixels are world x and y.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Level uses each name's index to derive its top speed, and the names become the prefab object
    /// names.
    /// </summary>
    public static readonly string[] Cars = { "Mini Zeal", "Vagabond", "Renegade X7", "QuickSilver 5", "Chiron 1", "Wild Eagle", "Limo" };
    public static readonly string[] Trucks = { "Razor Load XL", "Crush 3500", "Militia Claw", "WW2 Impulse" };
    public static readonly string[] Buses = { "Omni Coach", "Oxirush", "Air Master", "School Transit" };
    public static readonly string[] Ambulances = { "Lifeguard S3", "LifeGuard S4" };
    public static readonly string[] Trailers = { "Freightranger 230", "Prime Fueler", "Steel Blizzard", "Blue Slinger" };

    /// <summary>
    /// Level prefabs keyed by their resource path, such as "Levels/12"; entries are added by Load
    /// and never removed.
    /// </summary>
    static readonly Dictionary<string, GameObject> levels = new Dictionary<string, GameObject>();

    /// <summary>Hands the engine this host's scenes and resources.</summary>
    public static void Install()
    {
        Engine.SceneBuilder = Build;
        Engine.ResourceLoader = Load;
    }

    /// <summary>Builds the named scene; scenes without a script of the game stay empty.</summary>
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "1_SplashScreen":
                // With a null parent, Fill puts the generated children under the splash object
                // itself.
                Fill(Make("SplashScreen").AddComponent<SplashScreen>(), null);
                break;
            case "3_LevelSelectScreen":
                LevelSelect();
                break;
            case "Level":
                Level();
                break;
            default:
                // Any other scene name builds nothing and only prints a note.
                Console.WriteLine("(nothing of the game runs in " + scene + "; type a command)");
                break;
        }
    }

    static void LevelSelect()
    {
        Camera hudCam = Make("HUD Camera", null, new Vector3(0, 0, -100)).AddComponent<Camera>();
        Make("TapDetector").AddComponent<TapDetector>();

        // One world unit under the screen root is 100 pixels, so the tabs' slides and the 0.7 a row
        // scroll move the icons by whole icon rows.
        Transform root = Make("LevelSelectRoot").transform;
        root.localScale = new Vector3(100, 100, 1);
        Transform scroll = Make("ScrollArea", root).transform;
        // A tab at x -5.09 and y 1.01 cancels OnTab's offsets. With the scroll area at rest,
        // Level_1 at OnTab(100, 650) has local position (6.09, 5.49), which the 100x root scale
        // turns into world (100, 650).
        GameObject normalTab = Make("NormalLevels", scroll, new Vector3(-5.09f, 1.01f, 0));
        GameObject precisionTab = Make("PrecisionLevels", scroll, new Vector3(0.42f, 1.01f, 0));

        var screen = Make("LevelSelectScreen").AddComponent<LevelSelectScreen>();
        screen.gameObject.AddComponent<AudioSource>();
        screen.HUDCam = hudCam;
        screen.ScrollArea = scroll;
        screen.StarsTxt = Make("StarsTxt", Make("StarsCounter", screen.transform).transform).AddComponent<tk2dTextMesh>();

        // The tabs and stars text are set before Fill, and Fill only fills fields that are still
        // null.
        var check = Make("NormalLevelCheck").AddComponent<NormalLevelCheck>();
        check.normalLevelTab = normalTab;
        check.precisionLevelTab = precisionTab;
        check.StarsText = screen.StarsTxt;
        Fill(check, null);

        // 100 normal icons make 34 rows, since rows are (n - 1) / 3 for n up to 100. There are 30
        // precision icons.
        for (int n = 1; n <= 100; n++)
            Icon<LevelIcons>("Level_" + n, normalTab, n, check);
        for (int n = 1; n <= 30; n++)
            Icon<LevelIconsPrecision>("Precision_" + n, precisionTab, n, check);
        // Each tab's own intro and garage icons, right of the level columns and clear of the other
        // tab's icons after either slide (the tabs lie 551 pixels apart before it and 712 after).
        foreach (string name in new[] { "Level_intro", "Level_garage", "Precision_intro", "Precision_garage" })
        {
            // Intro buttons go to screen (1100, 650) and garage buttons to (1200, 650), on their
            // own tab.
            GameObject button = Make(name, (name.StartsWith("Level") ? normalTab : precisionTab).transform, OnTab(name.EndsWith("intro") ? 1100 : 1200, 650));
            button.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
            button.tag = "LevelIcon";
        }

        Transform icon(int n) => normalTab.transform.Find("Level_" + n);
        // LevelLocks holds the lock sprites of icons 2, 3 and 1, in that order, found by the child
        // names Fill gave them.
        screen.LevelLocks = new[] { icon(2), icon(3), icon(1) }.Select(t => t.Find("LockIcon").GetComponent<tk2dSprite>()).ToArray();
        // The first list starts these children inactive. The second gives array lengths, such as
        // twenty children FuelBar1 to FuelBar20.
        Fill(screen, null,
            "WatchVideoPopup LoadingBG NoFuelPopup NotEnoughStarsPopup NotEnoughCoinsPopup UnlockPrecisionPopUp BuyLevelsWithCoinsPopup RowUnlockButtons LoadingBar precisionText",
            "FuelBar:20 RowUnlockButtons:33 RowsStarsText:33 RowsStarsTextPrecision:9 LocalizedTexts:11 Sounds:1");
    }

    /// <summary>Where a point of the screen lies on a tab while that tab is the one shown.</summary>
    static Vector3 OnTab(float x, float y) => new Vector3(x / 100 + 5.09f, y / 100 - 1.01f, 0);

    /// <summary>A level icon: its "BG" sprite, lock, five stars, video button, score and number, and a
    /// collider, three to a row, 70 pixels a row.</summary>
    static void Icon<T>(string name, GameObject tab, int n, NormalLevelCheck check) where T : MonoBehaviour, new()
    {
        // Three columns of 100 pixels and rows 70 pixels apart. For n = 5, the column is 4 % 3 =
        // 1, so x = 200, and the row is 4 / 3 = 1, so y = 580. For n = 100, the column is 0 and y
        // = 650 - 70 * 33 = -1660.
        GameObject go = Make(name, tab.transform, OnTab(100 + 100 * ((n - 1) % 3), 650 - 70 * ((n - 1) / 3)));
        go.tag = "LevelIcon";
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
        Make("BG", go.transform).AddComponent<tk2dSprite>();
        var script = go.AddComponent<T>();
        // Only precision icons get the shared NormalLevelCheck.
        if (script is LevelIconsPrecision precision)
            precision.levelCheck = check;
        // Makes the stars as LevelStars1 to LevelStars5 and starts the video button inactive. The
        // LevelIcon field is left null.
        Fill(script, go.transform, "LevelStars VedioBtn", "LevelStars:5", "LevelIcon");
        // Finds the lock and star children by the names Fill created, so these lines must come
        // after Fill.
        go.transform.Find("LockIcon").gameObject.AddComponent<tk2dSprite>().SetSprite("Lock");
        for (int i = 1; i <= 5; i++)
            go.transform.Find("LevelStars" + i).gameObject.AddComponent<tk2dSprite>().SetSprite("Star");
    }

    static void Level()
    {
        GameObject mainCam = Make("Main Camera", null, new Vector3(0, 5, -10));
        mainCam.tag = "MainCamera";
        mainCam.AddComponent<Camera>();
        AudioSource audio = mainCam.AddComponent<AudioSource>();
        var orbit = mainCam.AddComponent<CameraTouchOrbit>();
        var follow = mainCam.AddComponent<CameraFollow>();
        // Follow starts disabled while orbit runs the vehicle choice.
        follow.enabled = false;

        GameObject hudCam = Make("HUD Camera", null, new Vector3(0, 0, -100));
        hudCam.AddComponent<Camera>();
        hudCam.AddComponent<tk2dCamera>();
        var hud = hudCam.AddComponent<HUD>();
        hud.Controls = Make("Controls", hudCam.transform);
        // Controls stay hidden until HUD.ShowControls activates them for the chosen vehicle.
        hud.Controls.SetActive(false);
        GameObject wheel = Make("SteeringWheel", hud.Controls.transform, new Vector3(200, 200, 0));
        wheel.layer = 10;
        wheel.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
        wheel.AddComponent<SteeringWheel>().HUDCam = hudCam.GetComponent<Camera>();
        Fill(hud, hudCam.transform, "ParkText");
        // Fill created ParkText inactive, and it gets its text here; BlinkParkText toggles it
        // later.
        hud.ParkText.AddComponent<tk2dTextMesh>().text = "PARK";

        orbit.CF = follow;
        // The main camera's single AudioSource is shared by both camera scripts.
        orbit.AudSrc = follow.AudSrc = audio;
        orbit.CityPrefab = City();
        // Each kind adds a fixed step to a base speed by index. Cars run from 30 to 60, so Limo at
        // index 6 gets 30 + 5 * 6 = 60. Trailers go 18, 20, 22, 24.
        orbit.Cars = Cars.Select((n, i) => Vehicle(n, 30 + 5 * i, "Car")).ToArray();
        orbit.Trucks = Trucks.Select((n, i) => Vehicle(n, 22 + 3 * i, "Truck")).ToArray();
        orbit.Buses = Buses.Select((n, i) => Vehicle(n, 20 + 3 * i, "Bus")).ToArray();
        orbit.Ambulances = Ambulances.Select((n, i) => Vehicle(n, 28 + 4 * i, "Ambulance")).ToArray();
        orbit.Trailers = Trailers.Select((n, i) => Trailer(n, 18 + 2 * i)).ToArray();
        // Eleven cargo prefabs, named Cargo1 to Cargo11.
        orbit.TruckObjects = Enumerable.Range(1, 11).Select(i => Prefab(Make("Cargo" + i))).ToArray();
        GameObject rain = Make("Rain");
        rain.AddComponent<ParticleSystem>();
        rain.AddComponent<AudioSource>().clip = new AudioClip { name = "RainSound" };
        orbit.SeasonsPrefab = new[] { Prefab(rain), Prefab(Make("Snow")) };

        // The bottom strip: the first two letters of a name give its slide direction.
        string[] strip = { "LT_PreviousCar", "RT_NextCar", "UP_Garage", "DN_TopSpeed", "DN_CarName", "DN_Drive", "DN_BuyWithCoins",
            "DN_BuyInGarage", "DN_CarNameBlack", "UP_Back", "LT_Coins", "RT_Stars", "LT_Invincibility", "LT_Freeze" };
        // The strip is built in the order of the names. Index 3, DN_TopSpeed, sits at y -0.72 and
        // every other button at 0.29.
        orbit.BottomStripButtons = strip.Select((n, i) => Make(n, hudCam.transform, new Vector3(0, i == 3 ? -0.72f : 0.29f, 0))).ToArray();
        // Indices 3 and 4 carry text on the button itself. Indices 6, 8, 10 and 11 get a separate
        // "Text" child. The sprite indices are separate again.
        foreach (int i in new[] { 3, 4 })
            orbit.BottomStripButtons[i].AddComponent<tk2dTextMesh>();
        foreach (int i in new[] { 6, 8, 10, 11 })
            Make(strip[i] + "Text", orbit.BottomStripButtons[i].transform).AddComponent<tk2dTextMesh>();
        foreach (int i in new[] { 0, 1, 2, 5, 6, 7, 9, 12, 13 })
            orbit.BottomStripButtons[i].AddComponent<tk2dSprite>();
        // The last list leaves those fields null for the scripts themselves to set.
        Fill(orbit, hudCam.transform, "FuelDecreaseText FuelTutPopup SeasonLockPopup FuelShine CarLockedPopup FadeScreen",
            "FuelBar:20 SeasonLocks:6 AudClips:2", "CurrentVehicleCollections CarInitalPosition TotalCoinsHUD TotalStarsHUD AllVehicleMaterials");

        GameObject highSpeed = Make("HighSpeed", hudCam.transform, new Vector3(0.4f, 0, 0));
        follow.HighSpeedText = Make("HighSpeedText", highSpeed.transform).AddComponent<tk2dTextMesh>();
        GameObject counter = Make("CheckpointCounter", hudCam.transform);
        follow.CheckpointText = Make("CheckpointText", counter.transform).AddComponent<tk2dTextMesh>();
        // The counter and the cockpit image start hidden once their text and sprite are attached.
        counter.SetActive(false);
        follow.CockpitImage = Make("CockpitImage", hudCam.transform);
        follow.CockpitImage.AddComponent<tk2dSprite>().SetSprite("Cockpit_Car");
        follow.CockpitImage.SetActive(false);
        follow.HUDCam = hudCam.GetComponent<Camera>();

        GameObject screenshot = Make("Screenshot Camera");
        var shot = screenshot.AddComponent<ScreenshotCamera>();
        shot.SSCamera = screenshot.AddComponent<Camera>();
        shot.SSMaterial = new Material { name = "ScreenshotMaterial" };
        // The screenshot object is built with its camera and material, then deactivated and handed
        // to follow.
        screenshot.SetActive(false);
        follow.SSCamera = screenshot;
        Fill(follow, hudCam.transform, "ScreenshotImage ScreenshotLoading GPSIndctr TopSpeedShine", "ScreenshotTexts:3 AudClips:4",
            "Vehicle CurrentSeason target GPSDir ParkingSlot ParkColl1 ParkColl2");
    }

    static GameObject City()
    {
        GameObject city = Make("City");
        var complete = city.AddComponent<CompleteCity>();
        Make("PoleBarrier", city.transform, new Vector3(-20, 0, 5)).AddComponent<PoleBarrier>();
        Make("RoadBlocker", city.transform, new Vector3(20, 0.32f, 5)).AddComponent<RoadBlocker>();
        Fill(complete, city.transform, "NightModeLights", "CityLines:3 SeasonLooks:4");
        // Fill made both colliders as BoxCollider children of the city, so their sizes can be set
        // only after it runs.
        complete.ParkingCollider.size = new Vector3(20, 13, 30);
        complete.BridgeCollider.size = new Vector3(7, 7, 41);
        return Prefab(city);
    }

    static GameObject Vehicle(string name, float topSpeed, string kind)
    {
        GameObject vehicle = Half(name, topSpeed, true);
        if (kind == "Ambulance")
        {
            GameObject lights = Make("AmbLights", vehicle.transform, new Vector3(0, 2, 0));
            // Two lights, 0.5 to either side, start off. StartAmbulance and StopAmbulance switch
            // them.
            lights.AddComponent<AmbulanceLights>().Lights = new[] { -0.5f, 0.5f }.Select(x => Make("Light", lights.transform, new Vector3(x, 0, 0)).AddComponent<Light>()).ToArray();
            foreach (Light light in lights.GetComponent<AmbulanceLights>().Lights)
                light.enabled = false;
        }
        if (kind == "Truck")
            Make("Truck Load", vehicle.transform, new Vector3(0, 1.5f, -1.5f));
        return Prefab(vehicle);
    }

    /// <summary>A drivable body: rigidbody, controller, "CentrePoint", "Screenshot Point" and, where
    /// asked, the four "ParkingPoints" corners.</summary>
    static GameObject Half(string name, float topSpeed, bool parkingPoints, Transform parent = null)
    {
        GameObject body = Make(name, parent);
        body.AddComponent<Rigidbody>();
        body.AddComponent<EVP.VehicleController>().maxSpeedForward = topSpeed;
        Make("CentrePoint", body.transform, new Vector3(0, 1, 0));
        Make("Screenshot Point", body.transform);
        // With parkingPoints false the loop runs zero times. Corners 1 to 4 land at (-1, 0, -2),
        // (1, 0, -2), (-1, 0, 2) and (1, 0, 2).
        for (int i = 1; parkingPoints && i <= 4; i++)
        {
            GameObject corner = Make("ParkingPoint" + i, body.transform, new Vector3(i % 2 == 0 ? 1 : -1, 0, i > 2 ? 2 : -2));
            corner.tag = "ParkingPoints";
            corner.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        }
        return body;
    }

    /// <summary>A trailer rig: "&lt;name&gt;_Front" drives, "&lt;name&gt;_Back" carries the parking
    /// corners and the wheels that RigidbodySleepPrevention keeps on their colliders.</summary>
    static GameObject Trailer(string name, float topSpeed)
    {
        GameObject rig = Make(name);
        Half(name + "_Front", topSpeed, false, rig.transform);
        // Both halves share the rig's top speed. Only the back, placed 6 units behind, gets
        // parking corners.
        GameObject back = Half(name + "_Back", topSpeed, true, rig.transform);
        back.transform.localPosition = new Vector3(0, 0, -6);
        var sleep = back.AddComponent<RigidbodySleepPrevention>();
        sleep.enabled = false;
        // An empty inactive list leaves every child active. ObjectsToBreak:0 gives an empty array
        // instead of null.
        Fill(sleep, back.transform, "", "ObjectsToBreak:0 Wheels:4 WheelCollider:4");
        return Prefab(rig);
    }

    /// <summary>What Resources.Load gives: the level prefabs "Levels/N" and "Precision/N", made once each.</summary>
    public static UnityEngine.Object Load(string path)
    {
        if (!levels.TryGetValue(path, out GameObject level))
        {
            // The number after the first '/' is used, so "Precision/7" gives 7. A path with no '/'
            // is parsed whole, and text that is not a number throws.
            int n = int.Parse(path.Substring(path.IndexOf('/') + 1));
            level = Make("Level " + path);
            level.AddComponent<Level>();
            Make("Car Initial Position", level.transform);
            // Every fourth level parks on an upper floor.
            Spot("Parking Spot", level.transform, new Vector3(0, n % 4 == 0 ? 6 : 0, 30));
            GameObject checkpoints = Make("Checkpoints", level.transform);
            // The checkpoints alternate sides: (10, 0, 10), (0, 0, 20), (10, 0, 30). Their lights
            // start off.
            checkpoints.AddComponent<Checkpoints>().CheckpointObjects = Enumerable.Range(1, 3)
                .Select(i => Make("Checkpoint" + i, checkpoints.transform, new Vector3(10 * (i % 2), 0, 10 * i))).ToArray();
            foreach (GameObject point in checkpoints.GetComponent<Checkpoints>().CheckpointObjects)
                point.AddComponent<Light>().enabled = false;
            // Tut_1 gets its own start point, 20 units back, apart from the level's start point.
            Make("Car Initial Position", Make("Tut_1", level.transform).transform, new Vector3(0, 0, -20));
            Spot("Tut Parking Spot", level.transform, new Vector3(5, 0, 10));
            // The level is cached before it is returned, so a second Load of the same path gives
            // the same object.
            levels[path] = Prefab(level);
        }
        return level;
    }

    static void Spot(string name, Transform level, Vector3 position)
    {
        GameObject spot = Make(name, level, position);
        spot.AddComponent<tk2dSprite>().SetSprite("ParkingSlot");
        spot.AddComponent<BoxCollider>().size = new Vector3(4, 2, 7);
        spot.AddComponent<ParkingSpot>();
    }

    /// <summary>
    /// The position is local, so it is measured from the parent. With no parent the object is
    /// placed at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Prefab(GameObject go)
    {
        Engine.Prefab(go);
        return go;
    }

    /// <summary>
    /// Fills a script's unset public object fields with new child objects named after the field (a
    /// component field gets a child holding that component); arrays get "Name:length" children named
    /// Name1, Name2... The fields named in inactive start inactive; those in skip are left alone.
    /// </summary>
    static void Fill(Component script, Transform under, string inactive = "", string arrays = "", string skip = "")
    {
        // With no parent given, parts go under the script's own object.
        under = under ?? script.transform;
        // "FuelBar:20 Sounds:1" becomes FuelBar to 20 and Sounds to 1. An empty string gives an
        // empty map, and a name given twice makes ToDictionary throw.
        var lengths = arrays.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split(':')).ToDictionary(a => a[0], a => int.Parse(a[1]));
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Fields already holding a value are kept, which is how callers' own links survive.
            if (skip.Split(' ').Contains(field.Name) || field.GetValue(script) != null)
                continue;
            bool off = inactive.Split(' ').Contains(field.Name);
            // An array field without a length entry stays null.
            if (field.FieldType.IsArray && lengths.TryGetValue(field.Name, out int length))
            {
                Array items = Array.CreateInstance(field.FieldType.GetElementType(), length);
                for (int i = 0; i < length; i++)
                    items.SetValue(Part(field.FieldType.GetElementType(), field.Name + (i + 1), under, off), i);
                field.SetValue(script, items);
            }
            else if (!field.FieldType.IsArray)
            {
                object part = Part(field.FieldType, field.Name, under, off);
                // Part returns null for types it doesn't build, such as ints or strings, and those
                // fields stay unset.
                if (part != null)
                    field.SetValue(script, part);
            }
        }
    }

    static object Part(Type type, string name, Transform under, bool inactive)
    {
        // Audio clips and materials become new named assets with no object, and the inactive flag
        // doesn't apply to them.
        if (type == typeof(AudioClip) || type == typeof(Material))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            return null;
        GameObject go = Make(name, under);
        // The object is deactivated before any component is added to it.
        go.SetActive(!inactive);
        if (type == typeof(GameObject))
            return go;
        // Every GameObject already has a Transform, so a Transform field takes the existing one
        // instead of adding another.
        Component part = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        (part as tk2dBaseSprite)?.SetSprite(name);
        return part;
    }
}
