/*
 * Drives a sliding achievements panel. DisplayAchievementToggle(true) activates the object and
 * refreshes the entries, and DisplayAchievementToggle(false) starts a slide-out. Update eases the
 * holder toward targetYPos each frame, turns vertical mouse or touch drags into new targets, and
 * deactivates the object once the slide-out lands. UpdateAchievements reads progress counters from
 * PlayerPrefs and passes an unlocked flag and progress text to each AchievementsHolder.
 */
using UnityEngine;

public class AchievementsManager : MonoBehaviour {
	public static AchievementsManager manager;
	public float movementSpeed;

	public Transform holder;
	public AchievementsHolder oneMileClubAchiev;
	public AchievementsHolder threeMileClubAchiev;
	public AchievementsHolder sevenMileClubAchiev;
	public AchievementsHolder parkingMasterAchiev;
	public AchievementsHolder parkingChampAchiev;
	public AchievementsHolder parkingKingAchiev;
	public AchievementsHolder coupeCruiserAchiev;
	public AchievementsHolder leChaffeurAchiev;
	public AchievementsHolder superHeavyTruckerAchiev;
	public AchievementsHolder swiftPickupTruckerAchiev;
	public AchievementsHolder noBrakesParkingAchiev;
	public AchievementsHolder totalParkingSupremeAchiev;

	bool prepareToDisable;
	bool touched;
	Vector3 touchStartPos;
	float touchStartTargetYPos;
	/// <summary>
	/// Starts well below the visible range, at the same -600 that DisplayAchievementToggle(false)
	/// uses to slide the panel out.
	/// </summary>
	float targetYPos = -600;
	float enabledTime;

	void Start() {
		// The first instance to run Start claims the static reference, and later instances leave
		// it unchanged.
		if(manager == null)
			manager = this;
	}
	
	void Update () {
		
		// Moves a fraction of the remaining gap each frame. With movementSpeed 5 and a 0.02 s
		// frame the holder covers 10% of the distance, so it eases in instead of arriving at a
		// fixed time.
		holder.localPosition += (new Vector3(0,targetYPos, 0) - holder.localPosition) * Time.deltaTime * movementSpeed;
		if(prepareToDisable){
			// Once within 1 unit of the target it snaps exactly onto it and deactivates the
			// object, which ends the slide-out.
			if(Mathf.Abs(holder.localPosition.y - targetYPos) < 1){
				prepareToDisable = false;
				holder.localPosition = new Vector3(0, targetYPos, 0);
				NGUITools.SetActive(gameObject, false);
			}
		}

		if(!prepareToDisable){
			// Presses in the 0.25 s after opening are ignored, so the click that opened the panel
			// does not also begin a drag.
			if(Input.GetMouseButtonDown(0) && Time.time > enabledTime + 0.25f){
				touched = true;
				touchStartPos = Input.mousePosition;
				touchStartTargetYPos = targetYPos;
			}else if(touched){
				// The drag is scaled by screen height, so a drag across the full height moves the
				// target 500 units. For example, 216 px on a 1080 px screen gives 100.
				float yMovementValue = 500 * (Input.mousePosition.y - touchStartPos.y) / Screen.height;
				targetYPos = touchStartTargetYPos + yMovementValue;
				if(Input.GetMouseButtonUp(0)){
					touched = false;
				}
			}

			// While dragging, the target may overshoot to -250..1250. After release it is clamped
			// to 0..1000, so the panel eases back from any overscroll. Clamping is skipped during
			// slide-out so that -600 stands.
			if(touched){
				targetYPos = Mathf.Clamp(targetYPos, -250, 1250);
			}else{
				targetYPos = Mathf.Clamp(targetYPos, 0, 1000);
			}
		}
	}
	
