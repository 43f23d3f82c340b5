/*
 * Holds a level's start point, times, parking spots and camera mode. Whenever the level is
 * disabled, it puts its listed bodies back where they stood when it was first enabled.
 */
using UnityEngine;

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
	
	/// <summary>
	/// Keeps where each rigid body stood the first time the level is enabled.
	/// </summary>
	void OnEnable() {
		// Captured only once, so later enables keep the original layout. ResetLevelObjects needs
		// this to have run.
		if (positions == null) {
			positions = new Vector3[rigidBodies.Length];
			rotations = new Quaternion[rigidBodies.Length];
			for (int i = 0; i < rigidBodies.Length; i++) {
				positions[i] = rigidBodies[i].position;
				rotations[i] = rigidBodies[i].rotation;
			}
		}
	}

	void OnDisable() {
		ResetLevelObjects();
	}

	public void ResetLevelObjects()
	{
		for (int i = 0; i < rigidBodies.Length; i++) {
			rigidBodies[i].position = positions[i];
			rigidBodies[i].rotation = rotations[i];
		}
	}
	
	void OnDrawGizmos()
	{
		if (startPoint)
		{
			Gizmos.color = Color.red;
			// Editor gizmo: a sphere one unit above the start point and a 5-unit line along its
			// facing.
			Gizmos.DrawSphere(startPoint.position + Vector3.up, 1);
			Gizmos.color = Color.white;
			Gizmos.DrawLine(startPoint.position + Vector3.up, Vector3.up + startPoint.position + startPoint.forward * 5);
		}
	}

}
