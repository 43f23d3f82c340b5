/*
 * Turns touch, tilt and keyboard input into shared static gas, brake and turn values, and animates
 * the cockpit pedals and gear handle from them. Each frame Update takes steering either from
 * device tilt, which it also pushes into the DrivingWheel, or back from the DrivingWheel itself.
 * On devices without touch, NonTouchDevice then overrides gas, brake and turn from keys. Raw
 * values reach the statics only on the in-game screen and are zeroed again during the tutorial.
 * Touches that hit the gear handle or camera button colliders drive a gear slider and camera
 * dragging or tapping, tracked by finger id across frames.
 */
using UnityEngine;

public class InputManager : MonoBehaviour	{	
	public DrivingWheel drivingWheel;
	public Transform gearHandle;
	public Collider gearHandleCollider;
	public Collider hudCameraCollider;
	public Transform gasPedal;
	public Transform brakePedal;
	public AudioSource gearSound;
    public GameManager gameManager;
    public Camera uiCamera;


	/// <summary>
	/// Gas becomes negative in reverse because rawGas takes its sign from the gear.
	/// </summary>
	public static float gas = 0;
	public static float brake;
	public static float turn;
	private float rawGas;
	private float rawBrake;
	private float rawTurn;

	public static float tutorialGas; // for tutorial

	private bool isCalibrated;
	private ScreenOrientation calibratedOrinetation;
	private Quaternion calibrationRotation;
	private Vector3 calibrationAcceleration;
	private float tiltMuliplier;
	public static bool isTiltControl;
	/// <summary>
	/// Gear slider target in the range -50 to 50, and also the handle's x position. Its sign
	/// decides the gear: zero or above is forward.
	/// </summary>
	private float gearYTargetPos = 50f;
	private bool gearinForward;
	private bool gearSliderTouched;
	private float touchStartGearYTargetPos;
	private int touchFingerId;
	private Vector2 touchStartPos;
	private bool camButtonTouched;
	private float camTouchStartTime;
	private int camTouchFingerId;
	private Vector2 camTouchStartPos;
	private Vector2 camTouchDrift;
	private float touchDriftMagnitude;

	// Use this for initialization
	void Start () {
		gas = 0;
		turn = 0;
		gearinForward = true;
		isCalibrated = false;
	}

	/// <summary>
	/// Stores the current orientation and acceleration as the neutral tilt. Update calls this again
	/// whenever the orientation no longer matches.
	/// </summary>
	public void Calibrate()
	{
		calibratedOrinetation = Screen.orientation;
		calibrationAcceleration = Input.acceleration;
		tiltMuliplier = 3;
		isCalibrated = true;
	}

