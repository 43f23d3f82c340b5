// The host's scene: what the Unity editor's saved scene holds, built in code with the game's real
// components and their references. Objects are named after the field that holds them; one pass at
// the end wires each manager's still empty reference fields to the object of that name.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the playable scene in code: the managers, the world, four vehicles, 48 levels and the
/// whole NGUI interface, each a GameObject named after the field that will hold it. The order of
/// creation matters: managers come first, objects are then built and given their direct references,
/// and only at the end does WireByName fill each manager's remaining empty fields by matching field
/// names to object names, so every name here must match a field. Panels that the game shows later
/// are created inactive. Build must run once, before the first frame, and ends by starting the menu
/// music.
/// </summary>
public static class Scene
{
    /// <summary>
    /// These must equal PlayerVehicle.VehicleType member names exactly, since BuildVehicle parses
    /// them with Enum.Parse; their order is the order of the vehicles array.
    /// </summary>
    static readonly string[] VehicleNames = { "Coupe", "Limo", "HeavyTruck", "PickupTruck" };

    /// <summary>
    /// Each field is both the AchievementsManager field set by reflection and the name prefix of
    /// its row's objects; rows are laid out 100 units apart in this order.
    /// </summary>
    static readonly (string field, string name, string description)[] Achievements =
    {
        ("oneMileClubAchiev", "One Mile Club", "Drive 1 mile"),
        ("threeMileClubAchiev", "Three Mile Club", "Drive 3 miles"),
        ("sevenMileClubAchiev", "Seven Mile Club", "Drive 7 miles"),
        ("parkingMasterAchiev", "Parking Master", "Park 10 times"),
        ("parkingChampAchiev", "Parking Champ", "Park 40 times"),
        ("parkingKingAchiev", "Parking King", "Park 100 times"),
        ("coupeCruiserAchiev", "Coupe Cruiser", "Win 36 stars with the Coupe"),
        ("leChaffeurAchiev", "Le Chaffeur", "Win 36 stars with the Limo"),
        ("superHeavyTruckerAchiev", "Super Heavy Trucker", "Win 36 stars with the Heavy Truck"),
        ("swiftPickupTruckerAchiev", "Swift Pickup Trucker", "Win 36 stars with the Pickup Truck"),
        ("noBrakesParkingAchiev", "No Brakes Parking", "Park 20 levels without braking"),
        ("totalParkingSupremeAchiev", "Parking Supreme", "Unlock the 11 other achievements"),
    };