	public void DisplayAchievementToggle(bool state){
		if(state){
			enabledTime = Time.time;
			touched = false;
			// Because touched is false, the next Update clamps -50 to 0, so the panel rises to the
			// top of its range.
			targetYPos = -50;
			prepareToDisable = false;
			NGUITools.SetActive(gameObject, true);
			// Passing false leaves unlockedNowAchievements null for this refresh.
			UpdateAchievements(false);

		}else{
			touched = false;
			prepareToDisable = true;
			targetYPos = -600;
		}
	}
	
	public void UpdateAchievements(bool processAchievements){
		// The shared count is zeroed here and read by the final total entry only after the other
		// entries have been updated in this call.
		AchievementsHolder.achievementsCount = 0;
		if(processAchievements){
			AchievementsHolder.unlockedNowAchievements = new System.Collections.Generic.List<AchievementsHolder>();
		}else{
			AchievementsHolder.unlockedNowAchievements = null;
		}

		// The stored integer is scaled by 0.000621371. For example, 1610 becomes about 1.0004,
		// which shows as 1.00/1 and passes distance > 1.
		float distance = PlayerPrefs.GetInt ("DistanceTravelled") * 0.000621371f;
		oneMileClubAchiev.UpdateAchievement(distance > 1, distance.ToString("n2")+"/1");
		threeMileClubAchiev.UpdateAchievement(distance > 3, distance.ToString("n2")+"/3");
		sevenMileClubAchiev.UpdateAchievement(distance > 7, distance.ToString("n2")+"/7");

		int parkingsMade = PlayerPrefs.GetInt ("ParkingsMade");
		parkingMasterAchiev.UpdateAchievement(parkingsMade >= 10, parkingsMade +"/10");
		parkingChampAchiev.UpdateAchievement(parkingsMade >= 40, parkingsMade +"/40");
		parkingKingAchiev.UpdateAchievement(parkingsMade >= 100, parkingsMade +"/100");


		//checking cups porgress
		int overTaker = 0;
		int coupeCruiser = 0;
		int leChaffeur = 0;
		int superTrucker = 0;
		int swiftPickupTrucker = 0;
		//getting stars count for different vehicles
		for(int j = 1; j <= 4; j++){
			for(int k = 1; k <= 12; k++){
				string levelKey = "C"+j+"L" + k;
				switch(j){
				case 1:
					coupeCruiser += PlayerPrefs.GetInt(levelKey + "StarCount");
					break;
				case 2:
					leChaffeur += PlayerPrefs.GetInt(levelKey + "StarCount");
					break;
				case 3:
					superTrucker += PlayerPrefs.GetInt(levelKey + "StarCount");
					break;
				case 4:
					swiftPickupTrucker += PlayerPrefs.GetInt(levelKey + "StarCount");
					break;
				}
				if(PlayerPrefs.GetInt(levelKey+"FinishedWitoutBrakes") == 1){
					overTaker++;
				}
			}
		}

		// The progress text is clamped to 36 so extra stars never show (40 gives 36/36), while the
		// unlock test uses the raw sum.
		coupeCruiserAchiev.UpdateAchievement(coupeCruiser >= 36, Mathf.Clamp(coupeCruiser, 0, 36) +"/36");
		leChaffeurAchiev.UpdateAchievement(leChaffeur >= 36, Mathf.Clamp(leChaffeur, 0, 36) +"/36");
		superHeavyTruckerAchiev.UpdateAchievement(superTrucker >= 36, Mathf.Clamp(superTrucker, 0, 36) +"/36");
		swiftPickupTruckerAchiev.UpdateAchievement(swiftPickupTrucker >= 36, Mathf.Clamp(swiftPickupTrucker, 0, 36) +"/36");
		noBrakesParkingAchiev.UpdateAchievement(overTaker >= 20, overTaker +"/20");

		// Reads the shared count as left by the eleven updates above it in this method, and caps
		// the displayed value at 11.
		totalParkingSupremeAchiev.UpdateAchievement(AchievementsHolder.achievementsCount >= 11, Mathf.Clamp(AchievementsHolder.achievementsCount, 0, 11) +"/11");



	}

}
