/*
 * Plays the tutorial levels with scripted clicks, touches, mouse and key commands, checking the
 * start of tutorialText after each input. A wrong input must leave the step unchanged and the
 * expected one must advance it. Once the last step is tapped away, GameManager.playingTutorial is
 * false and the normal HUD objects are active.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The tutorials advance step by step on the expected input only.</summary>
public class TutorialTests
{
    [Fact]
    public void FirstLevelTeachesPedalsAndGearAndHoldsTheCar()
    {
        GameManager game = Start();
        Level(1, 1);
        Assert.StartsWith("This is the Gas Pedal", Text("tutorialText"));
        // While the first step runs, only the gas pedal is shown and the timer is hidden.
        Assert.True(GameManager.playingTutorial && Shown("gasPedal") && !Shown("brakePedal") && !game.tutTimer.activeSelf);
        // The brake is not the expected input.
        Do("click InputManager BrakeButtonPressed brakePedal", "click InputManager BrakeButtonReleased brakePedal");
        Assert.StartsWith("This is the Gas Pedal", Text("tutorialText"));
        Do("click InputManager GasButtonPressed gasPedal", "wait 1");
        // Holding gas for one second gives no motor or brake torque and playTime stays at 60. The
        // car is held and the clock does not run during the tutorial.
        Assert.Equal(0, Get<WheelCollider>("RearLeftWheel").motorTorque);
        Assert.Equal(0, Get<WheelCollider>("RearLeftWheel").brakeTorque);
        Assert.Equal(60, game.playTime);
        Do("click InputManager GasButtonReleased gasPedal");
        Assert.StartsWith("This is the Brake Pedal", Text("tutorialText"));
        Do("click InputManager BrakeButtonPressed brakePedal", "click InputManager BrakeButtonReleased brakePedal");
        Assert.StartsWith("This is the Gear Handle", Text("tutorialText"));
        // Swiping up from 200 to 350 is the wrong direction at this step. Only the downward swipe
        // to 50 advances it.
        Do("touch 1 began 1080 200", "touch 1 moved 1080 350", "touch 1 ended 1080 350");
        Assert.StartsWith("This is the Gear Handle", Text("tutorialText"));
        Do("touch 1 began 1080 200", "touch 1 moved 1080 50", "touch 1 ended 1080 50");
        Assert.StartsWith("Swipe the Gear Handle back up", Text("tutorialText"));
        Do("touch 1 began 1080 200", "touch 1 moved 1080 350", "touch 1 ended 1080 350");
        Assert.StartsWith("Now, Park the vehicle", Text("tutorialText"));
        // Any tap after the park prompt ends the tutorial, and the 0.1-second wait lets the change
        // show before the asserts.
        Do("mouse down 600 300", "mouse up 600 300", "wait 0.1");
        Assert.False(GameManager.playingTutorial);
        Assert.True(game.tutTimer.activeSelf && game.tutPauseButton.activeSelf && !game.tutorialHolder.activeSelf);
    }

    [Fact]
    public void SecondLevelTeachesSteeringAndTheCamera()
    {
        GameManager game = Start(("C1L2Unlocked", 1), ("ControlMode", "TouchControl"));
        Level(1, 2);
        Assert.StartsWith("Use the Steering", Text("tutorialText"));
        // A tap on the camera spot is ignored until the steering step is done.
        Do("touch 1 began 1180 620", "touch 1 ended 1180 620");
        Assert.StartsWith("Use the Steering", Text("tutorialText"));
        // Touch 2 drags through several points while touch 1 is up, and the steering step passes
        // after this drag.
        Do("touch 2 began 200 300", "touch 2 moved 300 250", "touch 2 moved 350 200", "touch 2 moved 300 100", "touch 2 moved 200 100", "wait 0.2", "touch 2 ended 200 100");
        Assert.StartsWith("Tap on the Camera", Text("tutorialText"));
        Do("touch 1 began 1180 620", "touch 1 ended 1180 620");
        Assert.StartsWith("Now, Touch and drag", Text("tutorialText"));
        // Dragging down from the camera spot without lifting the finger completes the step, and
        // the camera mode is then 2.
        Do("touch 1 began 1180 620", "touch 1 moved 1180 450", "wait 0.2");
        Assert.StartsWith("You are all set", Text("tutorialText"));
        Assert.Equal(2, game.cameraControl.currentCameraMode);
        Do("touch 1 ended 1180 450", "mouse down 600 300", "mouse up 600 300", "wait 0.1");
        Assert.False(GameManager.playingTutorial || game.tutorialHolder.activeSelf);
    }

    [Fact]
    public void OnAKeyboardTheCameraKeyCountsOnlyWhileTheCameraButtonShows()
    {
        GameManager game = Start(false, 1024, ("C1L2Unlocked", 1));
        Level(1, 2);
        // Q pressed before the camera step leaves the camera mode at 1. The steering step is
        // passed by holding the right arrow.
        Do("key Q", "hold RightArrow", "wait 0.5", "release RightArrow");
        Assert.Equal(1, game.cameraControl.currentCameraMode);
        Assert.StartsWith("Tap on the Camera", Text("tutorialText"));
        // Once the camera step shows, Q advances it just as a tap would.
        Do("key Q");
        Assert.StartsWith("Now, Touch and drag", Text("tutorialText"));
    }

    [Theory]
    [InlineData(3, 1, "The Heavy Truck is hard")]
    [InlineData(3, 5, "This would be good time")]
    [InlineData(4, 1, "Don't lose the Big concrete ball")]
    public void TruckLevelsShowATipUntilATap(int chapter, int level, string tip)
    {
        // The unlock key is built from the arguments; for example, row two gives C3L5Unlocked.
        GameManager game = Start(("C" + chapter + "L" + level + "Unlocked", 1));
        Level(chapter, level);
        Assert.StartsWith(tip, Text("tutorialText"));
        Assert.Equal("(Tap to Continue)", Text("tutorialContinueText"));
        // The pedals do not dismiss a tip; only a tap does.
        Do("click InputManager GasButtonPressed gasPedal", "click InputManager GasButtonReleased gasPedal");
        Assert.True(GameManager.playingTutorial);
        Do("mouse down 600 300", "mouse up 600 300", "wait 0.1");
        Assert.False(GameManager.playingTutorial || game.tutorialHolder.activeSelf);
        // After the tap, the normal gas pedal and HUD camera are active.
        Assert.True(game.tutGasPedal.activeSelf && game.tutHudCamera.activeSelf);
    }
}