    /// <summary>
    /// Creates the whole scene once and wires it; the managers are made first so they precede all
    /// other objects in the engine's lists.
    /// </summary>
    public static void Build()
    {
        // The script execution order: input is read before the game manager checks it.
        InputManager inputManager = Obj<InputManager>("InputManager", null);
        GameManager gameManager = Obj<GameManager>("GameManager", null);
        CameraControl cameraControl = Obj<CameraControl>("CameraControl", null, 0, 5, -10);
        PluginManager pluginManager = Obj<PluginManager>("PluginManager", null);
        DrivingWheel drivingWheel = Obj<DrivingWheel>("DrivingWheel", null);

        // The world.
        Obj<Light>("sun", null, 0, 50, 0);
        // The ground is 2000 by 2000 with its top face at height 0, since its centre is 0.5 below
        // and it is 1 thick.
        Box(Obj("Ground", null, 0, -0.5f, 0), new Vector3(2000, 1, 2000), Vector3.zero, 0);
        // A unit box far from the levels on layer 13, the default obstacle of the host's crash
        // command.
        Box(Obj("Obstacle", null, 900, 0.5f, 900), Vector3.one, Vector3.zero, 13);
        cameraControl.gameCamera = Obj<Camera>("game3DCamera", cameraControl.transform);
        cameraControl.gameCamera.enabled = false;
        pluginManager.loadingCamera = Obj<Camera>("loadingCamera", pluginManager.transform);
        LevelObjects levelObjects = BuildLevels();
        PlayerVehicle[] vehicles = VehicleNames.Select((name, i) => BuildVehicle(name, i)).ToArray();

        // The user interface, far from the world; its camera looks along +Z at pixel units.
        Transform ui = Obj("UIRoot", null, 0, 10000, 0).transform;
        // Placed 100 units behind the UI root, looking along +Z toward the widgets.
        Camera uiCamera = Obj<Camera>("ui2DCamera", ui, 0, 0, -100);
        uiCamera.enabled = false;
        // The two anchors sit half a screen width left and right of the UI centre.
        Obj<UIAnchor>("leftAnchor", ui, -Screen.width / 2f, 0);
        Obj<UIAnchor>("rightAnchor", ui, Screen.width / 2f, 0);
        Sprite("transparentBG", ui, 0, 0, "transparent");
        Obj("timerShakeReference", ui);

        // Created inactive, like every menu item given false, so they appear only once the game
        // activates them.
        Sprite("title", ui, -325, 425, "title", false);
        Button("parkButton", ui, -200, 120, "park", false);
        Button("storeButton", ui, -200, 0, "store", false);
        Button("optionsButton", ui, -240, -120, "options", false);
        Button("achievementsButton", ui, -300, -240, "achievements", false);
        Button("backButton", ui, -200, 300, "back", false);
        // The object name soundButton matches no field named soundButtonSprite, so this reference
        // is set by hand instead of by WireByName.
        gameManager.soundButtonSprite = Button("soundButton", ui, -60, 450, "sound off", false).GetComponent<UISprite>();
        Transform share = Obj("shareButtons", ui, -60, -550, 0, false).transform;
        // All share buttons sit at the holder's origin, and each sprite name is the object name
        // without "Button": facebookButton shows "facebook".
        foreach (string button in new[] { "moreGamesButton", "facebookButton", "twitterButton", "googlePlusButton", "mailButton" })
            Button(button, share, 0, 0, button.Replace("Button", ""));

        Transform store = Obj("storeHolder", ui, 0, -750, 0, false).transform;
        Button("disableAdsStoreButton", store, 0, 100, "disable ads");
        Button("instantSkipLevelButton", store, 0, 0, "instant skip");
        Button("restorePurchasesButton", store, 0, -100, "restore");
        Transform options = Obj("optionsHolder", ui, 0, -750, 0, false).transform;
        // Each check mark is a child of its button, so hiding the button hides it too.
        Sprite("touchSettingCheckMark", Button("touchControlsButton", options, -150, 0, "touch controls").transform, 0, 0, "check");
        Sprite("tiltSettingCheckMark", Button("tiltControlsButton", options, 150, 0, "tilt controls").transform, 0, 0, "check");

        Button("leftArrow", ui, -580, 0, "left arrow", false);
        Button("rightArrow", ui, 580, 0, "right arrow", false);
        Transform slidesHolder = Obj("slidesHolder", ui).transform;
        gameManager.slides = new GameObject[4];
        gameManager.levelButtons = new LevelButton[48];
        // Four chapter slides of twelve buttons; chapter 2 level 3 lands at index (2 - 1) * 12 + 3
        // - 1 = 14.
        for (int chapter = 1; chapter <= 4; chapter++)
        {
            gameManager.slides[chapter - 1] = Obj("Slide" + chapter, slidesHolder, 0, 0, 0, false);
            for (int level = 1; level <= 12; level++)
                gameManager.levelButtons[(chapter - 1) * 12 + level - 1] = BuildLevelButton(gameManager.slides[chapter - 1].transform, chapter, level);
        }

        BuildAchievements(ui);
        BuildHud(ui, drivingWheel, inputManager);

        Transform menu = Obj("gameMenuHolder", ui, 0, -700, 0, false).transform;
        Label("gameMenuHeading", menu, 0, 250, "Game Paused");
        Transform stars = Obj("gameMenuStarsHolder", menu, 0, 150, 0, false).transform;
        // The three stars sit at x -100, 0 and 100.
        for (int i = 1; i <= 3; i++) Sprite("star" + i, stars, (i - 2) * 100, 0, "empty star");
        Transform menuButtons = Obj("gameMenuButtonsHolder", menu).transform;
        // The Resume label is a child of the resume button, so it moves and hides with it.
        Label("resumeButtonLabel", Button("resumeButton", menuButtons, 0, 100, "button").transform, 0, 0, "Resume");
        Button("restartButton", menuButtons, 0, 0, "restart");
        Button("menuButton", menuButtons, 0, -100, "menu");
        Button("advertButton", menuButtons, 0, -200, "more");
        Button("rateUsButton", menu, -250, -250, "rate us", false);
        Button("disableAdsButton", menu, 250, -250, "disable ads", false);

        // This holder sits one unit nearer the camera than the others.
        Transform skip = Obj("skipLevelHolder", ui, 0, 700, -1, false).transform;
        Label("skipLevelMessage", skip, 0, 50, "The level unlocks in");
        Label("skipLevelTime", skip, 0, 0, "");
        Button("skipLevelOkButton", skip, 0, -100, "ok");
        Transform popup = Obj("showAchievementsHolder", ui, 0, 0, 0, false).transform;
        Label("achievementName", popup, 0, 30, "");
        Label("achievementDesc", popup, 0, -30, "");
        Button("achievementsOkButton", popup, 0, -120, "ok");
        Transform advert = Obj("advertHolder", ui, 0, 0, 0, false).transform;
        Button("tPYesButton", advert, -150, -100, "yes");
        Button("tPNoButton", advert, 150, -100, "no");

        // The colour modifier sits on the UI root itself, which is also given as its cameraRoot.
        ButtonAndLabelColorModifier colors = ui.gameObject.AddComponent<ButtonAndLabelColorModifier>();
        colors.cameraRoot = ui.gameObject;
        colors.labelColor = new Color32(40, 40, 40, 255);
        colors.buttonNormalColor = new Color32(255, 200, 0, 255);
        colors.buttonTouchedColor = new Color32(255, 150, 0, 255);

        // The managers' references.
        gameManager.vehicles = vehicles;
        gameManager.levelObjects = levelObjects;
        gameManager.skipIntervalMinutes = 1;
        cameraControl.thisTransform = cameraControl.transform;
        cameraControl.minZDistance = 1;
        inputManager.uiCamera = uiCamera;
        drivingWheel.gamecamera = uiCamera;
        drivingWheel.angleLimit = 120;
        // Must run after every object exists; WireByName fills only null or destroyed fields, so
        // the assignments above are kept.
        foreach (Component manager in new Component[] { gameManager, inputManager, cameraControl, drivingWheel })
            WireByName(manager);
        // mainMenuMusic is filled by WireByName from the object of that name made in BuildHud; it
        // loops at volume 0, so it plays without sound.
        AudioSource music = gameManager.mainMenuMusic;
        music.loop = true;
        music.volume = 0;
        music.Play();
    }