	// Update is called once per frame
	void Update () {
		
		if (isTiltControl)
		{
			// Recalibrates while the parking-spot preview runs, so the phone's position as play
			// starts becomes neutral.
			if (GameManager.manager.currentGameScreen == GameManager.GameScreens.onShowParkingSpot)
			{
				isCalibrated = false;
				Calibrate();
			}	

			if (isCalibrated && calibratedOrinetation == Screen.orientation)
			{			
				Vector3 crossProduct = Vector3.zero;
				float angle = 0;
				
				// The cross product of current and neutral gravity, projected on the down axis,
				// grows as the device tilts sideways away from the neutral pose.
				crossProduct = Vector3.Cross(Input.acceleration, (calibrationAcceleration));
				angle = Vector3.Dot(-Vector3.up, crossProduct);
				
				if (angle > 180)
				{
					angle -= 360;
				}
				if (angle < -180)
				{
					angle += 360;
				}
				// Negated, scaled by tiltMuliplier and clamped: a value of 0.2 gives 3 * -0.2 =
				// -0.6. SetTurn then turns the on-screen wheel to match.
				rawTurn = Mathf.Clamp(tiltMuliplier * -angle, -1, 1);
				drivingWheel.SetTurn(rawTurn);
			} else {

				Calibrate();
			}
		} else {
			// With touch steering the wheel owns the value. GetTurn reverses SetTurn's sign and
			// scaling, mapping the wheel angle back to about -1..1.
			rawTurn = drivingWheel.GetTurn();
		}

		// Runs after the steering read, so keyboard steering replaces tilt or wheel steering on
		// non-touch devices.
		if (!Input.touchSupported) NonTouchDevice();

		if (GameManager.playingTutorial && Mathf.Abs(rawTurn) > .3f) GameManager.manager.TutorialCountIncrement(1006);

		// Outside play the car is held with full brake and no gas, while turn keeps its last
		// value.
		if (gameManager.currentGameScreen == GameManager.GameScreens.onGame)
		{						
			gas = rawGas;
			brake = rawBrake;
			turn = rawTurn;
			
		} else {					
			gas = 0;
			brake = 1;
		}
		
		// Lerping by deltaTime*5 eases each pedal toward its target; full brake tilts it 20
		// degrees and lowers it 50 units. Gas uses its absolute value, so reverse throttle presses
		// the pedal too.
		brakePedal.localRotation = Quaternion.Lerp(brakePedal.localRotation, Quaternion.Euler(-brake * 20,0,0), Time.deltaTime * 5);
		brakePedal.localPosition = Vector3.Lerp(brakePedal.localPosition, -Vector3.up * brake * 50, Time.deltaTime * 5);
		
		gasPedal.localRotation = Quaternion.Lerp(gasPedal.localRotation, Quaternion.Euler(-Mathf.Abs(gas) * 20,0,0), Time.deltaTime * 5);
		gasPedal.localPosition = Vector3.Lerp(gasPedal.localPosition, -Vector3.up * Mathf.Abs(gas) * 50, Time.deltaTime * 5);
				
		
		
		// touch interface for gear shifting and camera mode
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.touches[i];
			switch (touch.phase)
			{
			case TouchPhase.Began:

				Ray ray = uiCamera.ScreenPointToRay( new Vector3 (touch.position.x,  touch.position.y, 0f) );
				RaycastHit hit;
				// Only bit 10 is set, so the ray can hit colliders on layer 10 only.
				LayerMask mask = 1 << 10;

				if ( Physics.Raycast( ray, out hit, Mathf.Infinity, mask.value ))
				{	

					if (hit.collider == gearHandleCollider)
					{
						gearSliderTouched = true;
						touchFingerId = touch.fingerId;
						touchStartPos = touch.position;
						// Remembers the slider value at touch start so the drag moves it relative
						// to where it was.
						touchStartGearYTargetPos = gearYTargetPos;
					} 
					else if (hit.collider == hudCameraCollider)
					{
						camButtonTouched = true;
						camTouchStartTime = Time.time;
						camTouchFingerId = touch.fingerId;
						camTouchStartPos = touch.position;
					}
				}
				break;
			case TouchPhase.Stationary:
			case TouchPhase.Moved:
				if (touch.fingerId == touchFingerId && gearSliderTouched)
				{
					// Vertical drag as a fraction of screen height, times 400. Dragging down a
					// quarter of the screen from 50 gives 50 - 100 = -50, the reverse end.
					float yScale = (touch.position.y - touchStartPos.y) / Screen.height;
					gearYTargetPos = touchStartGearYTargetPos + (yScale * 400);
					gearYTargetPos = Mathf.Clamp(gearYTargetPos, -50, 50);
				} 
				else if (touch.fingerId == camTouchFingerId && camButtonTouched)

				{
					// Drift is measured in screen heights. Beyond 0.25 it is scaled back to length
					// 0.25; beyond 0.5 the drag is dropped and a zero drift is sent.
					camTouchDrift = (touch.position - camTouchStartPos) / Screen.height;
					touchDriftMagnitude = camTouchDrift.magnitude;
					if (touchDriftMagnitude > .25f)
					{
						if (touchDriftMagnitude > .5f)
						{
							camButtonTouched = false;
							camTouchFingerId = -1;
							camTouchDrift = Vector2.zero;
						}
						else
						{
							camTouchDrift = .25f * camTouchDrift / touchDriftMagnitude;
						}
					}							
					CameraControl.cameraControl.CameraTouchDrift(camTouchDrift);
					
					if (GameManager.playingTutorial && touchDriftMagnitude > .2f)
					{
						GameManager.manager.TutorialCountIncrement(1008);
					}
				}
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (touch.fingerId == touchFingerId && gearSliderTouched)
				{
					touchFingerId = -1;
					gearSliderTouched = false;
					// Releasing snaps the slider to an end. The sound plays only if the side
					// changed since the touch began, at pitch 1 for forward and 0.7 for reverse.
					gearYTargetPos = gearYTargetPos >= 0 ? 50 : -50;
					if (Mathf.Sign(touchStartGearYTargetPos) != Mathf.Sign(gearYTargetPos))
					{
						gearSound.Play();
						gearSound.pitch = gearYTargetPos >= 0 ? 1 : .7f;
					}
					
					if (GameManager.playingTutorial)
					{
						if (gearYTargetPos == -50)
						{
							GameManager.manager.TutorialCountIncrement(1003);
						}
						else if (gearYTargetPos == 50)
						{
							GameManager.manager.TutorialCountIncrement(1004);
						}
					}
					
				} 
				else if (touch.fingerId == camTouchFingerId && camButtonTouched)
				{
					camButtonTouched = false;
					camTouchFingerId = -1;					

					CameraControl.cameraControl.CameraTouchDrift(Vector2.zero);

					// A release within half a second and with under 0.025 screen heights of drift
					// counts as a tap. In the tutorial a tap switches camera only while the mode
					// is 1, and the break then skips the tutorial count below.
					if (Time.time < camTouchStartTime + .5f && camTouchDrift.magnitude < .025f) {
						if (!GameManager.playingTutorial || (GameManager.playingTutorial && CameraControl.cameraControl.currentCameraMode == 1)) {
							CameraControl.cameraControl.CameraButtonClicked ();
							break;
						}
					}
					if (GameManager.playingTutorial)
					{
						GameManager.manager.TutorialCountIncrement(1008);
					}
				}				
				break;
			}
		}		

