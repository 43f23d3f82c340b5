using UnityEngine;

public class DrivingWheel : MonoBehaviour {
	
	public Transform drivingWheelTransform;
	public Transform screenPositionTransform;	
	public float steeringTurningSpeed;
	public float angleLimit;	

    public Camera gamecamera;


    private float angle;
    private float driftAngle;
    private float previousAngle;
    private bool noPreviousTouch;
	private float steeringAngle;
    private float smoothedSteeringAngle;
    private Vector2 positionOfBG;
    private Vector2 touchPosition;
	private Vector2 previousTouchPosition;
    float prevHeight, prevWidth;
	float heightDetection;
	float widthDetection;
    bool touched;


    public static DrivingWheel drivinvgWheel;

    void Start () {
        drivinvgWheel = this;
	}

    

    void UpdateScreenPosition()
    {
        positionOfBG = gamecamera.WorldToScreenPoint(screenPositionTransform.position);
        prevHeight = Screen.height;
        prevWidth = Screen.width;
        heightDetection = (Screen.height) / 3.75f;
        widthDetection = (Screen.height) / 3.75f;
    }
	// Update is called once per frame
	void Update () {
        if ( prevHeight != Screen.height || prevWidth != Screen.width)
        {
            UpdateScreenPosition();
        }
        

        touched = isGameObjectTouched( positionOfBG ,  widthDetection, heightDetection);

        if (touched && Vector2.SqrMagnitude( positionOfBG - touchPosition) > 10f)
        {
			if (noPreviousTouch) {
				previousTouchPosition = touchPosition;
				noPreviousTouch = false;
			} else {
                angle = Mathf.Atan2(touchPosition.x - positionOfBG.x, touchPosition.y - positionOfBG.y) * Mathf.Rad2Deg;
                previousAngle = Mathf.Atan2(previousTouchPosition.x - positionOfBG.x, previousTouchPosition.y - positionOfBG.y) * Mathf.Rad2Deg;
				driftAngle = previousAngle - angle;
				if (driftAngle < -300)
				{
					driftAngle = (previousAngle - angle + 360) % 360;
				} else if (driftAngle > 300) {
					driftAngle = (previousAngle - angle - 360) % 360;
				}
				
				float oldSteeringAngle = steeringAngle;
				steeringAngle += driftAngle / 2;
				steeringAngle = eulerAngleTreamtment(steeringAngle);
				if (steeringAngle > angleLimit || steeringAngle < -angleLimit) {
					steeringAngle = oldSteeringAngle;
				}

				previousTouchPosition = touchPosition;
			}
		} else {
			steeringAngle *= 0.98f;
			if (Mathf.Abs(steeringAngle) < 0.001f) {
				steeringAngle = 0;
			}
			noPreviousTouch = true;
        }


		smoothedSteeringAngle += (steeringAngle - smoothedSteeringAngle) * Time.deltaTime * 10;
        drivingWheelTransform.localRotation = Quaternion.Euler(0, 0, smoothedSteeringAngle) * Quaternion.Euler(0, 0, smoothedSteeringAngle);
	}

    public void SetTurn(float turn)
    {
        steeringAngle = -turn * angleLimit;
    }

    public float GetTurn()
    {
        return -steeringAngle / angleLimit;
    }

    public void ResetWheel()
    {
        steeringAngle = 0;
        smoothedSteeringAngle = 0;
        drivingWheelTransform.localRotation = Quaternion.identity;
    }

    float eulerAngleTreamtment(float angle)
	{
		if (angle > 180f) {
			angle -= 360;
		} 
		else if (angle < -180f) {
			angle += 360;
		}
		return angle;
	}

    bool isGameObjectTouched(Vector3 screenPosition, float xSize, float ySize)
    {
#if UNITY_IOS || UNITY_ANDROID
        int tCount = Input.touchCount;
        for (int i = 0; i < tCount ;  ++i)
        {
            Touch t = Input.touches[i];
            Vector3 relativeScreenPos = (Vector3)t.position - screenPosition;
            if (Mathf.Abs(relativeScreenPos.x) < xSize && Mathf.Abs(relativeScreenPos.y) < ySize)
            {                
                touchPosition =  t.position;
                return true;
            }
        }        
#endif
        return false;
    }
}
