/*
 * Checks the screens outside driving: start-up, main menu, level selection, options, the store,
 * achievements, level buttons and the back key. Start can take saved keys, or a bool and a memory
 * size, and sets up the menu; Do then clicks through it. Buttons ignore clicks that come within
 * half a second of the last one, so 0.6 s waits separate screen changes. The results are read from
 * GameScreen, holder transforms and active flags, saved preferences, AudioListener.volume and the
 * engine's quit flag.
 */
using System;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The start, the menus, the options, the achievements panel, the level buttons and the back key.</summary>
public class MenuTests
{
    [Fact]
    public void StartTurnsTheCamerasOnAndTweensTheMainMenuIn()
    {
        GameManager game = Start();
        // At start-up both game cameras are on and the loading camera is off.
        Assert.True(game.game3DCamera.enabled && game.ui2DCamera.enabled);
        Assert.False(Get<Camera>("loadingCamera").enabled);
        Assert.Equal(GameManager.GameScreens.onMainMenu, GameScreen);
        // The park and store buttons have finished tweening into their menu places.
        Assert.Equal(new Vector3(90, 120, 0), game.parkButton.transform.localPosition);
        Assert.Equal(new Vector3(90, 0, 0), game.storeButton.transform.localPosition);
        Assert.True(Shown("title") && Shown("optionsButton") && Shown("achievementsButton") && Shown("mailButton"));
        // With no saved setting, sound starts off.
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("sound off", Sprite("soundButton"));
        // The first level is unlocked and tappable without any saved flag.
        Assert.False(Get<LevelButton>("C1L1").levelLock.enabled);
        Assert.True(Get<LevelButton>("C1L1").buttonCollider.enabled);
    }

    /// <summary>
    /// The far clip plane depends on memory: under 500 gives 110, 500 to 900 gives 130, and above
    /// 900 gives 150.
    /// </summary>
    [Theory]
    [InlineData(499, 110)]
    [InlineData(500, 130)]
    [InlineData(900, 130)]
    [InlineData(901, 150)]
    public void FarClipFollowsMemory(int memory, float farClip)
    {
        Assert.Equal(farClip, Start(true, memory).game3DCamera.farClipPlane);
    }

    [Fact]
    public void SavedSoundSettingApplies()
    {
        Start(("SoundEnabled", 1));
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("sound", Sprite("soundButton"));
    }

    [Fact]
    public void LevelSelectionChangesSlideByArrowAndSwipe()
    {
        GameManager game = Start();
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6");
        Assert.Equal(GameManager.GameScreens.onLevelSelectionSlides, GameScreen);
        // The first slide shows no left arrow, and the store button is hidden on level selection.
        Assert.True(game.slides[0].activeSelf && !game.leftArrow.activeSelf && game.rightArrow.activeSelf && !game.storeButton.activeSelf);
        Do("click GameManager RightArrowButtonClicked rightArrow", "wait 0.6");
        Assert.True(game.slides[1].activeSelf && !game.slides[0].activeSelf && game.leftArrow.activeSelf);
        // The slide index is also the vehicle index.
        Assert.Equal(1, game.currentVehicle);
        // A swipe needs more than a tenth of the width, 128 px; a finger is the pointer too.
        Do("touch 0 began 900 300", "touch 0 ended 780 300", "wait 0.6");
        Assert.True(game.slides[1].activeSelf);
        // A 200 px touch swipe, then a 200 px mouse drag, each go one slide right, from 1 to 3.
        // The last slide hides the right arrow.
        Do("touch 0 began 900 300", "touch 0 ended 700 300", "mouse down 900 300", "wait 0.6", "mouse up 700 300", "wait 0.6");
        Assert.True(game.slides[3].activeSelf && !game.rightArrow.activeSelf);
        Assert.Equal(3, game.currentVehicle);
        // A drag to the right goes back one slide.
        Do("mouse down 700 300", "mouse up 900 300", "wait 0.6");
        Assert.True(game.slides[2].activeSelf);
        Do("click GameManager BackButtonClicked backButton", "wait 0.6");
        Assert.Equal(GameManager.GameScreens.onMainMenu, GameScreen);
        Assert.False(game.leftArrow.activeSelf || game.rightArrow.activeSelf);
    }

