/*
 * Drives the game through the static Play helpers. Each test seeds PlayerPrefs pairs with Start
 * and runs a scripted command list with Do, or with Output when the text it produces matters. It
 * then asserts on the current GameScreen, label text, PlayerPrefs values, GameManager fields and
 * the static AdNetwork and Store state. The waits placed between clicks are part of each script,
 * and every assertion is made at the moment those waits set.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Achievement popups, links, purchases, banners, the advert screen and the editor helpers.</summary>
public class ServiceTests
{
    [Fact]
    public void NewAchievementsPopUpInTurnAndOnlyOnce()
    {
        // The preset ParkingsMade and DistanceTravelled values let a single park in level 1-5 earn
        // two achievements. The asserts that follow expect them in a fixed order.
        GameManager game = Start(("C1L5Unlocked", 1), ("ParkingsMade", 9), ("DistanceTravelled", 1600));
        Level(1, 5);
        Park();
        // A finish that earns achievements goes to the achievements screen first, not straight to
        // the result.
        Assert.Equal(GameManager.GameScreens.onShowAchievements, GameScreen);
        Do("wait 1");
        Assert.Equal("One Mile Club", Text("achievementName"));
        Do("click GameManager AchievementsOkButtonClicked achievementsOkButton", "wait 1");
        // After OK, the second achievement replaces the first while the holder stays active.
        Assert.Equal("Parking Master", Text("achievementName"));
        Assert.True(game.showAchievementsHolder.activeSelf);
        // Escape does what the popup's OK does.
        Do("key Escape", "wait 1");
        Assert.False(game.showAchievementsHolder.activeSelf);
        // With no achievement left, the holder closes and the completed screen follows.
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
        Do("click GameManager RestartButtonClicked restartButton", "wait 2");
        Park();
        // A second park after restarting shows no popup, so each achievement appears only once.
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
    }

    [Fact]
    public void LinksOpenTheirAddressesOrSayNotConnected()
    {
        Start(("C1L6Unlocked", 1));
        // Output returns the text the script produced, so each button's opened link can be matched
        // as a substring of one string.
        string opened = Output("click GameManager FacebookButtonClicked facebookButton", "click GameManager TwitterButtonClicked twitterButton",
            "click GameManager GooglePlusButtonClicked googlePlusButton", "click GameManager MailButtonClicked mailButton",
            "click GameManager MoreGamesButtonClicked moreGamesButton");
        Assert.Contains("open http://www.facebook.com/", opened);
        Assert.Contains("open http://twitter.com/", opened);
        Assert.Contains("open http://plus.google.com/", opened);
        Assert.Contains("open mailto:?subject=", opened);
        // The store link is checked against PluginManager.googlePlayStoreURL rather than a
        // literal.
        Assert.Contains(PluginManager.googlePlayStoreURL, opened);
        Assert.Contains("open market://search?q=pub:", opened);
        Level(1, 6);
        Park();
        // Rate Us is clicked on the completed screen after a 0.6-second wait, and with the network
        // up it opens the game's store page.
        Assert.Contains("open market://details?id=com.examplestudio.totalparking", Output("wait 0.6", "click GameManager RateUsButtonClicked rateUsButton"));
        // With the network off, the same button raises a Not Connected alert instead.
        Assert.Contains("alert: Not Connected", Output("network off", "click GameManager RateUsButtonClicked rateUsButton"));
        // The network is still off here, so Mail only alerts, and after the alert is dismissed
        // nothing has been opened.
        Assert.DoesNotContain("open", Output("click GameManager MailButtonClicked mailButton", "alert OK"));
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingAndTellThePlayer()
    {
        GameManager game = Start();
        Do("click GameManager StoreButttonClicked storeButton", "wait 0.6");
        // No entry has been added to Store.boughtItems, and each purchase button answers with a
        // failure alert. Each alert is dismissed with alert OK before the next button is clicked.
        Assert.Contains("alert: Purchase Failed", Output("click GameManager DisableAdsButtonClicked disableAdsStoreButton"));
        Do("alert OK", "wait 0.6");
        Assert.Contains("alert: Purchase Failed", Output("click GameManager InstantSkipLevelButtonClicked instantSkipLevelButton"));
        Do("alert OK", "wait 0.6");
        Assert.Contains("alert: Restore Purchases", Output("click GameManager RestorePurchasesButtonClicked restorePurchasesButton"));
        // Adding the two flags checks in one assert that both are still 0.
        Assert.Equal(0, PlayerPrefs.GetInt("DisableAds") + PlayerPrefs.GetInt("InstantSkipLevel"));
        // The skip wait keeps its value of 1 minute; the next test shows a bought instant skip
        // lowers it to 0.
        Assert.Equal(1, game.skipIntervalMinutes);
    }

    [Fact]
    public void BoughtItemsDisableAdsAndMakeSkipsInstant()
    {
        GameManager game = Start(("C1L5Unlocked", 1));
        // Entries placed in Store.boughtItems before Restore act as earlier purchases. Their ids
        // are lower-case, unlike the PlayerPrefs keys checked below.
        Store.boughtItems.Add("disableads");
        Store.boughtItems.Add("instantskiplevel");
        Do("click GameManager StoreButttonClicked storeButton", "wait 0.6", "click GameManager RestorePurchasesButtonClicked restorePurchasesButton", "wait 0.6");
        Assert.Equal(1, PlayerPrefs.GetInt("DisableAds"));
        // Restoring instant skip sets the skip wait to zero minutes.
        Assert.Equal(0, game.skipIntervalMinutes);
        Do("click GameManager BackButtonClicked backButton", "wait 0.6");
        Level(1, 5);
        Assert.False(AdNetwork.bannerShown);
        // A negative playTime ends the level's time. In the banner test this shows the banner, but
        // here ads are disabled and it stays hidden.
        game.playTime = -1;
        Do("wait 0.1");
        Assert.False(AdNetwork.bannerShown);
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton", "wait 0.1");
        // With zero skip minutes, Resume after the time-out unlocks level 1-6 and moves straight
        // on to it.
        Assert.Equal(1, PlayerPrefs.GetInt("C1L6Unlocked"));
        Assert.Equal("1 - 6", Text("levelNumberLabel"));
        Park();
        Assert.False(game.disableAdsButton.activeSelf);
        // After parking, the disable-ads button is hidden and no interstitial has been counted.
        Assert.Equal(0, AdNetwork.interstitialsShown);
    }

    [Fact]
    public void BannerShowsOnSelectionPauseAndResultsOnly()
    {
        GameManager game = Start(("C1L5Unlocked", 1));
        Assert.False(AdNetwork.bannerShown);
        Do("click GameManager ParkButtonClicked parkButton", "wait 0.6");
        // The level selection screen shows the banner, and loading a level hides it again.
        Assert.True(AdNetwork.bannerShown);
        Do("click GameManager LoadLevel C1L5");
        Assert.False(AdNetwork.bannerShown);
        Do("wait 3", "click GameManager PauseButtonClicked tutPauseButton");
        // Pausing shows the banner and resuming hides it.
        Assert.True(AdNetwork.bannerShown);
        Do("wait 0.6", "click GameManager ResumeButtonClicked resumeButton");
        Assert.False(AdNetwork.bannerShown);
        game.playTime = -1;
        Do("wait 0.1");
        // Running out of time shows the banner, as does the result screen after a park.
        Assert.True(AdNetwork.bannerShown);
        Do("wait 0.6", "click GameManager RestartButtonClicked restartButton", "wait 2");
        Park();
        Assert.True(AdNetwork.bannerShown);
        Do("wait 0.6", "click GameManager OptionsButtonClicked optionsButton");
        Do("wait 0.6", "click GameManager MenuButtonClicked menuButton", "wait 0.6", "click GameManager BackButtonClicked backButton");
        // Going through options, menu and back ends on a screen where the banner is hidden.
        Assert.False(AdNetwork.bannerShown);
    }

    [Fact]
    public void AdvertScreenOpensFromAResultAndReturnsToIt()
    {
        GameManager game = Start(("C1L5Unlocked", 1));
        Level(1, 5);
        // ShowAdvert during play does not change the screen.
        game.ShowAdvert();
        Do("wait 1");
        Assert.Equal(GameManager.GameScreens.onGame, GameScreen);
        Park();
        game.ShowAdvert();
        Do("wait 0.4");
        // From a result, the advert screen is not up yet after 0.4 seconds but is by 0.6 seconds
        // in total.
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
        Do("wait 0.2");
        Assert.Equal(GameManager.GameScreens.onAdvert, GameScreen);
        Assert.True(Shown("tPYesButton") && Shown("tPNoButton"));
        // No returns to the completed screen and closes the advert holder.
        Do("wait 0.6", "click GameManager TPNoButtonClicked tPNoButton");
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
        Assert.False(game.advertHolder.activeSelf);
        // The advert button calls ShowAdvert again, and Yes also ends on the completed screen.
        Do("click GameManager ShowAdvert advertButton", "wait 1.2", "click GameManager TPYesButtonClicked tPYesButton");
        Assert.Equal(GameManager.GameScreens.onGameCompleted, GameScreen);
    }

    [Fact]
    public void EditorHelpersDoTheirWorkOnceAndClearTheFlag()
    {
        GameManager game = Start(("C1L5Unlocked", 1));
        // The level list is emptied first, so the count below comes only from the adder.
        game.levelObjects.levels = new GameObject[0];
        Do("set Levels LevelObjectsAdder addLevelObjects true");
        // The adder fills 48 level objects named from 1, so index 11 holds the object named 12.
        Assert.Equal(48, game.levelObjects.levels.Length);
        Assert.Equal("12", game.levelObjects.levels[11].name);
        // Each helper clears its own flag after running, so it does its work once.
        Assert.False(Get<LevelObjectsAdder>("Levels").addLevelObjects);
        Do("set UIRoot ButtonAndLabelColorModifier updateColors true");
        // Colors are compared as Color32 strings, so float rounding in Color cannot fail the test.
        Assert.Equal(new Color32(40, 40, 40, 255).ToString(), ((Color32)Get<UILabel>("tapToSkipLabel").color).ToString());
        Assert.Equal(new Color32(255, 200, 0, 255).ToString(), ((Color32)Get<UISprite>("parkButton").color).ToString());
        Assert.Equal(new Color32(255, 150, 0, 255).ToString(), ((Color32)Get<UIButton>("parkButton").pressed).ToString());
        Assert.False(Get<ButtonAndLabelColorModifier>("UIRoot").updateColors);
        Level(1, 5);
        LevelData level = Obj("5").GetComponent<LevelData>();
        // The list is emptied so that the assert sees only what LevelDataAdder collects for level
        // 5, which is a single Cone.
        level.rigidBodies = new Transform[0];
        Do("set 5 LevelDataAdder addLevelData true");
        Assert.Equal(new[] { "Cone" }, System.Array.ConvertAll(level.rigidBodies, t => t.name));
        Assert.False(Get<LevelDataAdder>("5").addLevelData);
    }
}