    /// <summary>
    /// Makes 48 inactive levels named "1" to "48", stored at indexes 0 to 47 under one Levels
    /// object.
    /// </summary>
    static LevelObjects BuildLevels()
    {
        GameObject levelsObject = Obj("Levels", null);
        LevelObjects levelObjects = levelsObject.AddComponent<LevelObjects>();
        levelsObject.AddComponent<LevelObjectsAdder>().levelObjects = levelObjects;
        levelObjects.levels = new GameObject[48];
        for (int i = 0; i < 48; i++)
        {
            GameObject level = Obj((i + 1).ToString(), levelsObject.transform, 0, 0, 0, false);
            LevelData data = level.AddComponent<LevelData>();
            level.AddComponent<LevelDataAdder>();
            data.startPoint = Obj("startPoint", level.transform).transform;
            // Each level gets a 60-second limit, with star thresholds of 40 and 20.
            data.levelTime = 60;
            data.threeStarTime = 40;
            data.twoStarTime = 20;
            // Chapter 1 level 2 starts on the right view: its tutorial's camera tap works from there.
            data.defaultCamMode = i == 1 ? 1 : 0;
            // i % 12 == 2 picks the third level of each chapter, levels 3, 15, 27 and 39, which
            // get a second spot 40 ahead.
            data.parkingSpots = i % 12 == 2
                ? new[] { BuildParkingSpot(level.transform, "ParkingSpot", 20), BuildParkingSpot(level.transform, "ParkingSpot2", 40) }
                : new[] { BuildParkingSpot(level.transform, "ParkingSpot", 20) };
            // A cone with a Rigidbody on layer 13 stands 6 right and 10 ahead of the start, and is
            // listed among the level's rigid bodies.
            GameObject cone = Obj("Cone", level.transform, 6, 0.5f, 10);
            cone.AddComponent<Rigidbody>();
            Box(cone, new Vector3(0.5f, 1, 0.5f), Vector3.zero, 13);
            data.rigidBodies = new[] { cone.transform };
            // Along the left side, its near face 4 left of the start line, past the farthest spot.
            Box(Obj("Wall", level.transform, -4.5f, 0, 20), new Vector3(1, 8, 60), new Vector3(0, 4, 0), 12);
            levelObjects.levels[i] = level;
        }
        return levelObjects;
    }

