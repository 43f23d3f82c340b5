/*
 * Runs the game's menus and level flow from one MonoBehaviour, built around a GameScreens state
 * machine. Callers set currentGameScreen and then call UpdateGameScreen, which tweens the new
 * screen's panels in and the previous screen's panels out. Update does the per-frame work of the
 * active screen: slide paging, the level timer, star and parking-spot progress, the skip-level
 * countdown and the achievement popup queue. LoadLevel starts a level, Update ends it through
 * LevelComplete or LevelFailed, and the button handlers move between screens. Progress, settings
 * and counters persist in PlayerPrefs under keys such as C{chapter}L{level}Unlocked, and most
 * clicks are gated by a tweenTime cooldown measured from lastButtonclickTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Lists every screen the UI can be in. UpdateBannerAd handles all of them, but the tween
    /// switches in UpdateGameScreen give some, such as onQuitConfirmation, no panels of their own.
    /// </summary>
    public enum GameScreens
    {
        onMainMenu,
        onLevelSelectionSlides,
        onStore,
        onOptions,
        onAchievements,
        onShowParkingSpot,
        onGame,
        onGamePause,
        onGameFailed,
        onGameCompleted,
        onQuitConfirmation,
        onShowAchievements,
        onShowSkipLevelMessage,
        onAdvert

    }

    /// <summary>
    /// Main menu buttons. UpdateGameScreen tweens them between the matching OnPos and OffPos local
    /// positions declared further down.
    /// </summary>
    public GameObject parkButton;
    public GameObject storeButton;
    public GameObject optionsButton;
    public GameObject achievementsButton;
    public GameObject backButton;

    public GameObject soundButton;
    public UISprite soundButtonSprite;

    public GameObject shareButtons;

    public GameObject title;

    /// <summary>
    /// Enabled on every screen except onGame and onShowParkingSpot.
    /// </summary>
    public UISprite transparentBG;

    public GameObject storeHolder;
    public GameObject optionsHolder;
    public GameObject steeringHolder;
    public GameObject advertHolder;

    /// <summary>
    /// Their visibility is set only by UpdateArrows, from currentSlide.
    /// </summary>
    public GameObject leftArrow;
    public GameObject rightArrow;

    /// <summary>
    /// Whenever the screen size changes, the x distance between these two anchors is taken as the
    /// width of one slide.
    /// </summary>
    public UIAnchor leftAnchor;
    public UIAnchor rightAnchor;

    public CameraControl cameraControl;
    public InputManager inputManager;
    public AchievementsManager achievementsManager;

    /// <summary>
    /// Slide i sits at x = (i + 1) * screenWidth inside slidesHolder. currentSlide 1 shows
    /// slides[0], and currentSlide 0 leaves every slide inactive.
    /// </summary>
    public GameObject slidesHolder;
    public GameObject[] slides;

    public float slideMovementSpeed = 1;

    /// <summary>
    /// Indexed by currentVehicle, which follows the selected slide as currentSlide - 1. While a
    /// level runs, only the current vehicle is active.
    /// </summary>
    public PlayerVehicle[] vehicles;
    [HideInInspector]
    public int currentVehicle = 0;

    public LevelObjects levelObjects;

    public GameObject leftItemsHolder;
    public GameObject rightItemsHolder;

    public GameObject gameMenuHolder;
    public GameObject gameMenuButtonsHolder;
    public GameObject gameMenuStarsHolder;
    /// <summary>
    /// End-of-level stars, set by UpdateStars.
    /// </summary>
    public UISprite star1;
    public UISprite star2;
    public UISprite star3;

    public UILabel gameMenuHeading;
    public UILabel resumeButtonLabel;
    public UILabel levelNumberLabel;

    public UILabel timerLabel;
    public GameObject timerIcon;
    public GameObject timerShakeReference;

	/// <summary>
	/// Live HUD stars, set by UpdateHUDStars from the remaining time and the dent count.
	/// </summary>
	public UISprite hUDStar1;
    public UISprite hUDStar2;
    public UISprite hUDStar3;
    
    /// <summary>
    /// True while a tutorial step waits for its input. TutorialManagement sets it every frame, and
    /// only while it is true are mouse presses routed to TutorialCountIncrement.
    /// </summary>
    public static bool playingTutorial = false;

    public GameObject showAchievementsHolder;
    public UILabel achievementName;
    public UILabel achievementDesc;

    public GameObject skipLevelHolder;
    public UILabel skipLevelTime;
    /// <summary>
    /// Wait before a skipped level unlocks, given as minutes plus seconds.
    /// InstantSkipLevelPurchased sets both parts to zero.
    /// </summary>
    public int skipIntervalMinutes;
    public int skipIntervalSeconds;

    public AudioSource levelCompleteSound;
    public AudioSource lowTimeSound;

    	
    /// <summary>
    /// When set, Update writes the current vehicle's per-frame forward displacement into
    /// distanceTravelled.
    /// </summary>
    public static bool isLowEndDevice = false;
    public static float distanceTravelled;
    
    /// <summary>
    /// Remaining level time in seconds. LoadLevel sets it from the level's time, Update plays the
    /// warning below 8 and fails the level once it drops below zero.
    /// </summary>
    [HideInInspector]
    public float playTime;
    public AudioSource mainMenuMusic;

    public UISprite touchSettingCheckMark;
    public UISprite tiltSettingCheckMark;

    public GameObject tutHudCamera;
    public GameObject tutSteering;
    public GameObject tutGasPedal;
    public GameObject tutBrakePedal;
    public GameObject tutGearBox;
    public GameObject tutTimer;
    public GameObject tutPauseButton;
    public GameObject tutBG;
    public GameObject tutorialHolder;
    public UILabel tutorialText;
    public UILabel tutorialContinueText;

    public Light sun;
    public Camera game3DCamera;
    public Camera ui2DCamera;

    public GameObject rateUsButton;
    public GameObject disableAdsButton;

    public LevelButton[] levelButtons;
    

    public UISprite vehicleIcon;

    public UISprite dent1;
    public UISprite dent2;
    public UISprite dent3;
    
    /// <summary>
    /// Static handle to the first GameManager that runs Start; later instances leave it unchanged.
    /// </summary>
    public static GameManager manager;
    [HideInInspector]
    public GameScreens currentGameScreen;
    [HideInInspector]
    public GameScreens previousGameScreen;

    /// <summary>
    /// 0 means the main menu; values 1 to slides.Length select a level-selection slide.
    /// </summary>
    int currentSlide;

    /// <summary>
    /// All level root objects, indexed (chapter - 1) * 12 + (level - 1).
    /// </summary>
    GameObject[] levels;

    /// <summary>
    /// Click cooldown: most handlers act only when Time.time is more than tweenTime past this
    /// value, so a click cannot start a new transition while the previous one is still tweening.
    /// </summary>
    float lastButtonclickTime;

    float screenWidth;
    /// <summary>
    /// Both start at 0, so the first Update always computes screenWidth and lays out the slides.
    /// </summary>
    int prevWidth;
    int prevHeight;

    Vector3 touchStartPosition;
    /// <summary>
    /// A tenth of the screen width in pixels, set in Start. On a 1280-pixel-wide screen a drag must
    /// exceed 128 pixels to count as a swipe.
    /// </summary>
    float swipeDetectionThreshold;
    bool touchStarted = false;

    /// <summary>
    /// State of the loaded level. levelNumber runs from 1 to 12 within chapterNumber, and
    /// currentParkingSpot indexes the level's parking spots in order.
    /// </summary>
    GameObject levelObject;
    LevelData levelData;
    Transform startPoint;
    ParkingSpot[] parkingSpots;
    int currentParkingSpot;
    int levelNumber;
    int chapterNumber;
    /// <summary>
    /// Last time value written to timerLabel, so the label is rebuilt only when the shown minute or
    /// second changes.
    /// </summary>
    int prevMinutes;
    int prevSeconds;
	/// <summary>
	/// Starts equal to currentSlide (both 0), so slides are toggled only after currentSlide first
	/// changes.
	/// </summary>
	int prevCurrentSlide;
    /// <summary>
    /// LoadLevel resets it to true and Update clears it on any brake input. LevelComplete stores a
    /// per-level flag when it is still true.
    /// </summary>
    bool noBrakesUsed;
    /// <summary>
    /// Written through UpdateHUDLives and read by both star calculations.
    /// </summary>
    int vehicleCollisions;
    /// <summary>
    /// The screen to restore once the achievement popup queue is empty.
    /// </summary>
    GameScreens preAchievementGameScreen;

    /// <summary>
    /// Each On/Off pair is a local position handed to TweenObject: the On position slides a panel
    /// into view, and the Off position slides it out and disables it when the tween ends.
    /// </summary>
    Vector3 parkButtonOnPos = new Vector3(90, 120, 0);
    Vector3 storeButtonOnPos = new Vector3(90, 0, 0);
    Vector3 optionsButtonOnPos = new Vector3(120, -120, 0);
    Vector3 achivementsButtonOnPos = new Vector3(175, -240, 0);
    Vector3 backButtonOnPos = new Vector3(90, 300, 0);
    Vector3 shareButtonsOnPos = new Vector3(-60, -50, 0);
    Vector3 titleOnPos = new Vector3(-325, 200, 0);
    Vector3 storeOnPos = new Vector3(0, 0, 0);
    Vector3 optionsOnPos = new Vector3(0, 0, 0);
    Vector3 leftItemsOnPos = new Vector3(0, 0, 0);
    Vector3 rightItemsOnPos = new Vector3(0, 0, 0);
    Vector3 gameMenuOnPos = new Vector3(0, 0, 0);
	Vector3 soundButtonOnPos = new Vector3(-60,290,0);
    Vector3 skipLevelOnPos = new Vector3(0, 75, -1);
    Vector3 parkButtonOffPos = new Vector3(-200, 120, 0);
    Vector3 storeButtonOffPos = new Vector3(-200, 0, 0);
    Vector3 optionsButtonOffPos = new Vector3(-240, -120, 0);
    Vector3 achivementsButtonOffPos = new Vector3(-300, -240, 0);
    Vector3 backButtonOffPos = new Vector3(-200, 300, 0);
    Vector3 shareButtonsOffPos = new Vector3(-60, -550, 0);
    Vector3 titleOffPos = new Vector3(-325, 425, 0);
    Vector3 storeOffPos = new Vector3(0, -750, 0);
    Vector3 optionsOffPos = new Vector3(0, -750, 0);
    Vector3 leftItemsOffPos = new Vector3(-700, 0, 0);
    Vector3 rightItemsOffPos = new Vector3(475, 0, 0);
    Vector3 gameMenuOffPos = new Vector3(0, -700, 0);
	Vector3 soundButtonOffPos = new Vector3(-60,450,0);
    Vector3 skipLevelOffPos = new Vector3(0, 700, -1);

    bool showAchievements;
    /// <summary>
    /// After a level ends with new achievements, this holds the same list object as
    /// AchievementsHolder.unlockedNowAchievements. Update shows its first entry and
    /// AchievementsOkButtonClicked removes it.
    /// </summary>
    List<AchievementsHolder> unlockedNowAchievements;

    /// <summary>
    /// Current step of the level's tutorial. LoadLevel resets it to 0 and only
    /// TutorialCountIncrement advances it.
    /// </summary>
    int tutorialCount = 0;

    /// <summary>
    /// TutorialManagement picks an entry per step. Entry 11 is the tilt version of the steering
    /// hint (entry 5), and entry 12 is paired with continue text 10.
    /// </summary>
    string[] tutText = new string[] {
                                "This is the Gas Pedal. Touch on it to Accelerate the Vehicle",
                                "This is the Brake Pedal. Touch on it to Brake and slow down",
                                "This is the Gear Handle. Swipe the Gear Handle down to shift to Reverse Gear",
                                "Swipe the Gear Handle back up to shift to Forward Gear",
                                "Now, Park the vehicle in the Parking Spot. Remember, all the wheels have to be inside the Parking Spot",
                                "Use the Steering to Turn the Fore wheels of the Vehicle",
                                "Tap on the Camera to change the View angle",
                                "Now, Touch and drag on the Camera to look around",
                                "You are all set! Have Fun!!!",
                                "The Heavy Truck is hard to master, especially while reversing. Feel free to skip levels",
                                "Don't lose the Big concrete ball in the back of the Pickup Truck. \nTip: Say No to Pedal to the Metal",
                                "Tilt the device to Turn the Fore wheels of the Vehicle",
                                "This would be good time to experiment and understand the mechanics of a Heavy Truck, particulary when Reversing"
                                };

    /// <summary>
    /// Has one entry fewer than tutText; TutorialManagement never indexes it past 11.
    /// </summary>
    string[] tutContinueText = new string[] {
                                      "(Touch the Gas Pedal to continue)",
                                      "(Touch the Brake Pedal to continue)",
                                      "(Swipe the Gear Handle down to continue)",
                                      "(Swipe the Gear Handle up to continue)",
                                      "(Tap to Continue)",
                                      "(Turn the steering wheel to continue)",
                                      "(Tap on the Camera to continue)",
                                      "(Touch and drag on the Camera to continue)",
                                      "(Tap to Continue)",
                                      "(Tap to Continue)",
                                      "(Tap to Continue)",
                                      "(Tilt the device to continue)"
                                };

    /// <summary>
    /// Local positions for tutorialHolder; each tutorial step picks one by index.
    /// </summary>
    Vector3[] tutHolderPositions = new Vector3[] { new Vector3(0,80,0),new Vector3(0,175,0),new Vector3(-75,110,0),new Vector3(75,110,0) };

    /// <summary>
    /// UpdateGameScreen sets this to 1 on menu screens and 0 elsewhere, and Update eases the music
    /// volume toward it.
    /// </summary>
    float mainMenuMusicTargetVolume;
    /// <summary>
    /// Flipped on each qualifying failure, so LevelFailed shows an interstitial only on every
    /// second one.
    /// </summary>
    bool levelFailInterstitialLoad;

    /// <summary>
    /// Shared loop counter used by Update and MenuButtonClicked; the other loops declare their own
    /// i.
    /// </summary>
    int i;

    /// <summary>
    /// Serves both as the duration of every UI tween and as the click cooldown.
    /// </summary>
    float tweenTime = 0.5f;

    bool runOrientationCheck;
    /// <summary>
    /// Set in Start so that the first Update enables the cameras and draws the first screen.
    /// </summary>
    bool waitForLandscape;
    bool rotateScreenNow;

    Vector3 vehicleDisplacement;
    Vector3 vehiclePrevPosition;

    /// <summary>
    /// The screen to return to when a button on the advert panel is pressed.
    /// </summary>
    GameScreens beforeAdvertScreen;

    /// <summary>
    /// Sprite names used by the stars, the dent icons and the vehicle icon.
    /// </summary>
    string starString = "star";
    string emptyStarString = "empty star";
    string noDentString = "nodent";
    string dentString = "dent";
    string coupeIconString = "CoupeIcon";
    string limoIconString = "LimoIcon";
    string heavyTruckIconString = "HeavyTruckIcon";
    string pickupTruckIconString = "PickupTruck";
    
    /// <summary>
    /// Sets up state once: both screen fields start at onMainMenu, the stored control mode and
    /// sound setting are applied, the camera's far clip plane is chosen from device memory, and
    /// every level button is refreshed.
    /// </summary>
    void Start()
    {
       
                // Only the first instance registers itself.
                if (manager == null)
                        {
                                manager = this;
                        }
                        currentGameScreen = GameScreens.onMainMenu;
                        previousGameScreen = GameScreens.onMainMenu;
                        // Starting the cooldown here blocks clicks for the first tweenTime
                        // seconds.
                        lastButtonclickTime = Time.time;
                        runOrientationCheck = true;
                        waitForLandscape = true;
                        levels = levelObjects.levels;
                        swipeDetectionThreshold = Screen.width / 10f;
                        UpdateSteering();
                        // A null button only applies the stored sound setting; it does not toggle
                        // it.
                        SoundButtonClicked(null);

                        // systemMemorySize is in megabytes: under 500 gives 110, over 900 gives
                        // 150, and anything in between (for example 700) gives 130.
                        if (SystemInfo.systemMemorySize < 500f)
                        {
                                game3DCamera.farClipPlane = 110;
                        }
                        else if (SystemInfo.systemMemorySize > 900f)
                        {
                                game3DCamera.farClipPlane = 150;
                        }
                        else
                        {
                                game3DCamera.farClipPlane = 130;
                        }
                        // A stored instant-skip purchase zeroes the skip wait for this session.
                        if (PlayerPrefs.GetInt("InstantSkipLevel") == 1)
                        {
                                InstantSkipLevelPurchased();
                        }
                        // The first level is always playable.
                        PlayerPrefs.SetInt("C1L1Unlocked", 1);
                        //Starting a new session, update all buttons
                        UpdateLevelButtons(-1);
    }

    /// <summary>
    /// Per-frame driver. In order it does the one-time camera setup, Escape handling, the music
    /// fade, slide layout and visibility, the active screen's work, the achievement popup and
    /// low-end distance tracking.
    /// </summary>
    void Update()
    {
        // Runs on the first frame only. It enables both cameras and turns off the loading camera
        // before the first UpdateGameScreen lays out the main menu.
        if (waitForLandscape)
        {
            waitForLandscape = false;
            game3DCamera.enabled = true;
            ui2DCamera.enabled = true;
            if (PluginManager.manager)
            {
                PluginManager.manager.ToggleLoadingCamera(false);
            }
            UpdateGameScreen();
        }
        
        // Escape acts as the screen's back or pause button and obeys the same cooldown. Screens
        // without a case, such as onShowParkingSpot or onAdvert, ignore it.
        if (Input.GetKeyUp(KeyCode.Escape) && Time.time > lastButtonclickTime + tweenTime)
        {
            switch (currentGameScreen)
            {
                case GameScreens.onGame :
                    PauseButtonClicked();
                    break;
                case GameScreens.onGamePause :
                    MenuButtonClicked();
                    break;
                case GameScreens.onGameFailed :
                    MenuButtonClicked();
                    break;
                case GameScreens.onGameCompleted :
                    MenuButtonClicked();
                    break;
                case GameScreens.onShowSkipLevelMessage :
                    SkipLevelOkButtonClicked();
                    break;
                case GameScreens.onShowAchievements :
                    AchievementsOkButtonClicked();
                    break;
                case GameScreens.onMainMenu :
                    // On the main menu, Escape records "Quit" as PluginManager's message state and
                    // raises a native Yes/No exit alert.
                    PluginManager.etceteraMessageState = "Quit";
                    EtceteraAndroid.showAlert("Exit the Game?"," ","Yes","No");
                    break;
                case GameScreens.onLevelSelectionSlides :
                    BackButtonClicked();
                    break;
                case GameScreens.onStore :
                    BackButtonClicked();
                    break;
                case GameScreens.onOptions :
                    BackButtonClicked();
                    break;
                case GameScreens.onAchievements :
                    BackButtonClicked();
                    break;
            }
        }
        
        // Exponential ease: each frame closes 1.5 * deltaTime of the gap. At 60 fps, going from
        // volume 0 toward a target of 1, the first step is 0.025.
        mainMenuMusic.volume += (mainMenuMusicTargetVolume - mainMenuMusic.volume) * Time.deltaTime * 1.5f;
        // Rebuilds the slide strip when the resolution changes. With the anchors 800 apart, the
        // slides sit at x = 800, 1600, 2400 and so on.
        if (Screen.width != prevWidth || Screen.height != prevHeight)
        {
            prevWidth = Screen.width;
            prevHeight = Screen.height;
            
            screenWidth = rightAnchor.transform.localPosition.x - leftAnchor.transform.localPosition.x;
            for (i = 0; i < slides.Length; i++)
            {
                slides[i].transform.localPosition = new Vector3((i + 1) * screenWidth, slides[i].transform.localPosition.y, slides[i].transform.localPosition.z);
            }
        }

		// Only the slide at index currentSlide - 1 stays active; currentSlide 0 deactivates them
		// all.
		if (prevCurrentSlide != currentSlide)
		{
			prevCurrentSlide = currentSlide;
			for (i = 0; i < slides.Length; i++)
			{
						if ((currentSlide-1) == i)
						{
							NGUITools.SetActive(slides[i],true);
						}
						else
						{
								NGUITools.SetActive(slides[i],false);
						}
			}
		}

        switch (currentGameScreen)
        {
            case GameScreens.onGame:
                TutorialManagement();
                // Any brake input during the level clears the no-brakes record.
                if (noBrakesUsed && InputManager.brake > 0)
                {
                    noBrakesUsed = false;
                }

                // Remaining time rounded to whole seconds: 125.4 gives 125, which splits into 2
                // minutes and 5 seconds and is shown as 2:05.
                int totalseconds = Mathf.RoundToInt(playTime);
                int minutes = totalseconds / 60;
                int seconds = totalseconds % 60;

                // Below 8 seconds the warning loops and rises in pitch: at 7 s it is 0.85 + 0.019
                // * 1 = 0.869, and at 0 s it is 1.002. The shake is applied to timerShakeReference
                // and copied to the icon's local rotation.
                if (totalseconds < 8)
                {
                    if (!lowTimeSound.isPlaying)
                    {
                        lowTimeSound.Play();
                        lowTimeSound.loop = true;
                    }
                    lowTimeSound.pitch = 0.85f + 0.019f * (8 - totalseconds);
                    iTween.ShakeRotation(timerShakeReference, iTween.Hash("amount", new Vector3(0, 0, 15), "time", 1f, "islocal", true));
                    timerIcon.transform.localRotation = timerShakeReference.transform.rotation;
                }

                // The label is rebuilt only when the displayed time changes; seconds under 10 get
                // a leading zero.
                if (minutes != prevMinutes || seconds != prevSeconds)
                {
                    prevMinutes = minutes;
                    prevSeconds = seconds;

                    if (seconds < 10)
                    {
                        timerLabel.text = minutes + ":0" + seconds;
                    }
                    else
                    {
                        timerLabel.text = minutes + ":" + seconds;
                    }
                }
                
                // The window is 0.5 s wide around each star time (with threeStarTime 40, remaining
                // times 39.75 to 40.25), so the crossing frame lands inside it unless a single
                // frame lasts longer than that.
                if (Mathf.Abs(playTime - levelData.threeStarTime) < 0.25f || Mathf.Abs(playTime - levelData.twoStarTime) < 0.25f)
                {
                    //For first time, HUD stars are not initialized to three start. So, this check updates the initial value. Rest of the time it excutes this function when stars are missed
                    UpdateHUDStars();
                }


                // Parking is checked before the failure cases, so a frame that both parks and
                // collides counts as parked. Clearing vehicleParked makes each park count once.
                // Each parked spot is hidden and the next is shown, and passing the last spot
                // completes the level.
                if (vehicles[currentVehicle].vehicleParked)
                {
                    levelData.parkingSpots[currentParkingSpot].ToggleParkingSpot(false);
                    vehicles[currentVehicle].vehicleParked = false;
                    currentParkingSpot++;

                    if (currentParkingSpot < levelData.parkingSpots.Length)
                    {
                        levelData.parkingSpots[currentParkingSpot].ToggleParkingSpot(true);
                    }
                    else
                    {
                        LevelComplete();
                    }
                }
                else if (vehicles[currentVehicle].vehicleCollided)
                {
                    LevelFailed("Dented");
                }
                else if (playTime < 0)
                {
                    LevelFailed("OutOfTime");
                }
				else if (vehicles[currentVehicle].lostTheBall)
				{
					LevelFailed("LostIt");
				}
                break;
            case GameScreens.onGamePause:
                break;
            case GameScreens.onGameFailed:
                break;
            case GameScreens.onGameCompleted:
                // Pulses the rate and disable-ads buttons between scale 1 and 1.2 while the
                // completed screen is up.
                if (rateUsButton != null && rateUsButton.activeInHierarchy)
                {
                    rateUsButton.transform.localScale = Vector3.one * (1 + Mathf.PingPong(Time.time * 1.5f, 0.2f));
                }
                if (disableAdsButton != null && disableAdsButton.activeInHierarchy)
                {
                    disableAdsButton.transform.localScale = Vector3.one * (1 + Mathf.PingPong(Time.time * 1.5f, 0.2f));
                }
                break;
            case GameScreens.onLevelSelectionSlides:
                // A holder x of -currentSlide * screenWidth cancels the currentSlide * screenWidth
                // offset of slide currentSlide - 1, which centres that slide.
                slidesHolder.transform.localPosition = new Vector3(-currentSlide * screenWidth, 0, 0);
                // Swipe detection: a release more than swipeDetectionThreshold to the right of the
                // press goes to the previous slide, one that far to the left goes to the next, and
                // shorter drags do nothing.
                if (Input.GetButtonDown("Fire1"))
                {
                    touchStartPosition = Input.mousePosition;
                    touchStarted = true;
                }
                if (touchStarted && Input.GetButtonUp("Fire1"))
                {
                    touchStarted = false;
                    Vector3 touchEndPosition = Input.mousePosition;
                    if (touchEndPosition.x - touchStartPosition.x > swipeDetectionThreshold)
                    {
                        LeftArrowButtonClicked();
                    }
                    else if (touchStartPosition.x - touchEndPosition.x > swipeDetectionThreshold)
                    {
                        RightArrowButtonClicked();
                    }
                }

                // Keeps the pending skip countdown on its level button up to date while the button
                // is visible.
                if ((LevelButton.skippingLevelButton != null) && (LevelButton.skippingLevelButton.gameObject.activeInHierarchy))
                {
                    LevelButton.skippingLevelButton.UpdateSkipTimeAndDisplay();
                }
                break;
            case GameScreens.onShowSkipLevelMessage:
                // Time left = stored start time + skip interval - now. With a 10-minute interval
                // and a start 3 minutes ago, 07:00 remains.
                TimeSpan t = DateTime.Parse(PlayerPrefs.GetString("SkipLevelStartTime")).AddSeconds(skipIntervalMinutes * 60 + skipIntervalSeconds).Subtract(DateTime.Now);
                // When the seconds part of the remaining time is negative, the pending level is
                // unlocked, the pending markers are reset to -1 and the player returns to level
                // selection.
                if (t.Seconds < 0)
                {
                    PlayerPrefs.SetInt("C" + PlayerPrefs.GetInt("SkipLevelChapterNumber") + "L" + PlayerPrefs.GetInt("SkipLevelLevelNumber") + "Unlocked", 1);
                    PlayerPrefs.SetInt("SkipLevelLevelNumber", -1);
                    PlayerPrefs.SetInt("SkipLevelChapterNumber", -1);
                    PlayerPrefs.Save();

                    SkipLevelOkButtonClicked();
                }
                else
                {
                    // Shown as MM:SS, two digits each.
                    skipLevelTime.text = t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
                }
                break;
        }
        
        // The popup shows the head of the queue. While its name matches the label, the popup grows
        // toward scale 1. Otherwise the old popup shrinks and hides, and the next frame
        // reactivates it at scale 0.1 with the head's texts.
        if (showAchievements)
        {
            if (unlockedNowAchievements.Count > 0)
            {
                if (unlockedNowAchievements[0].achievementName.text.Equals(achievementName.text))
                {
                    // Each frame closes 10 * deltaTime of the gap, about a sixth of it at 60 fps.
                    showAchievementsHolder.transform.localScale += (Vector3.one - showAchievementsHolder.transform.localScale) * Time.deltaTime * 10;
                }
                else
                {
                    if (showAchievementsHolder.activeInHierarchy)
                    {
                        showAchievementsHolder.transform.localScale += (Vector3.zero - showAchievementsHolder.transform.localScale) * Time.deltaTime * 10;
                        if (showAchievementsHolder.transform.localScale.x < 0.1f)
                        {
                            NGUITools.SetActive(showAchievementsHolder, false);
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(showAchievementsHolder, true);
                        showAchievementsHolder.transform.localScale = Vector3.one * .1f;
                        achievementName.text = unlockedNowAchievements[0].achievementName.text;
                        achievementDesc.text = unlockedNowAchievements[0].achievementDescription.text;
                    }
                }
            }
            else
            {
                // Once the queue is empty, the popup shrinks away, then the screen saved before
                // the popup is restored and redrawn.
                if (showAchievementsHolder.activeInHierarchy)
                {
                    showAchievementsHolder.transform.localScale += (Vector3.zero - showAchievementsHolder.transform.localScale) * Time.deltaTime * 10;
                    if (showAchievementsHolder.transform.localScale.x < 0.1f)
                    {
                        NGUITools.SetActive(showAchievementsHolder, false);
                        showAchievements = false;
                        currentGameScreen = preAchievementGameScreen;
                        UpdateGameScreen();
                    }
                }
            }
        }
        // distanceTravelled is this frame's displacement projected on the vehicle's forward axis,
        // so driving in reverse gives a negative value.
        if (isLowEndDevice)
        {
            vehicleDisplacement = vehicles[currentVehicle].lookAtTransform.position - vehiclePrevPosition;
            distanceTravelled = Vector3.Dot(vehicleDisplacement, vehicles[currentVehicle].lookAtTransform.forward);
            vehiclePrevPosition = vehicles[currentVehicle].lookAtTransform.position;
        }
    }

    /// <summary>
    /// Called on every onGame frame. On the tutorial levels (chapter 1 levels 1 and 2, level 1 of
    /// chapters 3 and 4, chapter 3 level 5), each step shows only the HUD parts for tutorialCount's
    /// step plus tutBG and the hint, and the last step restores the full HUD. Other levels get the
    /// full HUD every frame, except chapter 1 level 3, which only matches the steering wheel to the
    /// control mode.
    /// </summary>
    void TutorialManagement()
    {
        if (levelNumber == 1 && chapterNumber == 1)
        {
            // Steps 0 to 4 of chapter 1 level 1 go through gas, brake, reverse, forward and
            // parking; step 5 ends the tutorial.
            if (tutorialCount == 0)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[0];
                tutorialContinueText.text = tutContinueText[0];
            }
            else if (tutorialCount == 1)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[1];
                tutorialContinueText.text = tutContinueText[1];
            }
            else if (tutorialCount == 2)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[2];
                tutorialText.text = tutText[2];
                tutorialContinueText.text = tutContinueText[2];
            }
            else if (tutorialCount == 3)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[2];
                tutorialText.text = tutText[3];
                tutorialContinueText.text = tutContinueText[3];
            }
            else if (tutorialCount == 4)
            {

                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[4];
                tutorialContinueText.text = tutContinueText[4];
            }
            else if (tutorialCount == 5)
            {
                playingTutorial = false;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, true);
                TutorialGOToggle(tutPauseButton, true);
                TutorialGOToggle(tutBG, false);

                TutorialGOToggle(tutorialHolder, false);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                // Reapplies the stored control mode to steeringHolder once the tutorial ends.
                UpdateSteering();
            }
        }
        else if (levelNumber == 2 && chapterNumber == 1)
        {
            if (tutorialCount == 0)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[1];
                // Step 0 explains either the touch wheel or tilt steering, depending on the stored
                // control mode.
                if (PlayerPrefs.GetString("ControlMode") == "TouchControl")
                {
                    tutorialText.text = tutText[5];
                    tutorialContinueText.text = tutContinueText[5];
                    TutorialGOToggle(tutSteering, true);
                }
                else
                {
                    tutorialText.text = tutText[11];
                    tutorialContinueText.text = tutContinueText[11];
                    TutorialGOToggle(tutSteering, false);
                }
            }
            else if (tutorialCount == 1)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[3];
                tutorialText.text = tutText[6];
                tutorialContinueText.text = tutContinueText[6];
            }
            else if (tutorialCount == 2)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[3];
                tutorialText.text = tutText[7];
                tutorialContinueText.text = tutContinueText[7];
            }
            else if (tutorialCount == 3)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[8];
                tutorialContinueText.text = tutContinueText[8];
            }
            else if (tutorialCount == 4)
            {
                playingTutorial = false;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, true);
                TutorialGOToggle(tutPauseButton, true);
                TutorialGOToggle(tutBG, false);

                TutorialGOToggle(tutorialHolder, false);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                if (PlayerPrefs.GetString("ControlMode") == "TouchControl")
                {
                    TutorialGOToggle(tutSteering, true);
                }
                else
                {
                    TutorialGOToggle(tutSteering, false);
                }
            }
        }
        else if (levelNumber == 1 && chapterNumber == 3)
        {
            if (tutorialCount == 0)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[9];
                tutorialContinueText.text = tutContinueText[9];
            }
            else if (tutorialCount == 1)
            {
                playingTutorial = false;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutSteering, true);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, true);
                TutorialGOToggle(tutPauseButton, true);
                TutorialGOToggle(tutBG, false);

                TutorialGOToggle(tutorialHolder, false);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
            }
        }
        else if (levelNumber == 1 && chapterNumber == 4)
        {
            if (tutorialCount == 0)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[10];
                tutorialContinueText.text = tutContinueText[10];
            }
            else if (tutorialCount == 1)
            {
                playingTutorial = false;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutSteering, true);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, true);
                TutorialGOToggle(tutPauseButton, true);
                TutorialGOToggle(tutBG, false);

                TutorialGOToggle(tutorialHolder, false);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
            }
        }
        else if (levelNumber == 5 && chapterNumber == 3)
        {
            if (tutorialCount == 0)
            {
                playingTutorial = true;
                TutorialGOToggle(tutHudCamera, false);
                TutorialGOToggle(tutSteering, false);
                TutorialGOToggle(tutGasPedal, false);
                TutorialGOToggle(tutBrakePedal, false);
                TutorialGOToggle(tutGearBox, false);
                TutorialGOToggle(tutTimer, false);
                TutorialGOToggle(tutPauseButton, false);
                TutorialGOToggle(tutBG, true);

                TutorialGOToggle(tutorialHolder, true);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
                tutorialText.text = tutText[12];
                // Reuses continue text 10, the tap prompt.
                tutorialContinueText.text = tutContinueText[10];
            }
            else if (tutorialCount == 1)
            {
                playingTutorial = false;
                TutorialGOToggle(tutHudCamera, true);
                TutorialGOToggle(tutSteering, true);
                TutorialGOToggle(tutGasPedal, true);
                TutorialGOToggle(tutBrakePedal, true);
                TutorialGOToggle(tutGearBox, true);
                TutorialGOToggle(tutTimer, true);
                TutorialGOToggle(tutPauseButton, true);
                TutorialGOToggle(tutBG, false);

                TutorialGOToggle(tutorialHolder, false);
                tutorialHolder.transform.localPosition = tutHolderPositions[0];
            }
        }
        else if (levelNumber == 3 && chapterNumber == 1)
        {
            // This level has no tutorial steps; the steering wheel is shown only for touch
            // control.
            if (InputManager.isTiltControl)
            {
                TutorialGOToggle(tutSteering, false);
            }
            else
            {
                TutorialGOToggle(tutSteering, true);
            }
        }
        else
        {
            playingTutorial = false;
            TutorialGOToggle(tutHudCamera, true);
            TutorialGOToggle(tutSteering, true);
            TutorialGOToggle(tutGasPedal, true);
            TutorialGOToggle(tutBrakePedal, true);
            TutorialGOToggle(tutGearBox, true);
            TutorialGOToggle(tutTimer, true);
            TutorialGOToggle(tutPauseButton, true);
            TutorialGOToggle(tutBG, false);
        }

        //Manage all tutorial inputs from a central location so that a user cannot skip a step in the middle
        if (playingTutorial)
        {
            // A tap advances whichever step waits for id 1005, 1010, 1011 or 1012.
            // TutorialCountIncrement ignores ids that do not match the current level and step.
            if (Input.GetMouseButtonUp(0))
            {
                TutorialCountIncrement(1005);
                TutorialCountIncrement(1010);
                TutorialCountIncrement(1011);
                TutorialCountIncrement(1012);
            }
            if (Input.GetMouseButtonDown(0))
            {
                // A press, rather than a release, advances the step that waits for id 1009.
                TutorialCountIncrement(1009);
            }
        }
    }

    /// <summary>
    /// Advances tutorialCount by one only when tutId is the id the current level expects at its
    /// current step; any other id is ignored. The checks are separate ifs, but in chapter 1 level 1
    /// every step expects a different id, so one call moves at most one step there.
    /// </summary>
    public void TutorialCountIncrement(int tutId)
    {
        if (levelNumber == 1 && chapterNumber == 1)
        {
            if (tutorialCount == 0 && tutId == 1001)
            {
                tutorialCount = 1;
            }
            if (tutorialCount == 1 && tutId == 1002)
            {
                tutorialCount = 2;
            }
            if (tutorialCount == 2 && tutId == 1003)
            {
                tutorialCount = 3;
            }
            if (tutorialCount == 3 && tutId == 1004)
            {
                tutorialCount = 4;
            }
            if (tutorialCount == 4 && tutId == 1005)
            {
                tutorialCount = 5;
            }
        }
        else if (levelNumber == 2 && chapterNumber == 1)
        {
            if (tutorialCount == 0 && tutId == 1006)
            {
                tutorialCount = 1;
                // Leaving the steering step recentres the wheel.
                DrivingWheel.drivinvgWheel.ResetWheel();
            }
            if (tutorialCount == 1 && tutId == Tutorials.tutCameraButton)
            {
                tutorialCount = 2;
            }
            if (tutorialCount == 2 && tutId == 1008)
            {
                tutorialCount = 3;
                // Leaving the look-around step sets camera mode 2.
                CameraControl.cameraControl.UpdateCamMode(2);
            }
            if (tutorialCount == 3 && tutId == 1009)
            {
                tutorialCount = 4;
            }
        }
        else if (levelNumber == 1 && chapterNumber == 3)
        {
            if (tutorialCount == 0 && tutId == 1010)
            {
                tutorialCount = 1;
            }
        }
        else if (levelNumber == 1 && chapterNumber == 4)
        {
            if (tutorialCount == 0 && tutId == 1011)
            {
                tutorialCount = 1;
            }
        }
        else if (levelNumber == 5 && chapterNumber == 3)
        {
            if ( tutorialCount == 0 && tutId == 1012)
            {
                tutorialCount = 1;
            }
        }
    }

    /// <summary>
    /// Calls SetActive only when the active state would change, because TutorialManagement calls
    /// this for every HUD part on every frame.
    /// </summary>
    void TutorialGOToggle(GameObject GO, bool state)
    {
        if ((state && !GO.activeInHierarchy) || (!state && GO.activeInHierarchy))
        {
            NGUITools.SetActive(GO, state);
        }
    }
    
    /// <summary>
    /// Backgrounding the app during play goes through PauseButtonClicked, so its cooldown and
    /// pause-button check apply here too.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (currentGameScreen == GameScreens.onGame && pauseStatus)
        {
            PauseButtonClicked();
        }
    }
    
    /// <summary>
    /// Activates only the current vehicle's root object, control and sounds, deactivates all the
    /// others, then points the camera at the current vehicle.
    /// </summary>
    void UpdateVehicleControl()
    {
        for (int i = 0; i < vehicles.Length; i++)
        {
            if (i == currentVehicle)
            {
                vehicles[i].vehicleControlEnabled = true;
                vehicles[i].ToggleSounds(true);
                NGUITools.SetActive(vehicles[i].transform.root.gameObject, true);
            }
            else
            {
                vehicles[i].vehicleControlEnabled = false;
                vehicles[i].ToggleSounds(false);
                NGUITools.SetActive(vehicles[i].transform.root.gameObject, false);
            }
        }
        cameraControl.UpdateFollowTransform(vehicles[currentVehicle]);
    }

    void ToggleVehciles(bool state)
    {
        for (int i = 0; i < vehicles.Length; i++)
        {
            NGUITools.SetActive(vehicles[i].transform.root.gameObject, state);
        }
    }
    
    /// <summary>
    /// Shows the banner on the selection, pause, failed, completed and quit-confirmation screens
    /// and hides it on every other screen. Does nothing when there is no PluginManager.
    /// </summary>
    public void UpdateBannerAd()
    {
        switch (currentGameScreen)
        {
            case GameScreens.onLevelSelectionSlides:
            case GameScreens.onGamePause:
            case GameScreens.onGameFailed:
            case GameScreens.onGameCompleted:
            case GameScreens.onQuitConfirmation:
                if (PluginManager.manager)
                {
                    PluginManager.manager.ToggleBannerAd(true);
                }
                break;
            case GameScreens.onMainMenu:
            case GameScreens.onStore:
            case GameScreens.onOptions:
            case GameScreens.onAchievements:
            case GameScreens.onShowParkingSpot:
            case GameScreens.onGame:
            case GameScreens.onShowAchievements:
            case GameScreens.onShowSkipLevelMessage:
            case GameScreens.onAdvert:
                if (PluginManager.manager)
                {
                    PluginManager.manager.ToggleBannerAd(false);
                }
                break;
        }
    }
    
    /// <summary>
    /// Redraws the UI for currentGameScreen in three passes. First the main-menu buttons are placed
    /// by screen group, then the new screen's panels move in, and finally, only when the screen
    /// differs from previousGameScreen, the old screen's panels move out and previousGameScreen
    /// catches up. Calling it again for the same screen therefore hides nothing.
    /// </summary>
    public void UpdateGameScreen()
    {
        UpdateBannerAd();
        // Reset to 0 here; the switch then sets 1 for the menu screens.
        mainMenuMusicTargetVolume = 0f;
        switch (currentGameScreen)
        {
            case GameScreens.onShowParkingSpot:
            case GameScreens.onGame :
            case GameScreens.onGamePause :
            case GameScreens.onGameFailed :
            case GameScreens.onGameCompleted :
            case GameScreens.onQuitConfirmation :
            case GameScreens.onShowAchievements :
            case GameScreens.onShowSkipLevelMessage :
            case GameScreens.onAdvert:
                mainMenuMusicTargetVolume = 0f;
                break;
            case GameScreens.onMainMenu :
            case GameScreens.onLevelSelectionSlides :
            case GameScreens.onStore :
            case GameScreens.onOptions :
            case GameScreens.onAchievements :
                mainMenuMusicTargetVolume = 1f;
                break;
        }
        
        transparentBG.enabled = !(currentGameScreen == GameScreens.onGame || currentGameScreen == GameScreens.onShowParkingSpot);
        switch (currentGameScreen)
        {
            case GameScreens.onLevelSelectionSlides :
            case GameScreens.onStore :
            case GameScreens.onOptions :
            case GameScreens.onAchievements :
                TweenObject(parkButton, parkButtonOffPos, false);
                TweenObject(storeButton, storeButtonOffPos, false);
                TweenObject(achievementsButton, achivementsButtonOffPos, false);
                TweenObject(optionsButton, optionsButtonOffPos, false);
                TweenObject(backButton, backButtonOnPos, true);
                TweenObject(shareButtons, shareButtonsOffPos, false);
                TweenObject(title, titleOffPos, false);
                // Menu screens mute the current vehicle's sounds.
                vehicles[currentVehicle].ToggleSounds(false);
                break;
            case GameScreens.onMainMenu:
                TweenObject(parkButton, parkButtonOnPos, true);
                TweenObject(storeButton, storeButtonOnPos, true);
                TweenObject(achievementsButton, achivementsButtonOnPos, true);
                TweenObject(optionsButton, optionsButtonOnPos, true);
                TweenObject(backButton, backButtonOffPos, false);
                TweenObject(shareButtons, shareButtonsOnPos, true);
                TweenObject(title, titleOnPos, true);
                vehicles[currentVehicle].ToggleSounds(false);
                break;
            case GameScreens.onShowParkingSpot:
            case GameScreens.onGame:
            case GameScreens.onGamePause:
            case GameScreens.onGameFailed:
            case GameScreens.onGameCompleted:
            case GameScreens.onAdvert:
                TweenObject(parkButton, parkButtonOffPos, false);
                TweenObject(storeButton, storeButtonOffPos, false);
                TweenObject(achievementsButton, achivementsButtonOffPos, false);
                TweenObject(optionsButton, optionsButtonOffPos, false);
                TweenObject(backButton, backButtonOffPos, false);
                TweenObject(shareButtons, shareButtonsOffPos, false);
                TweenObject(title, titleOffPos, false);
                break;
        }

        switch (currentGameScreen)
        {
            case GameScreens.onLevelSelectionSlides :
                TweenObject(backButton, backButtonOnPos, true);
                ToggleVehciles(true);
                break;
            case GameScreens.onAchievements :
                achievementsManager.DisplayAchievementToggle(true);
                break;
            case GameScreens.onStore :
                TweenObject(storeHolder, storeOnPos, true);
                break;
            case GameScreens.onOptions :
                TweenObject(optionsHolder, optionsOnPos, true);
				TweenObject(soundButton, soundButtonOnPos, true);
                UpdateTiltCheckMarks();
                break;
            case GameScreens.onMainMenu:
                break;
            case GameScreens.onGame :
                TweenObject(leftItemsHolder, leftItemsOnPos, true);
                TweenObject(rightItemsHolder, rightItemsOnPos, true);
                break;
            case GameScreens.onGamePause :
                TweenObject(soundButton, soundButtonOnPos, true);
                TweenObject(gameMenuHolder, gameMenuOnPos, true);
                break;
            case GameScreens.onGameFailed :
                TweenObject(gameMenuHolder, gameMenuOnPos, true);
                break;
            case GameScreens.onGameCompleted :
                TweenObject(gameMenuHolder, gameMenuOnPos, true);
                TweenObject(shareButtons, shareButtonsOnPos, true);
                // The rate button appears for any level above 5 or any chapter after the first.
                // The disable-ads button appears unless the DisableAds flag is 1.
                NGUITools.SetActive(rateUsButton, levelNumber >5 || chapterNumber>1);
                NGUITools.SetActive(disableAdsButton, PlayerPrefs.GetInt("DisableAds") != 1);
                NGUITools.SetActive(gameMenuStarsHolder, true);
                // The buttons move down 150 to make room for the stars; the onGameCompleted exit
                // case moves them back to 0.
                gameMenuButtonsHolder.transform.localPosition = new Vector3(0f, -150f, 0f);
                break;
            case GameScreens.onShowSkipLevelMessage:
                TweenObject(skipLevelHolder, skipLevelOnPos, true);
                break;
            case GameScreens.onAdvert:
                NGUITools.SetActive(advertHolder, true);
                break;
        }

        if (currentGameScreen != previousGameScreen)
        {
            switch (previousGameScreen)
            {
                case GameScreens.onLevelSelectionSlides:
                    break;
                case GameScreens.onAchievements :
                    achievementsManager.DisplayAchievementToggle(false);
                    break;
                case GameScreens.onStore :
                    TweenObject(storeHolder, storeOffPos, false);
                    break;
                case GameScreens.onOptions :
                    TweenObject(optionsHolder, optionsOffPos, false);
					TweenObject(soundButton, soundButtonOffPos, false);
                    break;
                case GameScreens.onMainMenu:
                    break;
                case GameScreens.onGame :
                    TweenObject(leftItemsHolder, leftItemsOffPos, false);
                    TweenObject(rightItemsHolder, rightItemsOffPos, false);
                    break;
                case GameScreens.onGamePause :
                    TweenObject(soundButton, soundButtonOffPos, false);
                    TweenObject(gameMenuHolder, gameMenuOffPos, false);
                    break;
                case GameScreens.onGameFailed :
                    TweenObject(gameMenuHolder, gameMenuOffPos, false);
                    break;
                case GameScreens.onGameCompleted :
                    TweenObject(gameMenuHolder, gameMenuOffPos, false);
                    TweenObject(shareButtons, shareButtonsOffPos, false);
                    NGUITools.SetActive(gameMenuStarsHolder, false);
                    NGUITools.SetActive(rateUsButton, false);
                    NGUITools.SetActive(disableAdsButton, false);
                    gameMenuButtonsHolder.transform.localPosition = new Vector3(0f, 0f, 0f);
                    break;
                case GameScreens.onShowSkipLevelMessage:
                    TweenObject(skipLevelHolder, skipLevelOffPos, false);
                    break;
                case GameScreens.onAdvert:
                    NGUITools.SetActive(advertHolder, false);
                    break;
            }
            // Done last, so the next call can tell a new screen from a repeated one.
            previousGameScreen = currentGameScreen;
        }
    }

    /// <summary>
    /// Ends a level in success. It stores the stars, best-star record, next unlock, distance and
    /// counters, checks achievements, and switches to onGameCompleted, or first to the popup when
    /// achievements were unlocked.
    /// </summary>
    void LevelComplete()
    {
        if (lowTimeSound.isPlaying)
        {
            // Ending the loop lets the warning finish its current play instead of cutting it off.
            lowTimeSound.loop = false;
        }
        currentGameScreen = GameScreens.onGameCompleted;
        gameMenuHeading.text = "Great Parking!";
        resumeButtonLabel.text = "Next Level";

        levelCompleteSound.Play();

        // Stars come from remaining time and dents. With threeStarTime 40 and twoStarTime 20: 45 s
        // left and no dent gives 3; 45 s with one dent, or 30 s with at most one dent, gives 2; 10
        // s left or two dents gives 1.
        int starCount = 1;
        if ((playTime > levelData.threeStarTime) && (vehicleCollisions == 0))
        {
            starCount = 3;
        }
        else if ((playTime > levelData.twoStarTime) && (vehicleCollisions < 2) || (playTime > levelData.threeStarTime) && (vehicleCollisions==1))
        {
            starCount = 2;
        }

        UpdateStars(starCount);

        // Only an improvement overwrites the saved star count; a missing key reads 0.
        if (starCount > PlayerPrefs.GetInt("C" + chapterNumber + "L" + levelNumber + "StarCount"))
        {
            PlayerPrefs.SetInt("C" + chapterNumber + "L" + levelNumber + "StarCount", starCount);
        }

        // Finishing level 12 unlocks level 1 of the next chapter instead.
        if (levelNumber < 12)
        {
            PlayerPrefs.SetInt("C" + chapterNumber + "L" + (levelNumber + 1) + "Unlocked", 1);
        }
        else
        {
            PlayerPrefs.SetInt("C" + (chapterNumber + 1) + "L1Unlocked", 1);
        }

        // Adds this run's distance to the stored total, kept as a rounded integer.
        float totalDistance = vehicles[currentVehicle].GetDistanceTravelled() + PlayerPrefs.GetInt("DistanceTravelled");
        PlayerPrefs.SetInt("DistanceTravelled", Mathf.RoundToInt(totalDistance));

        if (noBrakesUsed)
        {
            PlayerPrefs.SetInt("C" + chapterNumber + "L" + levelNumber + "FinishedWitoutBrakes", 1);
        }
        PlayerPrefs.SetInt("ParkingsMade", 1 + PlayerPrefs.GetInt("ParkingsMade"));
        PlayerPrefs.Save();

        achievementsManager.UpdateAchievements(true);

        // The popup screen comes first; Update restores onGameCompleted once the queue is empty.
        if (AchievementsHolder.unlockedNowAchievements.Count > 0)
        {
            showAchievements = true;
            unlockedNowAchievements = AchievementsHolder.unlockedNowAchievements;
            preAchievementGameScreen = currentGameScreen;
            currentGameScreen = GameScreens.onShowAchievements;
        }

        UpdateGameScreen();
        if (PluginManager.manager)
        {
            PluginManager.manager.ShowInterstitialAd();
        }
        // Refreshes the finished level's button and the one just unlocked. Chapter 1 level 3
        // updates buttons 2 and 3, and chapter 2 level 12 updates 23 and 24; after chapter 4 level
        // 12 only button 47 is refreshed.
        UpdateLevelButtons((chapterNumber - 1) * 12 + levelNumber - 1);
        if (levelNumber < 12)
        {
            UpdateLevelButtons((chapterNumber - 1) * 12 + levelNumber);
        }
        else
        {
            if (chapterNumber < 4)
            {
                UpdateLevelButtons(chapterNumber * 12);
            }
        }

         AddGALog("Level Complete " , levelNumber);
    }

    /// <summary>
    /// Sets the end-of-level stars; a count outside 1 to 3 leaves them unchanged.
    /// </summary>
    void UpdateStars(int starCount)
    {
        if (starCount == 3)
        {
            star1.spriteName = starString;
            star2.spriteName = starString;
            star3.spriteName = starString;
        }
        else if (starCount == 2)
        {
            star1.spriteName = starString;
            star2.spriteName = starString;
            star3.spriteName = emptyStarString;
        }
        else if (starCount == 1)
        {
            star1.spriteName = starString;
            star2.spriteName = emptyStarString;
            star3.spriteName = emptyStarString;
        }
    }

    /// <summary>
    /// Applies the same thresholds as LevelComplete to the current remaining time and dents, so the
    /// HUD shows the stars the player would get by finishing now.
    /// </summary>
    void UpdateHUDStars()
    {
        if ((playTime > levelData.threeStarTime) && (vehicleCollisions == 0))
        {
            hUDStar1.spriteName = starString;
            hUDStar2.spriteName = starString;
            hUDStar3.spriteName = starString;
        }
        else if ((playTime > levelData.twoStarTime) && (vehicleCollisions<2) || ((playTime > levelData.threeStarTime) && (vehicleCollisions == 1)))
        {
            hUDStar1.spriteName = starString;
            hUDStar2.spriteName = starString;
            hUDStar3.spriteName = emptyStarString;
        }
        else
        {
            hUDStar1.spriteName = starString;
            hUDStar2.spriteName = emptyStarString;
            hUDStar3.spriteName = emptyStarString;
        }
    }

    /// <summary>
    /// Stores the dent count, fills the dent icons from dent3 toward dent1, punches the newest one
    /// regardless of timescale, and refreshes the HUD stars. Counts above 3 only store the count
    /// and refresh the stars.
    /// </summary>
    public void UpdateHUDLives(int collisions)
    {
        vehicleCollisions = collisions;
        if (collisions == 0)
        {
            dent1.spriteName = noDentString;
            dent2.spriteName = noDentString;
            dent3.spriteName = noDentString;
        }
        else if (collisions == 1)
        {
            dent1.spriteName = noDentString;
            dent2.spriteName = noDentString;
            dent3.spriteName = dentString;
            iTween.PunchScale(dent3.gameObject, iTween.Hash("amount", new Vector3(0.8f, 0.8f, 0.8f), "time", tweenTime, "islocal", true, "ignoretimescale", true));
        }
        else if (collisions == 2)
        {
            dent1.spriteName = noDentString;
            dent2.spriteName = dentString;
            dent3.spriteName = dentString;
            iTween.PunchScale(dent2.gameObject, iTween.Hash("amount", new Vector3(0.8f, 0.8f, 0.8f), "time", tweenTime, "islocal", true, "ignoretimescale", true));
        }
        else if (collisions == 3)
        {
            dent1.spriteName = dentString;
            dent2.spriteName = dentString;
            dent3.spriteName = dentString;
            iTween.PunchScale(dent1.gameObject, iTween.Hash("amount", new Vector3(0.8f, 0.8f, 0.8f), "time", tweenTime, "islocal", true, "ignoretimescale", true));
        }
        UpdateHUDStars();
    }
    
    /// <summary>
    /// Ends a level in failure. It hides the active spot, sets the heading from the reason, and
    /// labels the resume button Next Level when the following level is already unlocked, or Skip
    /// Level otherwise. It then stores distance and checks achievements.
    /// </summary>
    void LevelFailed(string reason)
    {
        if (lowTimeSound.isPlaying)
        {
            lowTimeSound.loop = false;
        }
        levelData.parkingSpots[currentParkingSpot].ToggleParkingSpot(false);
        currentGameScreen = GameScreens.onGameFailed;

        // An unknown reason leaves the previous heading in place.
        switch (reason)
        {
            case "OutOfTime":
                gameMenuHeading.text = "Ran out of Time!";
                break;
            case "Dented":
                gameMenuHeading.text = "Dented!";
                break;
			case "LostIt":
				gameMenuHeading.text = "Lost it!!";
				break;
		}


        if (levelNumber < 12)
        {
            if (PlayerPrefs.GetInt("C" + chapterNumber + "L" + (levelNumber + 1) + "Unlocked") == 1)
            {
                resumeButtonLabel.text = "Next Level";
            }
            else
            {
                resumeButtonLabel.text = "Skip Level";
            }
        }
        else
        {
            if (PlayerPrefs.GetInt("C" + (chapterNumber + 1) + "L1Unlocked") == 1)
            {
                resumeButtonLabel.text = "Next Level";
            }
            else
            {
                resumeButtonLabel.text = "Skip Level";
            }
        }


        float totalDistance = vehicles[currentVehicle].GetDistanceTravelled() + PlayerPrefs.GetInt("DistanceTravelled");
        PlayerPrefs.SetInt("DistanceTravelled", Mathf.RoundToInt(totalDistance));
        PlayerPrefs.Save();

        achievementsManager.UpdateAchievements(true);

        if (AchievementsHolder.unlockedNowAchievements.Count > 0)
        {
            showAchievements = true;
            unlockedNowAchievements = AchievementsHolder.unlockedNowAchievements;
            preAchievementGameScreen = currentGameScreen;
            currentGameScreen = GameScreens.onShowAchievements;
        }

        UpdateGameScreen();
        // From chapter 1 level 8 onward the interstitial alternates. The flag starts false, so the
        // first such failure shows none, the second shows one, and so on.
        if (levelNumber > 7 || chapterNumber>1)
        {
            if (levelFailInterstitialLoad && PluginManager.manager)
            {
                PluginManager.manager.ShowInterstitialAd();
            }
            levelFailInterstitialLoad = !levelFailInterstitialLoad;
        }
        AddGALog("Level Failed " + reason, levelNumber);
    }
    
    /// <summary>
    /// The button index is zero-based across all chapters, (chapter - 1) * 12 + level - 1. -1
    /// refreshes every button.
    /// </summary>
    void UpdateLevelButtons(int buttonIndex)
    {
        if (buttonIndex == -1)
        {
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i].UpdateButton();
            }
        }
        else
        {
            levelButtons[buttonIndex].UpdateButton();
        }
    }

    /// <summary>
    /// Slides a UI object to a local position over tweenTime, regardless of Time.timeScale. Moving
    /// in activates the object before the tween; moving out disables it through DisableObject when
    /// the tween completes. An object already at the target is left as it is, active or not.
    /// </summary>
    void TweenObject(GameObject go, Vector3 position, bool movingIn)
    {
        if (go.transform.localPosition != position)
        {
            if (movingIn)
            {
                NGUITools.SetActive(go, true);
                iTween.MoveTo(go, iTween.Hash("position", position, "time", tweenTime, "islocal", true, "ignoretimescale", true));
            }
            else
            {
                iTween.MoveTo(go, iTween.Hash("position", position, "time", tweenTime, "islocal", true, "ignoretimescale", true, "oncomplete", "DisableObject", "oncompletetarget", gameObject, "oncompleteparams", go));
            }
        }
    }

    /// <summary>
    /// iTween calls this by name when an outgoing tween completes, passing the moved object.
    /// </summary>
    public void DisableObject(GameObject go)
    {
        NGUITools.SetActive(go, false);
    }

    /// <summary>
    /// Opens level selection on the slide after the current one, clamped to 1 to slides.Length (so
    /// slide 1 from the main menu), and follows the matching vehicle.
    /// </summary>
    void ParkButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onLevelSelectionSlides;
            currentSlide++;
            currentSlide = Mathf.Clamp(currentSlide, 1, slides.Length);
            UpdateArrows();

            currentVehicle = currentSlide - 1;
            cameraControl.UpdateFollowTransform(vehicles[Mathf.Max(0, currentVehicle)]);
            UpdateGameScreen();
        }
    }

    void StoreButttonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onStore;
            UpdateGameScreen();
        }
    }

    void OptionsButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onOptions;
            UpdateGameScreen();
        }
    }

    /// <summary>
    /// Stores the choice and applies it at once to the steering and the option check marks.
    /// </summary>
    void TouchControlsButtonClicked()
    {
        PlayerPrefs.SetString("ControlMode", "TouchControl");
        PlayerPrefs.Save();
        UpdateSteering();
        UpdateTiltCheckMarks();
    }

    /// <summary>
    /// Stores the choice and applies it at once to the steering and the option check marks.
    /// </summary>
    void TiltControlsButtonClicked()
    {
        PlayerPrefs.SetString("ControlMode", "TiltControl");
        PlayerPrefs.Save();
        UpdateSteering();
        UpdateTiltCheckMarks();
    }

    /// <summary>
    /// Any stored mode other than TouchControl, including none at all, counts as tilt.
    /// </summary>
    void UpdateTiltCheckMarks()
    {
        if (PlayerPrefs.GetString("ControlMode")=="TouchControl")
        {
            touchSettingCheckMark.enabled = true;
            tiltSettingCheckMark.enabled = false;
        }
        else
        {
            touchSettingCheckMark.enabled = false;
            tiltSettingCheckMark.enabled = true;
        }
    }

    /// <summary>
    /// Touch control shows the on-screen wheel. Any other stored mode hides it and switches
    /// InputManager to tilt.
    /// </summary>
    void UpdateSteering()
    {
        if (PlayerPrefs.GetString("ControlMode") == "TouchControl")
        {
            NGUITools.SetActive(steeringHolder, true);
            InputManager.isTiltControl = false;
        }
        else
        {
            NGUITools.SetActive(steeringHolder, false);
            InputManager.isTiltControl = true;
        }
    }

    /// <summary>
    /// With a button, it flips the stored flag first; with null, as from Start, it only applies the
    /// stored state. A missing flag reads 0, which mutes all audio.
    /// </summary>
    void SoundButtonClicked(GameObject button)
    {
        if (button)
        {
            if (PlayerPrefs.GetInt("SoundEnabled") == 1)
            {
                PlayerPrefs.SetInt("SoundEnabled", 0);
            }
            else
            {
                PlayerPrefs.SetInt("SoundEnabled", 1);
            }
            PlayerPrefs.Save();
        }
        if (PlayerPrefs.GetInt("SoundEnabled") == 1)
        {
            AudioListener.volume = 1;
            soundButtonSprite.spriteName = "sound";
        }
        else
        {
            AudioListener.volume = 0;
            soundButtonSprite.spriteName = "sound off";
        }
    }

    void AchievementsButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onAchievements;
            UpdateGameScreen();
        }
    }

    /// <summary>
    /// Returns to the main menu. currentSlide 0 deactivates every slide on the next Update, though
    /// the holder's position is only recomputed while on the selection screen.
    /// </summary>
    void BackButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            currentGameScreen = GameScreens.onMainMenu;
            lastButtonclickTime = Time.time;
            currentSlide = 0;
            UpdateGameScreen();
            UpdateArrows();

        }
    }

    /// <summary>
    /// Loads and starts a level. A LevelButton supplies the chapter and level, while null reloads
    /// the stored pair, as for restart and next level. The level is reset, the vehicle snapped to
    /// the start, the first spot shown with the camera zoomed on it, and the screen set to
    /// onShowParkingSpot; timer, tutorial, input and dents are reset.
    /// </summary>
    void LoadLevel(GameObject button)
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            tutorialCount = 0;
            gameMenuHeading.text = "Game Paused";
            lastButtonclickTime = Time.time;
            if (button)
            {
                LevelButton tempLevelButton = button.GetComponent<LevelButton>();
                levelNumber = tempLevelButton.levelNumber;
                chapterNumber = tempLevelButton.chapterNumber;
            }

            // Same index as for levels: chapter 2 level 3 gives 15. An index past the end of the
            // array enters onGame directly with 599 s and no level.
            if (((chapterNumber - 1) * 12 + (levelNumber - 1)) < levels.Length)
            {
                levelObject = levels[(chapterNumber - 1) * 12 + (levelNumber - 1)];
                NGUITools.SetActive(levelObject, true);

                levelData = levelObject.GetComponent<LevelData>();
                levelData.ResetLevelObjects();
                startPoint = levelData.startPoint;
                parkingSpots = levelData.parkingSpots;

                cameraControl.UpdateCamMode(levelData.defaultCamMode);
                vehicles[currentVehicle].SnapToPosition(startPoint);
                cameraControl.SnapToTargetPositoin();
                currentParkingSpot = 0;
                parkingSpots[currentParkingSpot].ToggleParkingSpot(true);
                float distance = Vector3.Distance(parkingSpots[currentParkingSpot].transform.position, startPoint.position);
                // Zoom grows with distance: 50 units gives 2.5, and 10 units clamps up to 1.5.
                // Chapter 1 levels 1 to 4 double it.
                float zoomValue = Mathf.Clamp(distance / 20, 1.5f, 4f);
                if (levelNumber < 5 && chapterNumber == 1)
                {
                    zoomValue *= 2f;
                }
                cameraControl.ShowParkingLot(parkingSpots[currentParkingSpot].transform, zoomValue);
                playTime = levelData.levelTime;

                //For first time, HUD stars are not initialized to three start. So, this check updates the initial value. Rest of the time it excutes this function when stars are missed
                UpdateHUDStars();


                // Removes any running shake left from a low-time warning and straightens the timer
                // icon.
                iTween currentIT = timerIcon.GetComponent<iTween>();
                if (currentIT)
                {
                    Destroy(currentIT);
                }
                timerIcon.transform.localRotation = Quaternion.identity;

                currentGameScreen = GameScreens.onShowParkingSpot;
                levelNumberLabel.text = chapterNumber + " - " + levelNumber.ToString();

                AddGALog("Level Start ", levelNumber);
            }
            else
            {
                playTime = 599f;
                currentGameScreen = GameScreens.onGame;
            }

            UpdateVehicleControl();
            noBrakesUsed = true;


            
            UpdateGameScreen();
            currentSlide = 0;
            UpdateArrows();

            inputManager.ResetUserInput();
            NGUITools.SetActive(tutHudCamera, true);
            UpdateSteering();

            // Resets the dent count to 0. This also reruns UpdateHUDStars, this time without the
            // previous run's dents.
            UpdateHUDLives(0);

            // Chapters outside 1 to 4 keep the previous icon.
            switch (chapterNumber)
            {
                case 1 :
                    vehicleIcon.spriteName = coupeIconString;
                    break;
                case 2:
                    vehicleIcon.spriteName = limoIconString;
                    break;
                case 3:
                    vehicleIcon.spriteName = heavyTruckIconString;
                    break;
                case 4:
                    vehicleIcon.spriteName = pickupTruckIconString;
                    break;
            }
        }
    }

    /// <summary>
    /// After level 12 (levelNumber % 12 == 0), it returns to level selection and, after tweenTime,
    /// moves from the chapter's slide to the next one. Otherwise it loads the chapter's next level.
    /// </summary>
    void LoadNextLevel()
    {
        NGUITools.SetActive(levelObject, false);
        if ((levelNumber % 12) == 0)
        {
            AddGALog("Chapter Completed ", chapterNumber);
            MenuButtonClicked();
            // MenuButtonClicked set currentSlide to chapterNumber; the delayed call waits out the
            // cooldown that MenuButtonClicked started.
            Invoke("RightArrowButtonClicked", tweenTime);
        }
        else
        {
            levelNumber++;
            LoadLevel(null);
        }
    }

    /// <summary>
    /// Works out the level after this one, with level 12 wrapping to level 1 of the next chapter.
    /// Without the instant-skip purchase, the countdown starts only if that level is not already
    /// pending, so failing again keeps the earlier start time, and then the skip screen shows. With
    /// the purchase, the level unlocks and loads at once.
    /// </summary>
    void SkipNextLevel()
    {
        NGUITools.SetActive(levelObject, false);
        int levelNumberTemp;
        int chapterNumberTemp;
        if (levelNumber == 12)
        {
            levelNumberTemp = 1;
            chapterNumberTemp = chapterNumber + 1;
        }
        else
        {
            levelNumberTemp = levelNumber + 1;
            chapterNumberTemp = chapterNumber;
        }

        if (PlayerPrefs.GetInt("InstantSkipLevel") == 0)
        {
            if ((levelNumberTemp != PlayerPrefs.GetInt("SkipLevelLevelNumber")) || (chapterNumberTemp != PlayerPrefs.GetInt("SkipLevelChapterNumber")))
            {
                PlayerPrefs.SetString("SkipLevelStartTime", DateTime.Now.ToString());
                PlayerPrefs.SetInt("SkipLevelLevelNumber", levelNumberTemp);
                PlayerPrefs.SetInt("SkipLevelChapterNumber", chapterNumberTemp);
                PlayerPrefs.Save();
            }
            currentGameScreen = GameScreens.onShowSkipLevelMessage;
            UpdateGameScreen();
        }
        else
        {
            PlayerPrefs.SetInt("C" + chapterNumberTemp + "L" + levelNumberTemp + "Unlocked", 1);
            PlayerPrefs.SetInt("SkipLevelLevelNumber", -1);
            PlayerPrefs.SetInt("SkipLevelChapterNumber", -1);
            PlayerPrefs.Save();
            LoadNextLevel();
        }
        AddGALog("Level Skipped ", levelNumber);
    }
    
    /// <summary>
    /// Moves one slide left, not below 1, and follows that slide's vehicle.
    /// </summary>
    void LeftArrowButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            currentSlide--;
            currentSlide = Mathf.Clamp(currentSlide, 1, slides.Length);
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onLevelSelectionSlides;
            UpdateGameScreen();
            UpdateArrows();

            currentVehicle = currentSlide - 1;
            cameraControl.UpdateFollowTransform(cameraControl.gameManager.vehicles[Mathf.Max(0, currentSlide - 1)]);
        }
    }

    /// <summary>
    /// Moves one slide right, not past slides.Length; the vehicle changes only when a vehicle
    /// exists for that slide.
    /// </summary>
    void RightArrowButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            currentSlide++;
            currentSlide = Mathf.Clamp(currentSlide, 1, slides.Length);
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onLevelSelectionSlides;
            UpdateGameScreen();
            UpdateArrows();
            if (cameraControl.gameManager.vehicles.Length > (currentSlide-1))
            {
                currentVehicle = currentSlide - 1;
                cameraControl.UpdateFollowTransform(cameraControl.gameManager.vehicles[Mathf.Max(0, currentSlide - 1)]);
            }
        }
        
    }

    /// <summary>
    /// currentSlide 0 hides both arrows, the first slide hides the left one, and the last slide
    /// hides the right one.
    /// </summary>
    void UpdateArrows()
    {
        NGUITools.SetActive(leftArrow, currentSlide > 0);
        NGUITools.SetActive(rightArrow, currentSlide > 0);
        if (currentSlide == 1)
        {
            NGUITools.SetActive(leftArrow, false);
        }
        if (currentSlide == slides.Length)
        {
            NGUITools.SetActive(rightArrow, false);
        }
    }

    /// <summary>
    /// Like the other link buttons below, it checks connectivity first and shows a native alert
    /// when offline.
    /// </summary>
    void RateUsButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                Application.OpenURL("market://details?id=com.examplestudio.totalparking");
            }
        }
    }

    void MoreGamesButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                if (PluginManager.manager)
                {
                    PluginManager.manager.OpenMoreAppsPage();
                }
                AddGALog("Opened More Games");
            }
        }
    }

    void FacebookButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                Application.OpenURL("http://www.facebook.com/pages/Example-Studio/100000000000000");
                AddGALog("Shared via Facebook");
            }
        }
    }

    void TwitterButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                Application.OpenURL("http://twitter.com/ExampleStudio");
                AddGALog("Shared via Twitter");
            }
        }
    }

    void GooglePlusButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                Application.OpenURL("http://plus.google.com/u/0/b/100000000000000000000/100000000000000000000/");
                AddGALog("Shared via Google plus");
            }
        }
    }

    void MailButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowEtceteraMessage("Not Connected", "Network not available!", "OK");
            }
            else
            {
                // The mail body ends with PluginManager's store URL.
                Application.OpenURL("mailto:?subject=The Ultimate Parking experience!&body=Behold, the ultimate Parking game - Total Parking. 4 vehicles, 48 challenging levels and more coming soon. Oh, and did i say that IT'S FREE? GET IT HERE!! " + PluginManager.googlePlayStoreURL);
                AddGALog("Shared via Mail");
            }
        }
    }

    public void ShowEtceteraMessage(string heading, string message, string buttonLabel)
    {
        EtceteraAndroid.showAlert(heading, message, buttonLabel);
    }

    /// <summary>
    /// Pausing requires the cooldown to have passed, the game screen to be active and the pause
    /// button to be visible, so it is ignored during tutorial steps that hide the button. The
    /// warning sound is stopped outright.
    /// </summary>
    void PauseButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime && currentGameScreen == GameScreens.onGame && tutPauseButton.activeInHierarchy)
        {
            if (lowTimeSound.isPlaying)
            {
                lowTimeSound.Stop();
            }
            resumeButtonLabel.text = "Resume";
            lastButtonclickTime = Time.time;
            currentGameScreen = GameScreens.onGamePause;
            vehicles[currentVehicle].PauseVehicleMovement();
            UpdateGameScreen();
        }
    }

    /// <summary>
    /// One button with three meanings: resume from pause, next level after success, and after
    /// failure either the next level if it is unlocked or the skip flow otherwise. The completed
    /// and failed cases do not set lastButtonclickTime, which leaves the cooldown open for the
    /// MenuButtonClicked call that LoadNextLevel may make.
    /// </summary>
    void ResumeButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            switch (currentGameScreen)
            {
                case GameScreens.onGamePause:
                    lastButtonclickTime = Time.time;
                    currentGameScreen = GameScreens.onGame;
                    vehicles[currentVehicle].ResumeVehicleMovement();
                    UpdateGameScreen();
                    break;
                case GameScreens.onGameCompleted:
                    LoadNextLevel();
                    break;
                case GameScreens.onGameFailed:
                    if (levelNumber >= 12)
                    {
                        if (PlayerPrefs.GetInt("C" + (chapterNumber + 1) + "L1Unlocked") == 1)
                        {
                            LoadNextLevel();
                        }
                        else
                        {
                            SkipNextLevel();
                        }
                    }
                    else
                    {
                        if (PlayerPrefs.GetInt("C" + chapterNumber + "L" + (levelNumber + 1) + "Unlocked") == 1)
                        {
                            LoadNextLevel();
                        }
                        else
                        {
                            SkipNextLevel();
                        }
                    }
                    break;
            }
        }
    }
    
    /// <summary>
    /// Reloads the current level through LoadLevel(null), reusing the active level object.
    /// </summary>
    void RestartButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            LoadLevel(null);
        }
    }

    /// <summary>
    /// Goes back to level selection on the current chapter's slide, returns every vehicle to its
    /// start and hides the level.
    /// </summary>
    void MenuButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentSlide = chapterNumber;
            for (i = 0; i < vehicles.Length; i++)
            {
                vehicles[i].SnaptoStartingPosition();
            }
            if (levelObject)
            {
                NGUITools.SetActive(levelObject, false);
            }
            currentGameScreen = GameScreens.onLevelSelectionSlides;
            UpdateGameScreen();
            cameraControl.SnapToTargetPositoin();
            UpdateArrows();
        }
    }

    /// <summary>
    /// Drops the achievement being shown; Update then shrinks the popup and either shows the next
    /// one or restores the screen.
    /// </summary>
    void AchievementsOkButtonClicked()
    {
        if (unlockedNowAchievements.Count > 0)
        {
            unlockedNowAchievements.RemoveAt(0);
        }
    }

    /// <summary>
    /// Leaves the skip screen for level selection, then asks PluginManager for an ad.
    /// </summary>
    void SkipLevelOkButtonClicked()
    {
        MenuButtonClicked();
        if (PluginManager.manager)
        {
            PluginManager.manager.ShowChartboostAd();
        }
    }

    /// <summary>
    /// Starts the disable-ads purchase through PluginManager, under the usual cooldown.
    /// </summary>
    void DisableAdsButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            if (PluginManager.manager != null)
            {
                PluginManager.manager.PurchaseItem("disableads");
            }
        }
    }

    void InstantSkipLevelButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            if (PluginManager.manager != null)
            {
                PluginManager.manager.PurchaseItem("instantskiplevel");
            }
        }
    }

    /// <summary>
    /// Passes the button on to PluginManager's restore flow, under the usual cooldown.
    /// </summary>
    void RestorePurchasesButtonClicked(GameObject button)
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            if (PluginManager.manager != null)
            {
                PluginManager.manager.RestorePurchases(button);
            }
        }
    }

    /// <summary>
    /// A zero interval leaves no wait on the skip countdown.
    /// </summary>
    public void InstantSkipLevelPurchased()
    {
        skipIntervalMinutes = 0;
        skipIntervalSeconds = 0;
    }

    /// <summary>
    /// Hides the disable-ads offer once the purchase is known.
    /// </summary>
    public void DisableAdsPurchased()
    {
        NGUITools.SetActive(disableAdsButton, false);
    }

    /// <summary>
    /// Forwards a log entry with a value to PluginManager when one exists; without it, the entry is
    /// dropped.
    /// </summary>
    public void AddGALog(string log, float logValue)
    {
        if (PluginManager.manager)
        {
            PluginManager.manager.AddGALog(log, logValue);
        }
    }

    public void AddGALog(string log)
    {
        if (PluginManager.manager)
        {
            PluginManager.manager.AddGALog(log);
        }
    }

    /// <summary>
    /// Works only from the completed or failed screen. It restarts the cooldown so clicks wait,
    /// then shows the advert screen after tweenTime.
    /// </summary>
    public void ShowAdvert()
    {
        if ((currentGameScreen == GameScreens.onGameCompleted) || (currentGameScreen == GameScreens.onGameFailed))
        {
            lastButtonclickTime = Time.time;
            Invoke("ShowAdverts", tweenTime);
        }
    }

    /// <summary>
    /// Remembers the current screen so that TPNoButtonClicked and TPYesButtonClicked can return to
    /// it.
    /// </summary>
    public void ShowAdverts()
    {
        lastButtonclickTime = Time.time;
        beforeAdvertScreen = currentGameScreen;
        currentGameScreen = GameScreens.onAdvert;
        UpdateGameScreen();
    }

    /// <summary>
    /// Both buttons restore the screen saved by ShowAdverts; leaving onAdvert hides advertHolder.
    /// </summary>
    public void TPNoButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = beforeAdvertScreen;
            UpdateGameScreen();
        }
    }

    public void TPYesButtonClicked()
    {
        if (Time.time > lastButtonclickTime + tweenTime)
        {
            lastButtonclickTime = Time.time;
            currentGameScreen = beforeAdvertScreen;
            UpdateGameScreen();
        }
    }
}
