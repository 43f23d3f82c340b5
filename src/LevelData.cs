using UnityEngine;

/// <summary>
/// Per-level settings: start pose, time limits for the star ratings, parking spots and the default
/// camera mode.
/// </summary>
public class LevelData : MonoBehaviour {
	
	public Transform startPoint;	
	public float levelTime = 30;
	public float threeStarTime = 20;
	public float twoStarTime = 10;

	public ParkingSpot[] parkingSpots;	

	
	public int defaultCamMode;		
	
	public Transform[] rigidBodies;
	private Vector3[] positions;
	private Quaternion[] rotations;
	
	void OnEnable() {
	}

	void OnDisable() {}

	public void ResetLevelObjects()
	{
	}
	
	void OnDrawGizmos()
	{
		if (startPoint)
		{
			Gizmos.color = Color.red;
			// Marks the start point one unit above the ground and draws a 5-unit line showing its
			// forward direction.
			Gizmos.DrawSphere(startPoint.position + Vector3.up * 1, 1);
			Gizmos.color = Color.white;
			Gizmos.DrawLine(startPoint.position + Vector3.up * 1, Vector3.up * 1 + startPoint.position + startPoint.forward * 5);
		}
	}

}