    /// <summary>
    /// A spot stands ahead units in front of the level origin; its 4 by 8 collider on layer 14
    /// starts disabled, and its two sprites start hidden.
    /// </summary>
    static ParkingSpot BuildParkingSpot(Transform level, string name, float ahead)
    {
        ParkingSpot spot = Obj<ParkingSpot>(name, level, 0, 0, ahead);
        spot.parkingSpotCollider = Box(spot.gameObject, new Vector3(4, 1, 8), new Vector3(0, 0.5f, 0), 14);
        spot.parkingSpotCollider.enabled = false;
        spot.parkHereTexts = new[] { Sprite("parkHereText", spot.transform, 0, 0.1f, "park here") };
        spot.parkingSpotBoundary = Sprite("parkingSpotBoundary", spot.transform, 0, 0.05f, "boundary");
        spot.parkHereTexts[0].enabled = spot.parkingSpotBoundary.enabled = false;
        return spot;
    }

    /// <summary>
    /// Each vehicle root starts at the world origin with a 1000 mass Rigidbody and a 1.4 by 3 body
    /// box raised 1 unit.
    /// </summary>
    static PlayerVehicle BuildVehicle(string name, int index)
    {
        GameObject root = Obj(name, null);
        PlayerVehicle vehicle = root.AddComponent<PlayerVehicle>();
        vehicle.vehicleType = (PlayerVehicle.VehicleType)Enum.Parse(typeof(PlayerVehicle.VehicleType), name);
        Rigidbody body = root.AddComponent<Rigidbody>();
        body.mass = 1000;
        Box(root, new Vector3(1.4f, 1, 3), new Vector3(0, 1, 0), 0);
        vehicle.lookAtTransform = Obj("LookAt", root.transform, 0, 1, 0).transform;
        // Five camera offsets: behind, right, in front, left and overhead.
        vehicle.cameraOffSets = new[] { new Vector3(0, 3, -7), new Vector3(6, 3, 0), new Vector3(0, 3, 7), new Vector3(-6, 3, 0), new Vector3(0, 25, 0) };
        WheelCollider[] wheels = new WheelCollider[4];
        string[] wheelNames = { "FrontLeftWheel", "FrontRightWheel", "RearLeftWheel", "RearRightWheel" };
        for (int i = 0; i < 4; i++)
        {
            // Wheels go front left, front right, rear left, rear right: even indexes sit at x
            // -0.75, the first two at z 1.2.
            wheels[i] = Obj<WheelCollider>(wheelNames[i], root.transform, i % 2 == 0 ? -0.75f : 0.75f, 0.4f, i < 2 ? 1.2f : -1.2f);
            wheels[i].radius = 0.4f;
            WheelEffects effects = wheels[i].gameObject.AddComponent<WheelEffects>();
            effects.wheelCollider = wheels[i];
            effects.rotatingWheel = Obj("Tyre", wheels[i].transform).transform;
        }
        // The front pair steers and the rear pair drives.
        vehicle.leftTurnWheel = wheels[0].transform;
        vehicle.rightTurnWheel = wheels[1].transform;
        vehicle.driveWheels = new[] { wheels[2].transform, wheels[3].transform };
        vehicle.driveWheelColliders = new[] { wheels[2], wheels[3] };
        vehicle.movingWheels = wheels.Select(w => w.GetComponent<WheelEffects>()).ToArray();
        // Axle 0 pairs wheels 0 and 1 at the front, axle 1 pairs wheels 2 and 3 at the rear, each
        // with its own anti-roll component.
        for (int axle = 0; axle < 2; axle++)
        {
            PlayerVehicleAntiRoll antiRoll = root.AddComponent<PlayerVehicleAntiRoll>();
            antiRoll.leftWheel = wheels[axle * 2];
            antiRoll.rightWheel = wheels[axle * 2 + 1];
            antiRoll.antiRollFactor = 5000;
        }
        // Four corners come out in the order (-0.75, -1.5), (-0.75, 1.5), (0.75, -1.5), (0.75,
        // 1.5), near the body's corners, 0.2 up.
        vehicle.parkingCorners = new[] { -1, 1 }.SelectMany(x => new[] { -1, 1 }.Select(z =>
            Obj("ParkingCorner", root.transform, x * 0.75f, 0.2f, z * 1.5f).transform)).ToArray();
        vehicle.engineLoopSound = Obj<AudioSource>("engineLoopSound", root.transform);
        vehicle.brakeLoopSound = Obj<AudioSource>("brakeLoopSound", root.transform);
        vehicle.engineLoopSound.loop = vehicle.brakeLoopSound.loop = true;
        vehicle.crashSound = Obj<AudioSource>("crashSound", root.transform);
        // Only the heavy truck gets a trailer, 4 behind, with its own box and a TrailerCollision
        // that points back at the truck.
        if (vehicle.vehicleType == PlayerVehicle.VehicleType.HeavyTruck)
        {
            GameObject trailer = Obj("Trailer", root.transform, 0, 0, -4);
            Box(trailer, new Vector3(1.5f, 1.5f, 4), new Vector3(0, 1, 0), 0);
            trailer.AddComponent<TrailerCollision>().truck = vehicle;
        }
        if (vehicle.vehicleType == PlayerVehicle.VehicleType.PickupTruck)
            vehicle.connectingRigidbody = Obj<Rigidbody>("Ball", root.transform, 0, 1.2f, -1);
        return vehicle;
    }

