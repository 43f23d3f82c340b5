/*
 * Follows the player vehicle in LateUpdate using the cameraOffSets entry chosen by
 * currentCameraMode. The last entry is a top-down mode that looks straight down. ShowParkingLot
 * makes the camera follow a parking spot until its duration passes or a tap skips it, then hands
 * control back to GameManager. Drift from CameraTouchDrift tilts both the main rotation and the
 * hudCamera transform. On devices not flagged low-end, CheckForAngledCollision pulls the camera in
 * front of geometry on layer 12.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	public Transform followTarget;
	public float minZDistance;
	public Camera gameCamera;
	public float movementSpeed = 3;
	public float rotationSpeed = 5;
	public float camWidth = 1, camHeight = 1;
	public GameManager gameManager;
	public Transform hudCamera;
	public Transform thisTransform;
	public UILabel hudCameraLabel;
	public UILabel tapToSkipLabel;

	public static CameraControl cameraControl;
	
	Vector3[] offSets;
	Vector3 targetPosition;
	[HideInInspector]
	public int currentCameraMode;

	/// <summary>
	/// Bit mask that selects only physics layer 12 for the obstacle raycasts.
	/// </summary>
	LayerMask enviLayer = 1 << 12;

	/// <summary>
	/// Set in Start so that camWidth is rescaled to the screen aspect on the first collision check
	/// only.
	/// </summary>
	bool oneTimeCalculations;
	float camWorldWidth;
	float camWorldHeight;
	Vector2 cameraTouchDrift;
	string[] hudCamLabels = {"Rear", "Right", "Front", "Left"};
	
	[HideInInspector]
	public bool showingTheParkingSpot;
	float showParkingLotStartTime;
	float showDuration;
	Transform parkingLotTransform;

	void Start() {
		cameraControl = this;
		oneTimeCalculations = true;
		Input.gyro.enabled = true;
	}
	
	void LateUpdate () {
		if (followTarget == null){
			// Until a target is assigned, falls back to the first vehicle in GameManager's list
			// and takes its offsets as well.
			followTarget = gameManager.vehicles[0].GetComponent<PlayerVehicle>().lookAtTransform;
			offSets = gameManager.vehicles[0].GetComponent<PlayerVehicle>().cameraOffSets;
		}
		
		if (followTarget) {			
			// The target and speed are saved here and restored at the end of the frame, so the
			// parking-spot view only borrows them. At a quarter of movementSpeed the camera drifts
			// slowly toward the spot.
			Transform prevFollowTarget = followTarget;
			float prevMovementSpeed = movementSpeed;

			if(showingTheParkingSpot && parkingLotTransform != null){
				followTarget = parkingLotTransform;
				movementSpeed = prevMovementSpeed/4f;

				tapToSkipLabel.transform.localScale = Vector3.one * (1+ Mathf.PingPong(Time.time * 1.5f, 0.2f));
				// The view ends after showDuration, or on a tap once 10% of it has passed; with 5
				// s, a tap after 0.5 s skips. The camera then jumps straight to its mode offset
				// from the vehicle instead of easing back.
				if(Time.time > showParkingLotStartTime + showDuration || ((Time.time > showParkingLotStartTime + (showDuration *0.1f) ) && Input.GetMouseButtonUp(0))){
					showingTheParkingSpot = false;
					GameManager.manager.currentGameScreen = GameManager.GameScreens.onGame;
					GameManager.manager.UpdateGameScreen();
					tapToSkipLabel.enabled = false;
					followTarget = prevFollowTarget;
					thisTransform.position = followTarget.position + followTarget.forward * offSets[currentCameraMode].z
						+ Vector3.up * offSets[currentCameraMode].y;
				}
			}




			//Cameras hud(top look) display which holds a collider used when driving looking up
			hudCamera.localRotation = Quaternion.Lerp(hudCamera.localRotation,	Quaternion.identity
			                                          * Quaternion.AngleAxis(-cameraTouchDrift.x * 350, Vector3.up) //camDrift amount
			                                          * Quaternion.AngleAxis(cameraTouchDrift.y * 350, Vector3.right)
			                                          , Time.deltaTime*3); //lerpFactor with time, smooncing camera movement
			

			
			// The last offset is the top-down mode. It ignores the x offset, skips the collision
			// check and eases five times faster than the other modes.
			if(currentCameraMode == (offSets.Length -1)){
				//No angle collisison check for hud cam. Also no target rotation as its supposed to look up
				thisTransform.rotation = Quaternion.Lerp (thisTransform.rotation, Quaternion.LookRotation(-Vector3.up, Vector3.forward), Time.deltaTime * rotationSpeed);
				targetPosition = followTarget.position + followTarget.forward * offSets[currentCameraMode].z + Vector3.up * offSets[currentCameraMode].y;
				
				// Low-end devices use a plain Lerp. Others use Slerp, which interpolates the
				// positions as vectors from the world origin.
				if(GameManager.isLowEndDevice){
					thisTransform.position = Vector3.Lerp(thisTransform.position, targetPosition, Time.deltaTime * movementSpeed * 5);
				}else{
					thisTransform.position = Vector3.Slerp(thisTransform.position, targetPosition, Time.deltaTime * movementSpeed * 5);
				}
			}else{
				//Calculating camera rotationto look at the target
				thisTransform.rotation = Quaternion.Lerp (thisTransform.rotation, Quaternion.AngleAxis(cameraTouchDrift.x * 350, Vector3.up) //camDrift amount
				                                          *	Quaternion.LookRotation(followTarget.position - thisTransform.position, Vector3.up)
				                                          * Quaternion.AngleAxis(-cameraTouchDrift.y * 350, Vector3.right)
				                                          , Time.deltaTime * rotationSpeed);

				//camera follow position calculated wrt target position using follow offset
				targetPosition = followTarget.position + followTarget.forward * offSets[currentCameraMode].z 
					+ followTarget.right * offSets[currentCameraMode].x + Vector3.up * offSets[currentCameraMode].y;

				if(GameManager.isLowEndDevice){
					thisTransform.position = Vector3.Lerp(thisTransform.position, targetPosition, Time.deltaTime * movementSpeed);
				}else{
					thisTransform.position = Vector3.Slerp(thisTransform.position, targetPosition, Time.deltaTime * movementSpeed);
				}
				
				//Pulling the camera in front of obstacles
				if(!GameManager.isLowEndDevice){
					// Runs after the position step so the obstacle check uses this frame's camera
					// position.
					CheckForAngledCollision();
				}
			}



			// Restores whatever the parking-spot branch swapped in for this frame.
			followTarget = prevFollowTarget;
			movementSpeed = prevMovementSpeed;
		}
	}
	
	void CheckForAngledCollision(){
		if(oneTimeCalculations){
			//Adjust camera's width for screen resolution
			camWidth = camHeight * Screen.width / Screen.height;
			
			oneTimeCalculations = false;
		}

		Vector3 distanceToCam = followTarget.position - thisTransform.position;
		// distSqouach is the target's distance along the camera's forward axis. Adding it moves
		// the camera onto the target's plane, so a target 6 units ahead puts the camera 6 units
		// forward.
		float distSqouach = Vector3.Dot(distanceToCam, thisTransform.forward);
		//Pulling camera in
		
		thisTransform.position += distSqouach * thisTransform.forward;
		
		// Four points on the near-clip plane, offset by ±camWidth and ±camHeight, mark the corners
		// of the view rectangle, and a ray is cast back from each.
		Vector3[] raycastPoints = new Vector3[4];
		
		raycastPoints[0] = thisTransform.position + thisTransform.forward * gameCamera.nearClipPlane
			+ thisTransform.right * camWidth + thisTransform.up * camHeight;
		raycastPoints[1] = thisTransform.position + thisTransform.forward * gameCamera.nearClipPlane
			+ thisTransform.right * camWidth - thisTransform.up * camHeight;
		raycastPoints[2] = thisTransform.position + thisTransform.forward * gameCamera.nearClipPlane 
			- thisTransform.right * camWidth - thisTransform.up * camHeight;
		raycastPoints[3] = thisTransform.position + thisTransform.forward * gameCamera.nearClipPlane
			- thisTransform.right * camWidth + thisTransform.up * camHeight;
		
		RaycastHit hit;
		
		for(int i = 0; i < 4; i++){
			// Rays go back toward the starting spot over the same distance, flipped if the target
			// was behind. A hit nearer than the current pull-back but beyond minZDistance shortens
			// it.
			if (Physics.Raycast (raycastPoints[i], -thisTransform.forward * Mathf.Sign(distSqouach), out hit, Mathf.Abs(distSqouach), enviLayer.value)) {
				if(hit.distance < distSqouach && hit.distance > minZDistance){
					distSqouach = hit.distance;
				}
			}
		}
		// Moves back by the possibly shortened distance. Starting 6 units back with a hit at 4,
		// the camera ends 4 units behind the target plane.
		thisTransform.position -= distSqouach * thisTransform.forward;
	}
	
	public void ShowParkingLot(Transform parkingLotTransform, float showDuration){
		tapToSkipLabel.enabled = true;
		showingTheParkingSpot = true;
		showParkingLotStartTime = Time.time;
		this.parkingLotTransform = parkingLotTransform;
		this.showDuration = showDuration;
		// Aims at the spot immediately, with the current drift applied, so the view starts on it
		// instead of turning toward it.
		thisTransform.rotation = Quaternion.AngleAxis(cameraTouchDrift.x * 350, Vector3.up) //camDrift amount
			*	Quaternion.LookRotation(parkingLotTransform.position - thisTransform.position, Vector3.up)
				* Quaternion.AngleAxis(-cameraTouchDrift.y * 350, Vector3.right);
	}
	
	public void ShakeCamera(float amplitude, float duration){
		// Takes a random unit direction, drops its z and renormalises it, so the iTween shake
		// stays in the camera's local x/y plane for the given duration.
		Vector3 amplitudeVector = Random.onUnitSphere;
		amplitudeVector = new Vector3(amplitudeVector.x, amplitudeVector.y, 0);
		amplitudeVector.Normalize();
		iTween.ShakePosition(gameCamera.gameObject, iTween.Hash("amount", (amplitudeVector * amplitude), "time", duration, "islocal", true));
	}
	
	public void UpdateFollowTransform(PlayerVehicle followGO){
		followTarget = followGO.lookAtTransform;
		offSets = followGO.cameraOffSets;
	}



	public void CameraButtonClicked(){
		currentCameraMode++;

		if(GameManager.playingTutorial){
			GameManager.manager.TutorialCountIncrement(Tutorials.tutCameraButton);
		}

		// Wraps to 0 before the last index, so the button alone never reaches the top-down mode.
		// With 5 offsets the modes go 0,1,2,3,0.
		if(currentCameraMode >= ( offSets.Length-1 )){
			currentCameraMode = 0;
		}

		// hudCamLabels holds four names, one for each of modes 0..3.
		hudCameraLabel.text = hudCamLabels[currentCameraMode];
	}

	/// <summary>
	/// Places the camera on its mode offset at once, with no easing, using the same formulas as
	/// LateUpdate.
	/// </summary>
	public void SnapToTargetPositoin(){
		if(currentCameraMode == (offSets.Length -1)){
			thisTransform.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
			thisTransform.position = followTarget.position + followTarget.forward * offSets[currentCameraMode].z + Vector3.up * offSets[currentCameraMode].y;
		}else{
			thisTransform.rotation = Quaternion.LookRotation(followTarget.position - thisTransform.position, Vector3.up);
			thisTransform.position = followTarget.position + followTarget.forward * offSets [currentCameraMode].z + followTarget.right * offSets [currentCameraMode].x + Vector3.up * offSets [currentCameraMode].y;
			CheckForAngledCollision();
		}
	}

	public void UpdateCamMode(int camMode){
		if(camMode != currentCameraMode){
			currentCameraMode = camMode;
		}
	}

	/// <summary>
	/// The stored drift is read every LateUpdate at 350 degrees per unit, so 0.1 turns the view 35
	/// degrees.
	/// </summary>
	public void CameraTouchDrift(Vector2 touchDrift){
		cameraTouchDrift = touchDrift;
	}

}
