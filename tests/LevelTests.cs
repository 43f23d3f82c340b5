/*
 * Plays levels from start to end and checks the rules that decide how a level ends. The timer,
 * parking, dents, losing the ball and pause are covered, along with what completion or failure
 * saves to PlayerPrefs. Each test opens a level with Level, then forces an outcome. It may set
 * game.playTime, where -1 means time has run out. It may also script crashes or moves with Do, or
 * call Park. The outcome is read back through GameScreen, menu texts, sprites, saved keys and the
 * AdNetwork counter. Completion and failure screens need a 0.6 s wait before their buttons answer.
 */
using System;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The timer, parking, completion, crashes, the ball, failure, skipping and pause.</summary>
public class LevelTests
{
    /// <summary>
    /// Unlock flags for levels 1-3, 1-5 and 1-6, the chapter-one levels these tests open directly.
    /// </summary>
    static readonly (string, object)[] Unlocked = { ("C1L3Unlocked", 1), ("C1L5Unlocked", 1), ("C1L6Unlocked", 1) };

    [Fact]
    public void TimerRunsFromTheFirstGasAndWarnsUnderEightSeconds()
    {
        GameManager game = Start(Unlocked);
        // Level 5's time limit is cut to 12 s, so the low-time warning comes after only a few
        // seconds.
        Do("set 5 LevelData levelTime 12");
        Level(1, 5);
        Do("wait 2");
        // Without gas the clock has not started, even after 2 s.
        Assert.Equal("0:12", Text("timerLabel"));
        Do("click InputManager GasButtonPressed gasPedal", "wait 1");
        Assert.Equal("0:11", Text("timerLabel"));
        Assert.False(game.lowTimeSound.isPlaying);
        Do("wait 4");
        // After 5 s of driving, 7 s remain, which is under eight, so the looping warning sound has
        // started.
        Assert.Equal("0:07", Text("timerLabel"));
        Assert.True(game.lowTimeSound.isPlaying && game.lowTimeSound.loop);
        Assert.Equal(0.869f, game.lowTimeSound.pitch, 3);
        // The shake launched again each frame goes on, and the icon follows it.
        int turned = 0;
        // The icon is sampled six times, 0.1 s apart, and counted whenever it is turned from rest.
        for (int i = 0; i < 6; i++, Do("wait 0.1"))
            if (Quaternion.Angle(Quaternion.identity, Obj("timerIcon").transform.localRotation) > 0.01f) turned++;
        Assert.True(turned > 3);
        Do("wait 5.4");
        // By 11 s in, the warning pitch has climbed above 0.98.
        Assert.True(game.lowTimeSound.pitch > 0.98f);
        Do("wait 1.5");
        // At 12.5 s the limit has passed and the level fails.
        Assert.Equal(GameManager.GameScreens.onGameFailed, GameScreen);
        Assert.Equal("Ran out of Time!", Text("gameMenuHeading"));
    }

    [Fact]
    public void ParkingNeedsEveryCornerInsideAtLowSpeedThenTheNextSpot()
    {
        GameManager game = Start(Unlocked);
        Level(1, 3);
        // The LevelData component holds the level's parking spots in the order they must be used.
        LevelData level = Obj("3").GetComponent<LevelData>();
        // One corner beyond the spot's far end is not parked.
        Park("Coupe", 24);
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        game.vehicles[0].engineRigidbody.velocity = new Vector3(0, 0, 1);
        // At 20 with 1 m/s of speed, every corner is inside, but the car is moving too fast, so
        // the second spot stays off.
        Park("Coupe", 20);
        Assert.Equal(0, level.parkingSpots[1].parkingSpotCollider.enabled ? 1 : 0);
        game.vehicles[0].engineRigidbody.velocity = Vector3.zero;
        // Stopped and nudged back to 19, the car parks in the first spot, which hands over to the
        // second.
        Do("move Coupe 0 0 -1");
        // Moving off too fast for parking to be checked again, the car is not parked in the second spot.
        game.vehicles[0].engineRigidbody.velocity = new Vector3(0, 0, 0.25f);
        Do("wait 0.2");
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        Assert.True(level.parkingSpots[1].parkingSpotCollider.enabled && level.parkingSpots[1].parkHereTexts[0].enabled);
        // Only the current spot's collider is enabled.
        Assert.False(level.parkingSpots[0].parkingSpotCollider.enabled);
        game.vehicles[0].engineRigidbody.velocity = Vector3.zero;
        // Parking in the last spot completes the level.
        Park("Coupe", 40);
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
    }

