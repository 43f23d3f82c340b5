/*
 * Shows or hides a parking spot's collider, boundary and park-here sprites together, all switched
 * by one flag.
 */
using UnityEngine;

public class ParkingSpot : MonoBehaviour {

	public UISprite[] parkHereTexts;
	public UISprite parkingSpotBoundary;
	public Collider parkingSpotCollider;

	public void ToggleParkingSpot (bool state)
	{
		parkingSpotCollider.enabled = state;
		for (int i = 0 ; i < parkHereTexts.Length ; i ++) {
			parkHereTexts [i].enabled = state;
		}
		parkingSpotBoundary.enabled = state;
	}
}
