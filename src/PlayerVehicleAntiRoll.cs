/*
 * Pushes the two sides of the rigidbody in opposite directions in proportion to how differently a
 * wheel pair's suspensions are extended, which counters body roll. It runs each physics step on
 * the in-game, completed, failed and paused screens.
 */
using UnityEngine;

public class PlayerVehicleAntiRoll: MonoBehaviour
{
  public WheelCollider leftWheel;
  public WheelCollider rightWheel;

  public float antiRollFactor = 1.0f;

	private Rigidbody thisRigidbody;

	private Transform leftWheelTransform;
	private Transform rightWheelTransform;

	private void Start()
	{
		thisRigidbody = rigidbody;

		leftWheelTransform = leftWheel.transform;
		rightWheelTransform = rightWheel.transform;
	}

	private void FixedUpdate()
	{
    if(GameManager.manager.currentGameScreen == GameManager.GameScreens.onGame ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameCompleted ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameFailed ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGamePause)
    {
      WheelHit leftHit;
      WheelHit rightHit;

      // Travel is 0 when the ground hit lies one radius below the wheel origin and 1 at full
      // suspension extension; an airborne wheel counts as fully extended.
      float leftTravelled = 1.0f;
      float rightTravelled = 1.0f;

      bool leftGrounded = leftWheel.GetGroundHit(out leftHit);
      bool rightGrounded = rightWheel.GetGroundHit(out rightHit);

      if(leftGrounded)
      {
        leftTravelled = (-leftWheelTransform.InverseTransformPoint(leftHit.point).y - leftWheel.radius) / leftWheel.suspensionDistance;
      }

      if(rightGrounded)
      {
        rightTravelled = (-rightWheelTransform.InverseTransformPoint(rightHit.point).y - rightWheel.radius) / rightWheel.suspensionDistance;
      }

      // With left 0.3, right 0.7 and factor 5000 the force is -2000, so the left point is pushed
      // up by 2000 and the right point down by 2000; only grounded wheels receive force.
      float antiRollForce = (leftTravelled - rightTravelled) * antiRollFactor;

      if(leftGrounded)
      {
        thisRigidbody.AddForceAtPosition(leftWheelTransform.up * -antiRollForce, leftWheelTransform.position);
      }

      if(rightGrounded)
      {
        thisRigidbody.AddForceAtPosition(rightWheelTransform.up * antiRollForce, rightWheelTransform.position);
      }
    }
	}
}