    [Fact]
    public void CompletionSavesStarsUnlocksTheNextAndNextLevelLoadsIt()
    {
        GameManager game = Start(Unlocked);
        Level(1, 6);
        // Park drives 20 m into the spot, which is the distance saved below.
        Park();
        Assert.Equal("Great Parking!", Text("gameMenuHeading"));
        Assert.Equal("Next Level", Text("resumeButtonLabel"));
        Assert.Equal("star", Sprite("star3"));
        Assert.Equal(3, PlayerPrefs.GetInt("C1L6StarCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("C1L7Unlocked"));
        Assert.Equal(1, PlayerPrefs.GetInt("ParkingsMade"));
        Assert.Equal(20, PlayerPrefs.GetInt("DistanceTravelled"));
        // The saved key is spelled exactly as the game writes it.
        Assert.Equal(1, PlayerPrefs.GetInt("C1L6FinishedWitoutBrakes"));
        Assert.True(game.rateUsButton.activeSelf && game.disableAdsButton.activeSelf);
        // Completion shows one interstitial.
        Assert.Equal(1, AdNetwork.interstitialsShown);
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton", "wait 3");
        Assert.Equal("1 - 7", Text("levelNumberLabel"));
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        // The snap back to the start is not distance driven.
        Park();
        // A second Park adds another 20 m, for 40 in total.
        Assert.Equal(40, PlayerPrefs.GetInt("DistanceTravelled"));
    }

    [Fact]
    public void AfterLevelTwelveTheNextChapterOpensOnItsSlide()
    {
        GameManager game = Start(("C1L12Unlocked", 1));
        Level(1, 12);
        // Level 12 is the last of chapter one, so completing it unlocks the first level of chapter
        // two.
        Park();
        Assert.Equal(1, PlayerPrefs.GetInt("C2L1Unlocked"));
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton", "wait 1");
        Assert.Equal(GameManager.GameScreens.onLevelSelectionSlides, GameScreen);
        Assert.True(game.slides[1].activeSelf);
        // The resume button moves on to the next vehicle's slide, not to a level.
        Assert.Equal(1, game.currentVehicle);
        Assert.True(Get<LevelButton>("C2L1").buttonCollider.enabled);
    }

    /// <summary>
    /// The cases show the rule: more than 40 s left earns 3 stars and more than 20 s earns 2,
    /// otherwise 1, and each dent caps the count one lower. For example, 41 s with 2 dents gives
    /// min(3, 1) = 1.
    /// </summary>
    [Theory]
    [InlineData(41, 0, 3)]
    [InlineData(40, 0, 2)]
    [InlineData(21, 1, 2)]
    [InlineData(20, 1, 1)]
    [InlineData(41, 2, 1)]
    public void StarsFollowTimeLeftAndDents(int timeLeft, int dents, int stars)
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        // Hits are spaced 0.8 s apart, past the 0.75 s lockout, so each one counts as a dent.
        for (int i = 0; i < dents; i++) Do("crash Coupe 5", "wait 0.8");
        game.playTime = timeLeft;
        Park();
        Assert.Equal(stars, PlayerPrefs.GetInt("C1L5StarCount"));
    }

    [Fact]
    public void AWorseReplayKeepsTheBestStars()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        Park();
        Do("wait 0.6", "click GameManager RestartButtonClicked restartButton", "wait 2");
        // With 10 s left the replay earns 1 star.
        game.playTime = 10;
        Park();
        Assert.Equal("empty star", Sprite("star2"));
        // The result screen shows the worse result, but the saved count keeps the earlier 3.
        Assert.Equal(3, PlayerPrefs.GetInt("C1L5StarCount"));
    }