		// The gear follows the slider every frame; the handle turns at up to 120 degrees and moves
		// at up to 300 units per second.
		gearinForward = gearYTargetPos >= 0;
		gearHandle.localRotation = Quaternion.RotateTowards(gearHandle.localRotation, Quaternion.Euler(0f, 0f, -gearYTargetPos * 0.4f), Time.deltaTime * 120f);
		gearHandle.localPosition = Vector3.MoveTowards(gearHandle.localPosition, new Vector3(gearYTargetPos, 0, 0), Time.deltaTime * 300f);




		if (GameManager.playingTutorial)
		{
			// This runs after the pedal animation, so the pedals still move while the car gets no
			// gas or brake. tutorialGas keeps the throttle the player gave.
			tutorialGas = gas; //to show the speed in tutorial. 
			gas = 0;
			brake = 0;
		}
	}

	void NonTouchDevice()
	{

		// The Q key stands in for the camera button, with the mouse acting as the dragging finger;
		// drift handling mirrors the touch path.
		if (Input.GetKeyDown(KeyCode.Q) && GameManager.manager.currentGameScreen == GameManager.GameScreens.onGame && hudCameraCollider.gameObject.activeInHierarchy){
			camButtonTouched = true;
			camTouchStartTime = Time.time;
			camTouchStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}

		if( camButtonTouched){
			camTouchDrift = (new Vector2(Input.mousePosition.x, Input.mousePosition.y) - camTouchStartPos) / Screen.height;
			touchDriftMagnitude = camTouchDrift.magnitude;
			if (touchDriftMagnitude > .25f)
			{
				if (touchDriftMagnitude > .5f)
				{
					camButtonTouched = false;
					camTouchFingerId = -1;
					camTouchDrift = Vector2.zero;
				}
				else
				{
					camTouchDrift = .25f * camTouchDrift / touchDriftMagnitude;
				}
			}							
			CameraControl.cameraControl.CameraTouchDrift(camTouchDrift);			
			if (GameManager.playingTutorial && touchDriftMagnitude > .2f)
			{
				GameManager.manager.TutorialCountIncrement(1008);
				camButtonTouched = false;
				CameraControl.cameraControl.CameraTouchDrift(Vector2.zero);
			}


			if (Input.GetKeyUp (KeyCode.Q)) {
				camButtonTouched = false;
				CameraControl.cameraControl.CameraTouchDrift(Vector2.zero);

				if (Time.time < camTouchStartTime + .5f && camTouchDrift.magnitude < .025f) {
					if (!GameManager.playingTutorial || (GameManager.playingTutorial && CameraControl.cameraControl.currentCameraMode == 1)) {
						CameraControl.cameraControl.CameraButtonClicked ();
					}
				}
				if (GameManager.playingTutorial && touchDriftMagnitude > .05f)
				{
					GameManager.manager.TutorialCountIncrement(1008);
				}
			}
		}

		// The Vertical axis is clamped to 0..1, so backward keys give no gas. The gear supplies
		// the sign.
		rawGas = Mathf.Clamp01(Input.GetAxis("Vertical")) * (gearinForward ? 1f : -1f);
		if (Input.GetKeyUp(KeyCode.W))
		{
			GameManager.manager.TutorialCountIncrement(1001);
		}
		rawTurn = Input.GetAxis("Horizontal");
		
		// Brake is fully on from Space press to release, with no partial values.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			rawBrake = 1;
		} else if (Input.GetKeyUp(KeyCode.Space))
		{
			rawBrake = 0;
			GameManager.manager.TutorialCountIncrement(1002);
		}
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			ToggleGear(true);
			gearSound.Play();
			gearSound.pitch = gearinForward ? 1 : .7f;
			GameManager.manager.TutorialCountIncrement(1004);
		}
		if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			ToggleGear(false);
			gearSound.Play();
			gearSound.pitch = gearinForward ? 1 : .7f;
			GameManager.manager.TutorialCountIncrement(1003);
		}

		// Keyboard turn is pushed into the wheel so the steering shows on screen.
		drivingWheel.SetTurn(rawTurn);				
	}

	void GasButtonPressed(){
		rawGas = gearinForward ? 1f : -1f;
	}

	void GasButtonReleased(){
		rawGas = 0;
		GameManager.manager.TutorialCountIncrement(1001);
	}

	void BrakeButtonPressed(){
		rawBrake = 1;
	}

	void BrakeButtonReleased(){
		rawBrake = 0;
		GameManager.manager.TutorialCountIncrement(1002);
	}

	/// <summary>
	/// Flips the gear. ToggleGear also moves the slider target, so the per-frame gear check in
	/// Update agrees with the flip.
	/// </summary>
	void GearButtonClicked(){
		gearinForward = !gearinForward;
		gearSound.Play();
		gearSound.pitch = gearinForward ? 1 : .7f;
		ToggleGear(gearinForward);
	}

	private void ToggleGear(bool gearUp){
		
		gearinForward = gearUp;
		gearYTargetPos = gearinForward? 50 : -50;
	}

	/// <summary>
	/// Zeroes raw input, puts the gear in forward and snaps the handle there at once instead of
	/// animating it, then zeroes the wheel.
	/// </summary>
	public void ResetUserInput(){
		rawGas = 0;
		rawBrake = 0;
		rawTurn = 0;
		gearYTargetPos = 50;
		gearHandle.localPosition = new Vector3(gearYTargetPos, 0, 0);
		drivingWheel.ResetWheel();
	}
}
