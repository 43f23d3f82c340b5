using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the achievements panel: shows its progress and its lock, and records the first time
/// it is unlocked so that it pops up once.
/// </summary>
public class AchievementsHolder : MonoBehaviour {
	public static int achievementsCount;
	public static List<AchievementsHolder> unlockedNowAchievements;

	public UILabel achievementName;
	public UILabel achievementDescription;
	public UILabel achievementProgress;
	public UISprite achievementLock;

	public void UpdateAchievement(bool unlocked, string progress){
		achievementProgress.text = progress;
		achievementLock.enabled = !unlocked;
		if(unlocked){
			achievementsCount++;
			// The list is null on a display-only refresh, so only processing records a new unlock.
			if(unlockedNowAchievements != null && PlayerPrefs.GetInt(name + "Unlocked") != 1){
				PlayerPrefs.SetInt(name + "Unlocked", 1);
				PlayerPrefs.Save();
				unlockedNowAchievements.Add(this);
			}
		}
	}
}