    [Fact]
    public void CrashesCostDentsAndTheThirdFails()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        Do("crash Coupe 5");
        // Dents fill from the third slot down.
        Assert.Equal("dent", Sprite("dent3"));
        Assert.Equal("nodent", Sprite("dent2"));
        Assert.True(game.vehicles[0].crashSound.isPlaying);
        // The 3D camera shake is an iTween component added to the camera.
        Assert.NotNull(game.game3DCamera.GetComponent<iTween>());
        Assert.Equal("empty star", Sprite("hUDStar3"));
        // Within 0.75 s of a counted hit nothing counts.
        Do("wait 0.5", "crash Coupe 5");
        Assert.Equal("nodent", Sprite("dent2"));
        // The third hit comes 0.8 s after the counted one, so it counts, and the fourth, another
        // 0.8 s later, fills the last dent and fails the level.
        Do("wait 0.3", "crash Coupe 5", "wait 0.8", "crash Coupe 5");
        Assert.Equal("dent", Sprite("dent1"));
        Assert.Equal("Dented!", Text("gameMenuHeading"));
        Assert.Equal(GameManager.GameScreens.onGameFailed, GameScreen);
    }

    [Fact]
    public void OnlyFastHitsOnObstacleLayersCountAndTheTrailersCountForTheTruck()
    {
        GameManager game = Start(("C3L2Unlocked", 1));
        Level(3, 2);
        // A hit on the Ground layer never counts, even at speed 5.
        Do("crash HeavyTruck 5 Ground");
        Assert.Equal("nodent", Sprite("dent3"));
        Do("crash HeavyTruck 0.35 Wall");
        Assert.Equal("nodent", Sprite("dent3"));
        // Between 0.35 and 0.4 the hit speed crosses the threshold for the Wall layer.
        Do("crash HeavyTruck 0.4 Wall");
        Assert.Equal("dent", Sprite("dent3"));
        // A hit on the trailer dents the truck.
        Do("wait 0.8", "crash Trailer 3");
        Assert.Equal("dent", Sprite("dent2"));
    }

    [Fact]
    public void ThePickupLosesTheBallOnceItLeavesTheBox()
    {
        Start(("C4L2Unlocked", 1));
        Level(4, 2);
        // A move of this size keeps the ball inside the pickup's box.
        Do("move Ball 1.2 0 -2", "wait 0.2");
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        // Another 0.5 along x takes it out, and the level is lost.
        Do("move Ball 0.5 0 0", "wait 0.2");
        Assert.Equal("Lost it!!", Text("gameMenuHeading"));
    }

    [Fact]
    public void FailedScreenOffersNextOrSkipAndShowsEverySecondInterstitialFromLevelEight()
    {
        GameManager game = Start(("C1L8Unlocked", 1), ("C1L9Unlocked", 1), ("C1L5Unlocked", 1));
        Level(1, 5);
        // A failed level still saves the 3 m driven before the crashes.
        Do("move Coupe 0 0 3", "crash Coupe 5", "wait 0.8", "crash Coupe 5", "wait 0.8", "crash Coupe 5");
        // With the next level locked, the failed screen offers to skip it.
        Assert.Equal("Skip Level", Text("resumeButtonLabel"));
        Assert.Equal(3, PlayerPrefs.GetInt("DistanceTravelled"));
        // A failure before level 8 shows no interstitial.
        Assert.Equal(0, AdNetwork.interstitialsShown);
        Do("wait 0.6", "click GameManager MenuButtonClicked menuButton", "wait 0.6", "click GameManager LoadLevel C1L8", "wait 3");
        int[] shown = new int[3];
        for (int i = 0; i < 3; i++)
        {
            // Setting playTime to -1 fails the level by running out of time.
            game.playTime = -1;
            Do("wait 0.1");
            shown[i] = AdNetwork.interstitialsShown;
            // C1L9 is already unlocked, so the failed screen offers Next Level instead of a skip.
            Assert.Equal("Next Level", Text("resumeButtonLabel"));
            Do("wait 0.6", "click GameManager RestartButtonClicked restartButton", "wait 3");
        }
        // From level 8 on, only every second failure shows an interstitial: none on the first, one
        // on the second, none on the third.
        Assert.Equal(new[] { 0, 1, 1 }, shown);
    }

    [Fact]
    public void SkipLevelCountsDownKeepsItsStartAndUnlocksAtTheEnd()
    {
        GameManager game = Start(("C1L5Unlocked", 1));
        Level(1, 5);
        game.playTime = -1;
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton", "wait 0.6");
        Assert.Equal(GameManager.GameScreens.onShowSkipLevelMessage, GameScreen);
        // The countdown starts at one minute, and a second may pass before it is read.
        Assert.Matches("^00:5[89]$|^01:00$", Text("skipLevelTime"));
        // The skip is recorded against the level after the failed one, 6.
        Assert.Equal(6, PlayerPrefs.GetInt("SkipLevelLevelNumber"));
        string started = DateTime.Now.AddSeconds(-30).ToString();
        // The start time is moved back 30 s, so the next countdown can be checked against it.
        PlayerPrefs.SetString("SkipLevelStartTime", started);
        // OK returns early; skipping the same level again keeps the start time.
        Do("click GameManager SkipLevelOkButtonClicked skipLevelOkButton", "wait 0.6");
        Assert.Equal(GameManager.GameScreens.onLevelSelectionSlides, GameScreen);
        Assert.Equal(0, PlayerPrefs.GetInt("C1L6Unlocked"));
        Do("click GameManager LoadLevel C1L5", "wait 3");
        game.playTime = -1;
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton", "wait 0.1");
        Assert.Equal(started, PlayerPrefs.GetString("SkipLevelStartTime"));
        // With the kept start time, about 30 s remain.
        Assert.Matches("^00:(2[7-9]|30)$", Text("skipLevelTime"));
        // A start time 62 s back means the minute has passed. The next frame unlocks level 6 and
        // leaves the skip screen.
        PlayerPrefs.SetString("SkipLevelStartTime", DateTime.Now.AddSeconds(-62).ToString());
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("C1L6Unlocked"));
        Assert.Equal(GameManager.GameScreens.onLevelSelectionSlides, GameScreen);
    }

    [Fact]
    public void PauseStoresTheMotionResumeRestoresItMenuReturnsToTheSlide()
    {
        GameManager game = Start(Unlocked);
        Level(1, 5);
        Rigidbody body = game.vehicles[0].engineRigidbody;
        body.velocity = new Vector3(0, 0, 5);
        Do("click GameManager PauseButtonClicked tutPauseButton");
        Assert.Equal("Game Paused", Text("gameMenuHeading"));
        Assert.Equal("Resume", Text("resumeButtonLabel"));
        // Pausing stores the velocity and sets the body to rest.
        Assert.Equal(Vector3.zero, body.velocity);
        Do("wait 0.6");
        // While paused, the rear wheels are held by the full brake torque.
        Assert.Equal(10000, Get<WheelCollider>("RearLeftWheel").brakeTorque);
        Do("click GameManager ResumeButtonClicked resumeButton");
        // Resume puts the stored 5 m/s back.
        Assert.Equal(5, body.velocity.z, 1);
        body.velocity = Vector3.zero;
        // Escape during play pauses, the same as the pause button.
        Do("wait 0.6", "key Escape");
        Assert.Equal(GameManager.GameScreens.onGamePause, GameScreen);
        Do("wait 0.6", "click GameManager RestartButtonClicked restartButton");
        Assert.Equal(GameManager.GameScreens.onShowParkingSpot, GameScreen);
        // Sending the app to the background pauses it.
        Do("wait 2", "background");
        Assert.Equal(GameManager.GameScreens.onGamePause, GameScreen);
        Do("move Coupe 0 0 5", "wait 0.6", "click GameManager MenuButtonClicked menuButton");
        Assert.Equal(GameManager.GameScreens.onLevelSelectionSlides, GameScreen);
        Assert.True(game.slides[0].activeSelf);
        // Leaving by the menu button also puts the Coupe back at its start, after the move.
        Assert.Equal(Vector3.zero, Obj("Coupe").transform.position);
    }
}
