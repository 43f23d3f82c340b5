/*
 * Spins and bounces a visible wheel to follow a WheelCollider and adds up the distance it rolls.
 * On active screens, each frame it measures forward travel, rotates the wheel by travel over
 * radius, and eases the wheel toward the ground point below the collider. PlayerVehicle averages
 * totalDistanceTravelled and resets it on snaps.
 */
using UnityEngine;

public class WheelEffects: MonoBehaviour
{
	public WheelCollider wheelCollider;
	public Transform rotatingWheel;

	private Vector3 displacement;
	private float distanceTravelled;
	private float angularRotation;

	private Transform wheelColliderTransform;
	private Vector3 lastPosition;
	private Vector3 wheelTargetPosition;

	[HideInInspector]
	public float totalDistanceTravelled;

	public float bouncingSpeed = 10.0f;

	private void Start()
	{
		if(wheelCollider == null)
		{
			wheelCollider = gameObject.GetComponent<WheelCollider>();
		}

		if(rotatingWheel == null)
		{
			rotatingWheel = transform;
		}

		wheelColliderTransform = wheelCollider.transform;

		lastPosition = wheelColliderTransform.position;
	}

	private void Update()
	{
    if(GameManager.manager.currentGameScreen == GameManager.GameScreens.onGame ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameCompleted ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameFailed ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGamePause)
    {
      // On low-end devices the frame's travel comes from GameManager.distanceTravelled instead of
      // being measured.
      if(GameManager.isLowEndDevice)
      {
        distanceTravelled = GameManager.distanceTravelled;
        totalDistanceTravelled += Mathf.Abs(distanceTravelled);
      }
      else
      {
        displacement = rotatingWheel.position - lastPosition;

        // Only signed motion along the collider's forward axis counts, so reversing spins the
        // wheel backwards; the total adds the absolute value.
        distanceTravelled = Vector3.Dot(displacement, wheelColliderTransform.forward);
        totalDistanceTravelled += Mathf.Abs(distanceTravelled);
      }

      // Degrees from arc length over radius: 0.1 travelled with radius 0.5 is 0.2 rad, about
      // 11.46°, and half that while airborne.
      angularRotation = Mathf.Rad2Deg * distanceTravelled / wheelCollider.radius;

      rotatingWheel.Rotate(Vector3.right, (wheelCollider.isGrounded ? 1.0f : 0.5f) * angularRotation, Space.Self);

      RaycastHit hit;

      // A hit within suspension plus radius puts the wheel centre one radius above the ground;
      // otherwise the wheel hangs at full suspension.
      if(Physics.Raycast(wheelColliderTransform.position, -wheelColliderTransform.up, out hit, wheelCollider.suspensionDistance + wheelCollider.radius))
      {
        wheelTargetPosition = hit.point + wheelCollider.transform.up * wheelCollider.radius;
      }
      else
      {
        wheelTargetPosition = wheelCollider.transform.position - wheelCollider.transform.up * wheelCollider.suspensionDistance;
      }

      // Closes a fraction deltaTime * bouncingSpeed of the gap each frame: 0.2 at deltaTime 0.02
      // and bouncingSpeed 10.
      rotatingWheel.position += (wheelTargetPosition - rotatingWheel.position) * Time.deltaTime * bouncingSpeed;
    }

    // Followed on every screen, so a snap to the start point is not counted as distance rolled.
    lastPosition = wheelColliderTransform.position;
	}
}