    static LevelButton BuildLevelButton(Transform slide, int chapter, int level)
    {
        // A button's name and its children's prefixes read like "C2L7".
        string name = "C" + chapter + "L" + level;
        // Six buttons per row 150 apart from -375 to 375; levels 1 to 6 sit at y 100 and 7 to 12
        // at -100, so level 8 is at (-225, -100).
        LevelButton button = Obj<LevelButton>(name, slide, -375 + 150 * ((level - 1) % 6), 100 - 200 * ((level - 1) / 6));
        button.chapterNumber = chapter;
        button.levelNumber = level;
        // The 120 by 120 collider sits on layer 5.
        button.buttonCollider = Box(button.gameObject, new Vector3(120, 120, 10), Vector3.zero, 5);
        button.levelLock = Sprite(name + "-lock", button.transform, 0, -8, "lock");
        button.star1 = Sprite(name + "-star1", button.transform, -40, -40, "empty star");
        button.star2 = Sprite(name + "-star2", button.transform, 0, -45, "empty star");
        button.star3 = Sprite(name + "-star3", button.transform, 40, -40, "empty star");
        button.levelNumberLabel = Label(name + "-number", button.transform, 0, 16.5f, level.ToString());
        return button;
    }

    static void BuildAchievements(Transform ui)
    {
        // The manager starts inactive, and its rows hang from a holder 600 below it.
        AchievementsManager manager = Obj<AchievementsManager>("AchievementsManager", ui, 0, 0, 0, false);
        manager.movementSpeed = 5;
        manager.holder = Obj("holder", manager.transform, 0, -600).transform;
        for (int i = 0; i < Achievements.Length; i++)
        {
            var (field, title, description) = Achievements[i];
            AchievementsHolder row = Obj<AchievementsHolder>(field, manager.holder, 0, -100 * i);
            row.achievementName = Label(field + "-name", row.transform, -200, 20, title);
            row.achievementDescription = Label(field + "-description", row.transform, -200, -20, description);
            row.achievementProgress = Label(field + "-progress", row.transform, 200, 0, "");
            row.achievementLock = Sprite(field + "-lock", row.transform, 300, 0, "lock");
            // A field name missing from AchievementsManager makes GetField return null, and the
            // call on it throws.
            typeof(AchievementsManager).GetField(field).SetValue(manager, row);
        }
    }