    [Fact]
    public void ClicksWithinHalfASecondOfTheLastAreIgnored()
    {
        GameManager game = Start();
        // The back click comes straight after the options click, so it is ignored.
        Do("click GameManager OptionsButtonClicked optionsButton", "click GameManager BackButtonClicked backButton");
        Assert.Equal(GameManager.GameScreens.onOptions, GameScreen);
        // After 0.5 s the click counts, so the lockout is strictly less than half a second.
        Do("wait 0.5", "click GameManager BackButtonClicked backButton");
        Assert.Equal(GameManager.GameScreens.onMainMenu, GameScreen);
    }

    [Fact]
    public void OptionsSaveTheControlModeAndSound()
    {
        GameManager game = Start();
        Do("click GameManager OptionsButtonClicked optionsButton", "wait 0.6");
        Assert.Equal(Vector3.zero, game.optionsHolder.transform.localPosition);
        // Tilt control is selected when nothing is saved.
        Assert.True(Shown("tiltSettingCheckMark") && !Shown("touchSettingCheckMark"));
        Do("click GameManager TouchControlsButtonClicked touchControlsButton");
        Assert.Equal("TouchControl", PlayerPrefs.GetString("ControlMode"));
        // Touch control shows the steering wheel holder.
        Assert.True(Shown("touchSettingCheckMark") && !Shown("tiltSettingCheckMark") && game.steeringHolder.activeSelf);
        Do("click GameManager TiltControlsButtonClicked tiltControlsButton");
        // Tilt control sets the static InputManager flag and hides the steering wheel.
        Assert.True(InputManager.isTiltControl && !game.steeringHolder.activeSelf);
        // The sound button toggles, saving 1 and turning the listener up; a second press turns it
        // off again.
        Do("click GameManager SoundButtonClicked soundButton");
        Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled"));
        Assert.Equal(1, AudioListener.volume);
        Do("click GameManager SoundButtonClicked soundButton");
        Assert.Equal("sound off", Sprite("soundButton"));
        Do("click GameManager BackButtonClicked backButton", "wait 0.6");
        Assert.False(game.optionsHolder.activeSelf);
        // Back tweens the options panel down to -750 and deactivates it.
        Assert.Equal(new Vector3(0, -750, 0), game.optionsHolder.transform.localPosition);
        // The handler's name is spelled as the game declares it.
        Do("click GameManager StoreButttonClicked storeButton", "wait 0.6");
        Assert.True(game.storeHolder.activeSelf);
        Assert.Equal(Vector3.zero, game.storeHolder.transform.localPosition);
    }

    [Fact]
    public void AchievementsPanelShowsProgressAndSpringsBackAfterADrag()
    {
        GameManager game = Start(("DistanceTravelled", 2000), ("ParkingsMade", 12));
        Do("click GameManager AchievementsButtonClicked achievementsButton", "wait 1");
        // 2000 m is shown as 1.24 miles against the one-mile goal.
        Assert.Equal("1.24/1", Text("oneMileClubAchiev-progress"));
        Assert.False(Shown("oneMileClubAchiev-lock"));
        Assert.True(Shown("threeMileClubAchiev-lock"));
        // Progress may exceed the target, as 12 of 10 parkings shows.
        Assert.Equal("12/10", Text("parkingMasterAchiev-progress"));
        Transform holder = game.achievementsManager.holder;
        // Dragging down half the screen asks for -250, held as overscroll; released, it springs to 0.
        Do("mouse down 600 400", "mouse move 600 40", "wait 1");
        Assert.True(holder.localPosition.y < -200);
        Do("mouse up 600 40", "wait 2");
        Assert.InRange(holder.localPosition.y, -5, 0);
        Do("click GameManager BackButtonClicked backButton", "wait 2");
        Assert.False(game.achievementsManager.gameObject.activeSelf);
        Assert.Equal(-600, holder.localPosition.y);
    }

