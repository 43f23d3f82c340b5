/*
 * Shows one level's button in a level menu from saved PlayerPrefs: unlocked with its earned stars,
 * locked, or counting down while the level is being skipped. Keys are built from the chapter and
 * level numbers once, in whichever of Start or OnEnable runs first. Each enable refreshes the
 * display, then restores the default layout with ResetDisplay. UpdateSkipTimeAndDisplay shows the
 * countdown and unlocks the skipped level once its interval has passed.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
	
	public int chapterNumber;
	public int levelNumber;
	public UISprite levelLock;
	public  UISprite star1;
	public  UISprite star2;
	public  UISprite star3;
	public  UILabel levelNumberLabel;
	public  Collider buttonCollider;
	
	private static string starString = "star";
	private static string emptyStarString = "empty star";
	private static string alarmString = "alarm";
	private static string lockString = "lock";
	private static string skipLevelLevelNumberText = "SkipLevelLevelNumber";
	private static string skipLevelChapterNumberText = "SkipLevelChapterNumber";
	private static string skipLevelStartTimeText = "SkipLevelStartTime";
	private static string zeroZeroString = "00";

	/// <summary>
	/// Set to the button whose level is being skipped, and cleared when that level becomes
	/// unlocked.
	/// </summary>
	public static LevelButton skippingLevelButton;
	private string levelKey;
	private string unlockedKey;
	private string starCountKey;
	private bool stringsUpdated = false;

	private static Vector3 levelNumberLabelPosition = new Vector3(0, 5, 0);
	void Start (){
		levelNumberLabel.transform.localPosition = levelNumberLabelPosition;
		if (!stringsUpdated) {
			stringsUpdated = true;
			UpdateStrings ();
		}
	}

	void UpdateStrings()
	{
		// For example, chapter 2, level 5 gives C2L5, C2L5Unlocked and C2L5StarCount.
		levelKey = "C" + chapterNumber + "L" + levelNumber;
		unlockedKey = levelKey + "Unlocked";
		starCountKey = levelKey + "StarCount";
	}
	
	public void UpdateButtonDisplay() {
		if ( PlayerPrefs.GetInt(unlockedKey) == 1 ) {
			levelLock.enabled = false;
			star1.enabled = true;
			star2.enabled = true;
			star3.enabled = true;
			levelNumberLabel.enabled = true;
			buttonCollider.enabled = true;
			
			// Any count other than 1, 2 or 3, including the default 0 when no key is saved, shows
			// three empty stars.
			int starNumber = PlayerPrefs.GetInt(starCountKey);			
			if ( starNumber == 3 ) {
				star1.spriteName = starString;
				star2.spriteName = starString;
				star3.spriteName = starString;
			} else if ( starNumber == 2) {
				star1.spriteName = starString;
				star2.spriteName = starString;
				star3.spriteName = emptyStarString;
			} else if ( starNumber == 1) {
				star1.spriteName = starString;
				star2.spriteName = emptyStarString;
				star3.spriteName = emptyStarString;
			} else {
				star1.spriteName = emptyStarString;
				star2.spriteName = emptyStarString;
				star3.spriteName = emptyStarString;
			}
			
			if (skippingLevelButton == this)
				skippingLevelButton = null;
		} else if (PlayerPrefs.GetInt(skipLevelLevelNumberText) == levelNumber && PlayerPrefs.GetInt(skipLevelChapterNumberText) == chapterNumber) {
			// A pending skip changes nothing on screen here; the countdown layout comes from
			// UpdateSkipTimeAndDisplay.
			skippingLevelButton = this;
		} else {
			levelLock.enabled = true;
			
			star1.enabled = false;
			star2.enabled = false;
			star3.enabled = false;
			levelNumberLabel.enabled = false;
			buttonCollider.enabled = false;
		}		
	}
	
	
	public void UpdateSkipTimeAndDisplay() {
		
		// Time left is the saved start time plus the skip interval, minus now. A 5 minute interval
		// started 3 min 30 s ago leaves 01:30.
		System.TimeSpan currentTimeSpan = System.DateTime.Parse(PlayerPrefs.GetString(skipLevelStartTimeText)).AddSeconds(GameManager.manager.skipIntervalMinutes * 60 + GameManager.manager.skipIntervalSeconds).Subtract(System.DateTime.Now);
		if (currentTimeSpan.TotalSeconds < 0)
		{
			// When time is up, the skipped level is unlocked and both skip keys are set to -1.
			PlayerPrefs.SetInt("C" + PlayerPrefs.GetInt(skipLevelChapterNumberText) + "L" + PlayerPrefs.GetInt(skipLevelLevelNumberText) + "Unlocked", 1);
			PlayerPrefs.SetInt(skipLevelLevelNumberText, -1);
			PlayerPrefs.SetInt(skipLevelChapterNumberText, -1);
			PlayerPrefs.Save();
			UpdateButtonDisplay();
			ResetDisplay();
		} 
		else 
		{
			levelLock.spriteName = alarmString;
			levelLock.transform.localPosition = new Vector3(0, 4, 0);
			levelLock.enabled = true;
			star1.enabled = false;
			star2.enabled = false;
			star3.enabled = false;
			levelNumberLabel.enabled = true;
			levelNumberLabel.transform.localPosition = new Vector3(0, -55, 0);
			levelNumberLabel.transform.localScale = .8f * Vector3.one;
			levelNumberLabel.text = currentTimeSpan.Minutes.ToString(zeroZeroString) + ":" + currentTimeSpan.Seconds.ToString(zeroZeroString);
			
			buttonCollider.enabled = false;
		}

	}

	void OnEnable(){
		UpdateButton ();
	}

	public void UpdateButton(){
		if (!stringsUpdated) {
			stringsUpdated = true;
			UpdateStrings ();
		}
		UpdateButtonDisplay ();
		ResetDisplay ();
	}
	
	void ResetDisplay()
	{
		levelLock.spriteName = lockString;
		levelLock.transform.localPosition = new Vector3(0, -8, 0);
		levelNumberLabel.transform.localPosition = new Vector3(0, 16.5f, 0);
		levelNumberLabel.transform.localScale = Vector3.one;
		levelNumberLabel.text = levelNumber.ToString();
	}
}
