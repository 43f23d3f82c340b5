/*
 * Drives levels through the shared Play helpers and checks that each input reaches the vehicle,
 * the camera, the level objects and the sounds. Start seeds saved preferences from key and value
 * pairs. Level or a LoadLevel click opens a level, and Do plays a script of clicks, touches, keys,
 * tilts and waits. The assertions then read wheel colliders, transforms, HUD sprites, audio
 * sources and the static InputManager values. Waits of 0.6 s after menu clicks let a screen change
 * finish before the next click. Waits of 3 or 4 s let the parking-spot preview end before driving
 * starts.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Loading a level, the controls, the camera, the level reset, wheels and sounds.</summary>
public class DrivingTests
{
    /// <summary>
    /// Unlock flags for the two levels these tests load, saved as ints so that the game's
    /// PlayerPrefs.GetInt reads find them.
    /// </summary>
    static readonly (string, object)[] Unlocked = { ("C1L5Unlocked", 1), ("C1L3Unlocked", 1) };

    /// <summary>
    /// Returns a wheel's steering angle with its sign. eulerAngles.y lies between 0 and 360, so a
    /// left turn of 20 degrees reads 340 and comes back as -20, which lets left and right turns be
    /// compared directly.
    /// </summary>
    static float Angle(string wheel)
    {
        float y = Obj(wheel).transform.localRotation.eulerAngles.y;
        return y > 180 ? y - 360 : y;
    }

    [Fact]
    public void LoadLevelPutsTheVehicleAtTheStartAndShowsTheSpotFirst()
    {
        GameManager game = Start(Unlocked);
        // The Coupe is moved off its start before the level is loaded, so the zero position
        // asserted next can only come from the load itself.
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6", "move Coupe 5 0 5", "click GameManager LoadLevel C1L5");
        Assert.Equal(Vector3.zero, Obj("Coupe").transform.position);
        Assert.Equal(GameManager.GameScreens.onShowParkingSpot, GameScreen);
        Assert.True(Shown("tapToSkipLabel") && Shown("parkHereText"));
        // The preview lasts 20 / 20 clamped to 1.5 s; a tap counts only after a tenth of it.
        Do("mouse down 600 300", "mouse up 600 300");
        Assert.Equal(GameManager.GameScreens.onShowParkingSpot, GameScreen);
        // After 0.2 s, past the 0.15 s that is a tenth of the preview, the same tap ends the
        // preview and play begins.
        Do("wait 0.2", "mouse down 600 300", "mouse up 600 300");
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        Do("wait 0.6");
        // A fresh level shows the full minute on the timer, all three HUD stars and no dents.
        Assert.Equal("1:00", Text("timerLabel"));
        Assert.Equal("1 - 5", Text("levelNumberLabel"));
        Assert.Equal("CoupeIcon", Sprite("vehicleIcon"));
        Assert.Equal("star", Sprite("hUDStar3"));
        Assert.Equal("nodent", Sprite("dent1"));
        Assert.True(Shown("gasPedal") && Shown("tutPauseButton"));
    }

    [Fact]
    public void PedalsGearAndSteeringWheelReachTheWheels()
    {
        Start(("C1L5Unlocked", 1), ("ControlMode", "TouchControl"));
        WheelCollider rear = Get<WheelCollider>("RearLeftWheel");
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6");
        // On the level selection screen the brake is already held at 1, before any level has
        // started.
        Assert.Equal(1, InputManager.brake);
        // The 4 s wait covers the preview; full gas then gives 5000 motor torque on the rear
        // wheels and releases their brake.
        Do("click GameManager LoadLevel C1L5", "wait 4", "click InputManager GasButtonPressed gasPedal", "wait 0.1");
        Assert.Equal(5000, rear.motorTorque);
        Assert.Equal(0, rear.brakeTorque);
        Do("click InputManager GasButtonReleased gasPedal", "click InputManager BrakeButtonPressed brakePedal", "wait 0.5");
        // The brake pedal gives 10000 brake torque, and its sprite sinks more than 30 units.
        Assert.Equal(10000, rear.brakeTorque);
        Assert.True(Obj("brakePedal").transform.localPosition.y < -30);
        // Swiping the gear handle down puts it in reverse.
        Do("click InputManager BrakeButtonReleased brakePedal", "touch 1 began 1080 200", "touch 1 moved 1080 50", "touch 1 ended 1080 50");
        Do("click InputManager GasButtonPressed gasPedal", "wait 0.1");
        // In reverse the same pedal gives the same torque with a negative sign.
        Assert.Equal(-5000, rear.motorTorque);
        Do("click InputManager GasButtonReleased gasPedal");
        // Turning the wheel clockwise steers right, the inner wheel more.
        Do("touch 2 began 200 300", "touch 2 moved 300 250", "touch 2 moved 350 200", "touch 2 moved 300 100", "wait 0.5");
        // In a right turn the front right wheel is the inner one, so it steers further than the
        // left, and both angles are positive.
        Assert.True(Angle("FrontRightWheel") > Angle("FrontLeftWheel") && Angle("FrontLeftWheel") > 0);
        Assert.NotEqual(0, Obj("steeringWheel").transform.localRotation.eulerAngles.z);
    }

    [Fact]
    public void ThePickupBrakingDownhillIsHeldBackByTheSlope()
    {
        Start(("C4L2Unlocked", 1), ("ControlMode", "TouchControl"));
        Level(4, 2);
        Transform truck = Obj("PickupTruck").transform;
        // The truck is lifted clear of the ground and pitched 30 degrees about x, then given 2 m/s
        // along its forward axis, so it is rolling downhill when the brake goes on.
        truck.position += new Vector3(0, 5, 0);
        truck.rotation = Quaternion.Euler(30, 0, 0);
        Get<Rigidbody>("PickupTruck").velocity = truck.forward * 2;
        Do("click InputManager BrakeButtonPressed brakePedal", "wait 0.2");
        // 0.2 s of 0.4 g sin 30 takes 0.39 off the 2, and the brake's drag about 0.16 more.
        Assert.InRange(Get<Rigidbody>("PickupTruck").velocity.magnitude, 1.4f, 1.5f);
    }

    [Fact]
    public void KeyboardGivesGasBrakeAndAckermannTurn()
    {
        Start(false, 1024, Unlocked);
        Level(1, 3);
        // W holds the gas and Space holds the brake, with the same torques as the touch pedals.
        Do("hold W", "wait 0.2");
        Assert.Equal(5000, Get<WheelCollider>("RearRightWheel").motorTorque);
        Do("hold Space", "wait 0.2");
        Assert.Equal(10000, Get<WheelCollider>("RearRightWheel").brakeTorque);
        Do("release W", "release Space", "hold RightArrow", "wait 0.2");
        // Length 3, width 1.5: inner 20 degrees, outer atan(3 / (1.5 + 3 / tan 20)) = 17.1.
        Assert.Equal(20, Angle("FrontRightWheel"), 1);
        Assert.Equal(17.12, Angle("FrontLeftWheel"), 1);
        // A left turn mirrors the right: the left wheel becomes the inner one at -20, and the
        // right wheel the outer at -17.12.
        Do("release RightArrow", "hold LeftArrow", "wait 0.2");
        Assert.Equal(-20, Angle("FrontLeftWheel"), 1);
        Assert.Equal(-17.12, Angle("FrontRightWheel"), 1);
        // LeftControl is pressed once, not held, and the gear stays in reverse, so W now gives
        // -5000.
        Do("release LeftArrow", "key LeftControl", "hold W", "wait 0.2");
        Assert.Equal(-5000, Get<WheelCollider>("RearRightWheel").motorTorque);
    }

    [Fact]
    public void GearSliderSnapsAndSoundsOnlyOnAChangeOfSign()
    {
        Start(Unlocked);
        Level(1, 5);
        AudioSource gearSound = Get<AudioSource>("gearSound");
        // A short drag down snaps back to forward, silently.
        Do("touch 1 began 1080 200", "touch 1 moved 1080 150", "touch 1 ended 1080 150", "wait 0.5");
        Assert.False(gearSound.isPlaying);
        // The handle rests at x 50 in forward.
        Assert.Equal(50, Obj("gearHandle").transform.localPosition.x, 1);
        // The 1 s wait lets the first drag settle. This drag of 110 px, against 50 px for the
        // first, is long enough to cross into reverse.
        Do("wait 1", "touch 1 began 1080 200", "touch 1 moved 1080 90", "touch 1 ended 1080 90");
        Assert.True(gearSound.isPlaying);
        // The gear sound plays at pitch 0.7 only when the gear actually changes.
        Assert.Equal(0.7f, gearSound.pitch);
        Do("wait 1");
        // In reverse the handle settles at -50, the mirror of forward.
        Assert.Equal(-50, Obj("gearHandle").transform.localPosition.x, 1);
    }

    [Fact]
    public void TiltTurnsAgainstThePositionHeldAsPlayStarts()
    {
        Start(Unlocked);
        // The device is already tilted when the level loads, and that attitude becomes the zero
        // for steering.
        Do("tilt 0.5 0 -0.866");
        Level(1, 5);
        Do("wait 0.2");
        Assert.Equal(0, InputManager.turn, 3);
        Do("tilt 0.6 0 -0.8", "wait 0.2");
        // A small extra tilt beyond the held attitude gives a partial turn, and a full sideways
        // tilt is clamped at 1.
        Assert.Equal(0.359f, InputManager.turn, 2);
        Do("tilt 1 0 0", "wait 0.2");
        Assert.Equal(1, InputManager.turn);
    }

    [Fact]
    public void CameraFollowsCyclesViewsAndLooksAround()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        Do("wait 3");
        // After 3 s the camera has settled in its default follow view, 4 up and 7 behind the car
        // at the origin.
        Assert.True(Vector3.Distance(new Vector3(0, 4, -7), Obj("CameraControl").transform.position) < 0.5f);
        string labels = "";
        for (int i = 0; i < 4; i++)
        {
            // Each tap on the camera button at 1180, 620 steps to the next view, and its label is
            // collected.
            Do("touch 1 began 1180 620", "touch 1 ended 1180 620");
            labels += Text("hudCameraLabel") + " ";
        }
        // The button wraps before the top view.
        Assert.Equal("Right Front Left Rear ", labels);
        Assert.Equal(0, game.cameraControl.currentCameraMode);
        Do("wait 3");
        Assert.True(Vector3.Distance(new Vector3(0, 4, -7), Obj("CameraControl").transform.position) < 0.5f);
        // A drag looks around, capped at a quarter of the screen height; past a half it is dropped.
        Do("touch 1 began 1180 620", "touch 1 moved 1180 260", "wait 1");
        // The 360 px drag is still kept and turns the HUD camera between 75 and 88 degrees.
        Assert.InRange(Quaternion.Angle(Quaternion.identity, Obj("hudCamera").transform.localRotation), 75, 88);
        // A further 60 px makes the drag 420 px, so the look is dropped and the camera eases back
        // to under 5 degrees within 2 s.
        Do("touch 1 moved 1180 200", "wait 2");
        Assert.True(Quaternion.Angle(Quaternion.identity, Obj("hudCamera").transform.localRotation) < 5);
        Do("touch 1 ended 1180 200");
        // The drag began on the camera button but is not counted as a tap, so the mode is still 0.
        Assert.Equal(0, game.cameraControl.currentCameraMode);
    }

    [Fact]
    public void CameraTakesTheTopViewAndPullsInFrontOfWalls()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        // Mode 4 is set directly because the button never reaches it; the top view sits 26 above
        // the car.
        game.cameraControl.UpdateCamMode(4);
        Do("wait 3");
        Assert.True(Vector3.Distance(new Vector3(0, 26, 0), Obj("CameraControl").transform.position) < 0.5f);
        // The Left view, 6 to the left, meets the level's wall 4 to the left.
        game.cameraControl.UpdateCamMode(3);
        Do("wait 3");
        // An x between -4 and 0 shows the camera stopped on the car's side of the wall and never
        // reached -6.
        Assert.InRange(Obj("CameraControl").transform.position.x, -4, 0);
    }

    [Fact]
    public void LevelObjectsStandAtTheirPlacesAgainWhenTheLevelIsLoadedAgain()
    {
        Start(Unlocked);
        Level(1, 5);
        // The cone is knocked out of place, and the player then leaves through pause and the menu
        // button.
        Do("move Cone 3 0 2", "click GameManager PauseButtonClicked tutPauseButton", "wait 0.6", "click GameManager MenuButtonClicked menuButton", "wait 0.6");
        Do("click GameManager LoadLevel C1L5", "wait 0.1");
        // A reload puts the cone back within 0.1 s.
        Assert.Equal(new Vector3(6, 0.5f, 10), Obj("Cone").transform.position);
        Do("wait 3", "move Cone 3 0 2", "click GameManager PauseButtonClicked tutPauseButton", "wait 0.6", "click GameManager RestartButtonClicked restartButton");
        // Restarting from pause also puts the cone back, and it is checked with no wait at all.
        Assert.Equal(new Vector3(6, 0.5f, 10), Obj("Cone").transform.position);
    }

    [Fact]
    public void WheelsRollAndSoundsFollowTheDriving()
    {
        // SoundEnabled is 1, so the menu music is audible before the level opens.
        GameManager game = Start(("C1L5Unlocked", 1), ("SoundEnabled", 1));
        AudioSource music = game.mainMenuMusic;
        Assert.True(music.volume > 0.5f);
        Level(1, 5);
        // Once the level opens, the menu music has faded below 0.01.
        Assert.True(music.volume < 0.01f);
        AudioSource engine = Get<AudioSource>("engineLoopSound");
        Assert.True(engine.isPlaying);
        // Only the chosen vehicle's engine loop plays; vehicles[1] belongs to another vehicle.
        Assert.False(game.vehicles[1].engineLoopSound.isPlaying);
        Assert.Equal(0.75f, engine.pitch, 2);
        Do("click InputManager GasButtonPressed gasPedal", "move Coupe 0 0 5", "wait 0.1");
        // Gas raises the engine pitch from the idle 0.75 to 0.875.
        Assert.Equal(0.875f, engine.pitch, 2);
        // The 5 m move counts as distance travelled, and it turns the tyre model.
        Assert.Equal(5, game.vehicles[0].GetDistanceTravelled(), 1);
        Assert.NotEqual(0, Obj("Tyre").transform.localRotation.eulerAngles.x);
        // At speed, the brake squeals with brake and speed.
        Do("click InputManager GasButtonReleased gasPedal", "click InputManager BrakeButtonPressed brakePedal");
        // The velocity is set directly, so the brake acts at speed without any driving.
        game.vehicles[0].engineRigidbody.velocity = new Vector3(0, 0, 5);
        Do("wait 0.1");
        Assert.True(game.vehicles[0].brakeLoopSound.volume > 0.1f);
        Do("click InputManager BrakeButtonReleased brakePedal", "wait 0.1");
        // Once the brake is released, the squeal drops to exactly 0.
        Assert.Equal(0, game.vehicles[0].brakeLoopSound.volume);
    }

    [Fact]
    public void AntiRollPushesTheAxleLevel()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        Rigidbody body = game.vehicles[0].engineRigidbody;
        // Rolled to the right, the right wheels sit lower and their suspension is more compressed.
        Obj("Coupe").transform.rotation = Quaternion.Euler(0, 0, -5);
        // The car is set just above the ground, so the wheels touch while it is rolled.
        Obj("Coupe").transform.position = new Vector3(0, 0.05f, 0);
        Do("wait 0.1");
        // A positive z angular velocity turns the body back against the -5 degree roll.
        Assert.True(body.angularVelocity.z > 0);
    }
}