    [Fact]
    public void AchievementThresholdsAndClamps()
    {
        var stars = new (string, object)[14];
        // Four stars per level, over the 12 levels of chapter one.
        for (int i = 0; i < 12; i++) stars[i] = ("C1L" + (i + 1) + "StarCount", 4);
        stars[12] = ("DistanceTravelled", 1609);
        stars[13] = ("ParkingsMade", 100);
        Start(stars);
        Do("click GameManager AchievementsButtonClicked achievementsButton", "wait 0.1");
        // 1609 m is just under a mile, and the comparison is strict.
        Assert.True(Shown("oneMileClubAchiev-lock"));
        Assert.False(Shown("parkingKingAchiev-lock"));
        // The 48 stars are clamped to the 36 that three per level allows.
        Assert.Equal("36/36", Text("coupeCruiserAchiev-progress"));
        Assert.False(Shown("coupeCruiserAchiev-lock"));
        Assert.Equal("4/11", Text("totalParkingSupremeAchiev-progress"));
    }

    [Fact]
    public void LevelButtonsShowLockStarsOrSkipCountdown()
    {
        Start(("C1L2Unlocked", 1), ("C1L2StarCount", 2), ("SkipLevelChapterNumber", 1), ("SkipLevelLevelNumber", 3),
            ("SkipLevelStartTime", DateTime.Now.ToString()));
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6");
        // Two saved stars show two full stars and one empty one.
        Assert.Equal(new[] { "star", "star", "empty star" }, new[] { Sprite("C1L2-star1"), Sprite("C1L2-star2"), Sprite("C1L2-star3") });
        Assert.True(Shown("C1L2-number") && !Shown("C1L2-lock"));
        Assert.True(Shown("C1L4-lock") && !Shown("C1L4-star1") && !Shown("C1L4-number"));
        // A locked level's button does not take the click.
        Assert.Contains("C1L4 is not tappable", Output("click GameManager LoadLevel C1L4"));
        // The level waiting on a skip shows an alarm in place of the lock, with its countdown in
        // the number label, and cannot be tapped.
        Assert.Equal("alarm", Sprite("C1L3-lock"));
        Assert.Matches("^00:5[89]$|^01:00$", Text("C1L3-number"));
        Assert.False(Get<LevelButton>("C1L3").buttonCollider.enabled);
        // Once the countdown runs out the level unlocks.
        PlayerPrefs.SetString("SkipLevelStartTime", DateTime.Now.AddMinutes(-2).ToString());
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("C1L3Unlocked"));
        // Once the wait is over, the skip record is cleared to -1, and the button shows its number
        // again.
        Assert.Equal(-1, PlayerPrefs.GetInt("SkipLevelLevelNumber"));
        Assert.True(Shown("C1L3-number") && !Shown("C1L3-lock"));
        Assert.Equal("3", Text("C1L3-number"));
    }

    [Fact]
    public void EscapeDoesEachScreensBackAndQuitsOnYes()
    {
        Start();
        // Escape on the options screen returns to the main menu.
        Do("click GameManager OptionsButtonClicked optionsButton", "wait 0.6", "key Escape");
        Assert.Equal(GameManager.GameScreens.onMainMenu, GameScreen);
        // Escape on level selection also returns to the main menu.
        Do("wait 0.6", "click GameManager ParkButtonClicked parkButton", "wait 0.6", "key Escape");
        Assert.Equal(GameManager.GameScreens.onMainMenu, GameScreen);
        // Escape on the main menu asks before quitting.
        Assert.Contains("Exit the Game?", Output("wait 0.6", "key Escape"));
        Do("alert No");
        Assert.False(Engine.quitRequested);
        Do("key Escape", "alert Yes");
        Assert.True(Engine.quitRequested);
    }
}