    /// <summary>
    /// The play screen: the steering wheel at screen (200, 200), the gear handle at (1080, 200), the
    /// camera button at (1180, 620), while the side holders are in.
    /// </summary>
    static void BuildHud(Transform ui, DrivingWheel drivingWheel, InputManager inputManager)
    {
        // The side holders start inactive and pushed out, left at -700 and right at 475.
        Transform left = Obj("leftItemsHolder", ui, -700, 0, 0, false).transform;
        Transform right = Obj("rightItemsHolder", ui, 475, 0, 0, false).transform;
        // The steering screen position hangs straight from the UI root at the wheel's resting
        // place, so the holder's offset does not move it; the summary's screen points are these
        // local positions plus half of a 1280 by 720 screen, as -440 + 640 = 200.
        drivingWheel.screenPositionTransform = Obj("steeringScreenPosition", ui, -440, -160).transform;
        Transform steering = Obj("tutSteering", Obj("steeringHolder", left, -440, -160).transform).transform;
        drivingWheel.drivingWheelTransform = Sprite("steeringWheel", steering, 0, 0, "steering wheel").transform;
        Sprite("brakePedal", Obj("tutBrakePedal", left, -200, -250).transform, 0, 0, "brake pedal");
        Transform timer = Obj("tutTimer", left, -500, 280).transform;
        Sprite("timerIcon", timer, 0, 0, "timer");
        Label("timerLabel", timer, 80, 0, "0:00");
        // Stars sit at x -360, -320 and -280, with dent sprites 50 below them.
        for (int i = 1; i <= 3; i++)
        {
            Sprite("hUDStar" + i, left, -400 + i * 40, 280, "star");
            Sprite("dent" + i, left, -400 + i * 40, 230, "nodent");
        }
        Sprite("vehicleIcon", left, -250, 280, "CoupeIcon");
        Label("levelNumberLabel", left, -150, 280, "");

        Sprite("gasPedal", Obj("tutGasPedal", right, 250, -250).transform, 0, 0, "gas pedal");
        GameObject gearBox = Obj("tutGearBox", right, 440, -160);
        // Children created after this inherit layer 10 through Obj.
        gearBox.layer = 10;
        inputManager.gearHandleCollider = Box(gearBox, new Vector3(100, 200, 10), Vector3.zero, 10);
        Sprite("gearHandle", gearBox.transform, 50, 0, "gear handle");
        GameObject camButton = Obj("tutHudCamera", right, 540, 260);
        inputManager.hudCameraCollider = Box(camButton, new Vector3(120, 80, 10), Vector3.zero, 10);
        Label("hudCameraLabel", Sprite("hudCamera", camButton.transform, 0, 0, "camera").transform, 0, -50, "Rear");
        Button("tutPauseButton", right, 540, 160, "pause");
        // The label's component is disabled while its object stays active.
        Label("tapToSkipLabel", ui, 0, -300, "Tap to skip").enabled = false;
        Sprite("tutBG", ui, 0, 0, "tutorial bg", false);
        Transform tutorial = Obj("tutorialHolder", ui, 0, 80, 0, false).transform;
        Label("tutorialText", tutorial, 0, 20, "");
        Label("tutorialContinueText", tutorial, 0, -30, "");
        // The sounds are named after fields so WireByName finds them; the gear sound hangs under
        // the InputManager.
        Obj<AudioSource>("gearSound", inputManager.transform);
        Obj<AudioSource>("levelCompleteSound", ui);
        Obj<AudioSource>("lowTimeSound", ui);
        Obj<AudioSource>("mainMenuMusic", ui);
    }

    /// <summary>Sets each empty public reference field to the object named after it, or its component of the field's type.</summary>
    static void WireByName(Component target)
    {
        // DeclaredOnly means fields inherited from a base class are never wired.
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // A field that already holds a live object is left alone; a destroyed one counts as
            // empty.
            if (field.GetValue(target) is UnityEngine.Object current && current) continue;
            // The first object whose name matches ignoring case wins, so among repeated names such
            // as startPoint or Tyre the earliest created is used.
            GameObject go = Engine.Objects.FirstOrDefault(o => string.Equals(o.name, field.Name, StringComparison.OrdinalIgnoreCase));
            if (go == null) continue;
            // A GameObject field takes the object; a component field takes the object's component
            // of that type, or null if it has none; fields of any other type are skipped.
            if (field.FieldType == typeof(GameObject)) field.SetValue(target, go);
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
                field.SetValue(target, typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(field.FieldType).Invoke(go, null));
        }
    }

    /// <summary>
    /// The parent is set before localPosition so the coordinates are relative to it; the child
    /// copies the parent's layer, and the active state is applied last.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        if (parent != null) go.layer = parent.gameObject.layer;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Because the component is added after the active state is set, a Behaviour on an inactive
    /// object gets no OnEnable here.
    /// </summary>
    static T Obj<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true) where T : Component, new() =>
        Obj(name, parent, x, y, z, active).AddComponent<T>();

    static UISprite Sprite(string name, Transform parent, float x, float y, string spriteName, bool active = true)
    {
        UISprite sprite = Obj<UISprite>(name, parent, x, y, 0, active);
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>
    /// Labels are always created active.
    /// </summary>
    static UILabel Label(string name, Transform parent, float x, float y, string text)
    {
        UILabel label = Obj<UILabel>(name, parent, x, y);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button is a sliced sprite with a UIButton; the GameObject is returned so callers can hang
    /// children from it.
    /// </summary>
    static GameObject Button(string name, Transform parent, float x, float y, string spriteName, bool active = true)
    {
        UISprite sprite = Sprite(name, parent, x, y, spriteName, active);
        sprite.type = UISprite.Type.Sliced;
        sprite.gameObject.AddComponent<UIButton>();
        return sprite.gameObject;
    }

    /// <summary>
    /// Also sets the object's layer, overriding the one copied from its parent, and children
    /// created afterwards inherit it.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, int layer)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        go.layer = layer;
        return box;
    }
}
