/*
 * Drives a wheeled vehicle from InputManager values, or by steering toward the nodes of an AIPath.
 * It turns gas, brake and turn into wheel-collider torques and into front-wheel angles where the
 * outer wheel turns less than the inner one. Update reads the controls, sets steering, checks
 * parking, drives the engine and brake audio and watches the attached connectingRigidbody.
 * FixedUpdate applies torques, speed caps and brake drag, and stores the speed that Update reads.
 * Collisions, including ones passed in through CollisionFromOutside, count toward a three-hit
 * limit. Start must run before either snap method, since both reuse the pose and attached-body
 * offset it records.
 */
using UnityEngine;

public class PlayerVehicle: MonoBehaviour
{
  public enum VehicleType
  {
    Coupe,
    HeavyTruck,
    Limo,
    PickupTruck
  }

  /// <summary>
  /// Added once to the rigidbody's centre of mass in Start, in the rigidbody's local space.
  /// </summary>
  public Vector3 centerOfMassOffSet;

  public Transform leftTurnWheel;
  public Transform rightTurnWheel;

  public Transform[] driveWheels;
  public WheelEffects[] movingWheels;
  /// <summary>
  /// driveWheels only supplies the loop count; this array is indexed with the same counter, so it
  /// needs at least as many entries.
  /// </summary>
  public WheelCollider[] driveWheelColliders;

  public Rigidbody engineRigidbody;
  /// <summary>
  /// Placed relative to the engine body on snaps and made kinematic while paused; PickupTruck
  /// vehicles need it set, because Update reads it without a null check.
  /// </summary>
  public Rigidbody connectingRigidbody;

  public Vector3[] cameraOffSets;

  public Transform[] parkingCorners;

  public AudioSource engineLoopSound;
  public AudioSource brakeLoopSound;
  public AudioSource crashSound;

  /// <summary>
  /// Motor torque per unit of gas; brakePush is likewise brake torque per unit of brake, both
  /// applied to every drive wheel collider.
  /// </summary>
  public float typrePush = 5000.0f;
  public float brakePush = 10000.0f;

  public float maxTurnAngle = 20.0f;
  public float topSpeed = 10.0f;

  /// <summary>
  /// Width and length feed only the steering geometry in Update; they are not read from any
  /// collider.
  /// </summary>
  public float carWidth = 1.5f;
  public float carLength = 3.0f;

  public Transform lookAtTransform;

  [HideInInspector]
  public bool vehicleControlEnabled = true;

  private bool aIControlled = false;
  private AIPath aIPath;

  [HideInInspector]
  public ParkingSpot targetParkingSpot;

  public VehicleType vehicleType;

  private float gas;
  private float brake;
  private float turn;

  /// <summary>
  /// Loop counter shared by several methods; OnCollisionEnter declares its own local i instead.
  /// </summary>
  private int i;

  private Transform thisTransform;
  /// <summary>
  /// FixedUpdate writes rigidbody speed times 3.6 here, so the parking, pitch, brake-volume and
  /// crash-volume code all reads that scaled value.
  /// </summary>
  private float vehicleSpeed = 0.0f;

  private Transform closestNode;
  private Transform prevClosestNode;
  private int currentNodeNumber;

  private Vector3 startingPosition;
  private Quaternion startingRotation;

  private Vector3 connectingRigidBodyRelativePosition;
  private Quaternion connectingRigidBodyRotation;

  /// <summary>
  /// Time of the last snap; the attached-body check in Update waits 0.25 s after it so the body can
  /// settle.
  /// </summary>
  private float snapMoveTime;

  private bool vehiclePaused;

  private Vector3 pausedVelocity;
  private Vector3 connectingRigidBodyPauseVelocity;

  private float pausedMotorTorque;
  private float pausedBrakeTorque;

  private bool controlsTouched;

  [HideInInspector]
  public bool vehicleParked;
  [HideInInspector]
  public bool vehicleCollided;
  [HideInInspector]
  public bool lostTheBall;

  [HideInInspector]
  public bool soundsEnabled;

  /// <summary>
  /// Raw bit mask, not a layer index, that every parking corner must overlap.
  /// </summary>
  private LayerMask parkingSpotLayer = 0x4000;

  /// <summary>
  /// Set per VehicleType in Start; the parking check runs only while the speed is below this value.
  /// </summary>
  private float parkingSpeedLimit;

  /// <summary>
  /// Reset on each snap; three counted hits set vehicleCollided, and lastCollisionTime blocks new
  /// hits for 0.75 s.
  /// </summary>
  private int collisionCount = 0;
  private float lastCollisionTime = 0.0f;

  private void Start()
  {
    // A Rigidbody on this object is preferred over one found in children; one of the two must
    // exist for the lines below.
    if(engineRigidbody == null)
    {
      if(GetComponent<Rigidbody>())
      {
        engineRigidbody = GetComponent<Rigidbody>();
      }
      else
      {
        engineRigidbody = GetComponentInChildren<Rigidbody>();
      }
    }

    // All positions, directions and snaps use the rigidbody's transform, which may belong to a
    // child object rather than this one.
    thisTransform = engineRigidbody.transform;

    engineRigidbody.centerOfMass += centerOfMassOffSet;

    startingPosition = thisTransform.position;
    startingRotation = thisTransform.rotation;

    if(connectingRigidbody)
    {
      // Offset and rotation of the attached body in the engine body's local frame, so snaps can
      // rebuild the pair in the same arrangement at any target pose.
      connectingRigidBodyRelativePosition = thisTransform.InverseTransformPoint(connectingRigidbody.position);
      connectingRigidBodyRotation = Quaternion.Inverse(thisTransform.rotation) * connectingRigidbody.rotation;
    }

    // Each VehicleType value sets both fields, and engineLoopSound must be assigned.
    switch(vehicleType)
    {
      case VehicleType.Coupe:
      {
        parkingSpeedLimit = 0.75f;
        engineLoopSound.volume = 0.65f;
        break;
      }
      case VehicleType.HeavyTruck:
      {
        parkingSpeedLimit = 1.25f;
        engineLoopSound.volume = 0.75f;
        break;
      }
      case VehicleType.Limo:
      {
        parkingSpeedLimit = 0.9f;
        engineLoopSound.volume = 0.65f;
        break;
      }
      case VehicleType.PickupTruck:
      {
        parkingSpeedLimit = 0.75f;
        engineLoopSound.volume = 0.55f;
        break;
      }
    }
  }

  private void Update()
  {
    if(aIControlled)
    {
      if(closestNode == null)
      {
        // A node lookup happens only while none is held; after that the path is followed with
        // GetNextNode.
        aIPath.GetClosestNode(thisTransform.position, out closestNode, out prevClosestNode, out currentNodeNumber);
      }

      if(closestNode != null)
      {
        Vector3 targetDirection = closestNode.position - thisTransform.position;
        float distance = targetDirection.magnitude;

        // Within one unit of the node the next one is requested, but this frame still steers by
        // the old node's direction.
        if(distance < 1.0f)
        {
          aIPath.GetNextNode(out closestNode, out prevClosestNode, ref currentNodeNumber);
        }

        targetDirection /= distance;

        float forwardDot = Vector3.Dot(thisTransform.forward, targetDirection);
        float sideDot = Vector3.Dot(thisTransform.right, targetDirection);

        int dir = 1;

        if(Mathf.Abs(Mathf.Atan(sideDot / forwardDot) * Mathf.Rad2Deg) >= maxTurnAngle)
        {
          dir = -1;
        }

        // Gas follows how far the node lies ahead and turn how far it lies to the right; a node
        // behind gives negative gas, so the vehicle reverses toward it.
        gas = Mathf.Clamp(forwardDot, -1.0f, 1.0f);
        turn = Mathf.Clamp(sideDot, -1.0f, 1.0f);
      }
    }
    else
    {
      // Input is read only while control is enabled, the vehicle is unpaused, the camera is not
      // showing the parking spot and the game screen is active; otherwise gas is cut and the brake
      // held fully on.
      if(vehicleControlEnabled && !vehiclePaused && !CameraControl.cameraControl.showingTheParkingSpot && GameManager.manager.currentGameScreen == GameManager.GameScreens.onGame)
      {
        gas = InputManager.gas;
        brake = InputManager.brake;
        turn = InputManager.turn;

        // The play timer starts on the first non-zero gas or turn and then keeps running; brake
        // alone does not start it, and a tutorial holds it off.
        if(!controlsTouched)
        {
          if(gas != 0.0f || turn != 0.0f)
          {
            controlsTouched = true;
          }
        }
        if(GameManager.playingTutorial)
        {
          controlsTouched = false;
        }

        if(controlsTouched)
        {
          GameManager.manager.playTime -= Time.deltaTime;
        }
      }
      else
      {
        gas = 0.0f;
        brake = 1.0f;
      }
    }

    float leftAngle = 0.0f;
    float rightAngle = 0.0f;
    float innerTurnRadius;

    // The inner wheel gets turn * maxTurnAngle and the outer wheel the smaller angle aimed at the
    // same turning centre. With carLength 3, carWidth 1.5, maxTurnAngle 20 and turn 0.5: right
    // 10°, inner radius 3 / tan 10° ≈ 17.01, left atan(3 / 18.51) ≈ 9.21°. For turn -0.5 every
    // sign flips. The dead band keeps tan 0 out of the division.
    if(turn < -0.00001f)
    {
      leftAngle = turn * maxTurnAngle;

      innerTurnRadius = carLength / Mathf.Tan(leftAngle * Mathf.Deg2Rad);
      rightAngle = Mathf.Rad2Deg * Mathf.Atan(carLength / (innerTurnRadius - carWidth));
    }
    else if(turn > 0.00001f)
    {
      rightAngle = turn * maxTurnAngle;

      innerTurnRadius = carLength / Mathf.Tan(rightAngle * Mathf.Deg2Rad);
      leftAngle = Mathf.Rad2Deg * Mathf.Atan(carLength / (carWidth + innerTurnRadius));
    }

    leftTurnWheel.localRotation = Quaternion.Euler(0.0f, leftAngle, 0.0f);
    rightTurnWheel.localRotation = Quaternion.Euler(0.0f, rightAngle, 0.0f);

    // Parked only if every corner marker overlaps the parking layer within 0.1; an empty
    // parkingCorners counts as parked, and outside these conditions the flag keeps its last value.
    if(vehicleControlEnabled && !vehiclePaused && vehicleSpeed < parkingSpeedLimit)
    {
      vehicleParked = true;

      for(i = 0; i < parkingCorners.Length; i++)
      {
        if(!Physics.CheckSphere(parkingCorners[i].position, 0.1f, parkingSpotLayer))
        {
          vehicleParked = false;
          break;
        }
      }
    }

    if(soundsEnabled)
    {
      if(!engineLoopSound.isPlaying)
      {
        engineLoopSound.Play();
      }

      if(vehicleType == VehicleType.HeavyTruck || vehicleType == VehicleType.PickupTruck)
      {
        // Pitch runs from 0.75 at rest to 1.0 at full gas and top speed; gas 1 at half topSpeed
        // gives 0.75 + 0.125 + 0.0625 = 0.9375.
        engineLoopSound.pitch = 0.75f + 0.125f * Mathf.Abs(gas) + 0.125f * Mathf.Abs(vehicleSpeed / topSpeed);
      }
      else
      {
        engineLoopSound.pitch = 0.75f + 0.125f * Mathf.Abs(gas) + 0.125f * Mathf.Abs(vehicleSpeed / topSpeed);

        // During a tutorial these types take pitch from the tutorial gas alone, from 0.5 to 1.0.
        if(GameManager.playingTutorial)
        {
          engineLoopSound.pitch = 0.5f + 0.5f * Mathf.Abs(InputManager.tutorialGas);
        }
      }

      // Brake volume scales with brake and speed and is muted at speeds up to 1; a truck at
      // topSpeed under full brake gets 0.75 * 0.3 = 0.225.
      if(vehicleSpeed > 1.0f)
      {
        if(!brakeLoopSound.isPlaying)
        {
          brakeLoopSound.Play();
        }

        if(vehicleType == VehicleType.HeavyTruck || vehicleType == VehicleType.PickupTruck)
        {
          brakeLoopSound.volume = 0.75f * brake * (0.3f * vehicleSpeed / topSpeed);
        }
        else
        {
          brakeLoopSound.volume = 0.5f * brake * (0.3f * vehicleSpeed / topSpeed);
        }
      }
      else
      {
        brakeLoopSound.volume = 0.0f;
      }
    }

    // The attached body counts as lost once its position in the vehicle's frame leaves x in [-1.6,
    // 1.6] or z in [-3.75, 0]. The check is skipped while the body is kinematic and for 0.25 s
    // after a snap, and the flag stays set until the next snap.
    if(!lostTheBall && vehicleType == VehicleType.PickupTruck && !connectingRigidbody.isKinematic && Time.time > snapMoveTime + 0.25f)
    {
     Vector3 localBallPosition = thisTransform.InverseTransformPoint(connectingRigidbody.transform.position);

      if(localBallPosition.x < -1.6f || localBallPosition.x > 1.6f || localBallPosition.z < -3.75f || localBallPosition.z > 0.0f)
      {
        lostTheBall = true;
      }
    }
  }

  private void FixedUpdate()
  {
    // Physics keeps running behind the completed, failed, pause and achievement screens, so the
    // vehicle settles there too.
    if(GameManager.manager.currentGameScreen == GameManager.GameScreens.onGame ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameCompleted ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGameFailed ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onGamePause ||
       GameManager.manager.currentGameScreen == GameManager.GameScreens.onShowAchievements)
    {
      vehicleSpeed = engineRigidbody.velocity.magnitude;

      Vector3 velocityDir = engineRigidbody.velocity / vehicleSpeed;

      // Counts as forward unless the velocity points more than slightly backwards, so sideways
      // sliding also counts as forward.
      bool movingForward = Vector3.Dot(velocityDir, thisTransform.forward) < -0.1f ? false : true;

      for(i = 0; i < driveWheels.Length; i++)
      {
        driveWheelColliders[i].motorTorque = gas * typrePush;
        driveWheelColliders[i].brakeTorque = brake * brakePush;
      }

      // Below topSpeed, braking also scales velocity down each step, more strongly the slower the
      // vehicle: with topSpeed 10, speed 5 and full brake the factor is 1 - 0.01 * 0.5 = 0.995.
      if(vehicleSpeed < topSpeed)
      {
        engineRigidbody.velocity *= 1.0f - 0.01f * brake * (topSpeed - vehicleSpeed) / topSpeed;
      }

      if(vehicleType == VehicleType.PickupTruck)
      {
        float angleToVertical = Vector3.Angle(engineRigidbody.transform.up, Vector3.up);
        bool movingUphill = false;

        // This applies only when the velocity has a downward component and only while braking.
        // With default downward gravity, gravity.y is negative, so the force opposes velocityDir:
        // mass 1000, tilt 30° and full brake give about 1000 * 9.81 * 0.5 * 0.4 ≈ 1962.
        if(Vector3.Dot(velocityDir, -Vector3.up) > 0.0f)
        {
          movingUphill = true;
        }

        if(movingUphill)
        {
          engineRigidbody.AddForce(engineRigidbody.mass * Physics.gravity.y * Mathf.Abs(Mathf.Sin(angleToVertical * Mathf.Deg2Rad)) * velocityDir * brake * 0.4f);
        }
      }

      // Above topSpeed forward, or above half of it in reverse (5 for topSpeed 10), motor torque
      // drops to zero while brake torque stays.
      if((movingForward && vehicleSpeed > topSpeed) || (!movingForward && vehicleSpeed > topSpeed / 2.0f))
      {
        for(i = 0; i < driveWheels.Length; i++)
        {
          driveWheelColliders[i].motorTorque = 0.0f * gas * typrePush;
        }
      }

      // Scaled only after all physics use in this step, so only Update and later readers see the
      // 3.6 factor.
      vehicleSpeed *= 3.6f;
    }
  }

  private void OnCollisionEnter(Collision collision)
  {
    bool collisionSoundPlayed = false;
    float collisionSpeed = 0.0f;

    // Within 0.75 s of the last counted hit, every contact is ignored, including sound.
    if(Time.time > lastCollisionTime + 0.75f)
    {
      for(int i = 0; i < collision.contacts.Length; i++)
      {
        ContactPoint contact = collision.contacts[i];

        Collider thisCollider = contact.thisCollider;
        Collider otherCollider = contact.otherCollider;

        int thisLayer = thisCollider.gameObject.layer;
        int otherLayer = otherCollider.gameObject.layer;

        // Swaps the pair so that thisCollider is the vehicle's side. This is needed for contacts
        // forwarded through CollisionFromOutside from a body under another root, or when the
        // static side was reported first.
        if((thisCollider.attachedRigidbody == null && otherCollider.attachedRigidbody != null) || thisCollider.transform.root != thisTransform.root)
        {
          thisCollider = contact.otherCollider;
          otherCollider = contact.thisCollider;

          thisLayer = thisCollider.gameObject.layer;
          otherLayer = otherCollider.gameObject.layer;
        }

        // Speed comes from the first contact whose other collider is on layer 12 or 13; without
        // one it stays 0, and the 0.35 threshold below rejects every contact.
        if(otherLayer == 13 || otherLayer == 12)
        {
          if(collisionSpeed == 0.0f)
          {
            collisionSpeed = collision.relativeVelocity.magnitude;
          }
        }

        // Contacts between parts of one hierarchy, and wheels touching colliders without a
        // rigidbody, are dropped.
        if(thisCollider.transform.root == otherCollider.transform.root ||
           (thisCollider.name.Contains("Wheel") && otherCollider.attachedRigidbody == null) ||
           (otherCollider.name.Contains("Wheel") && thisCollider.attachedRigidbody == null))
        {
          thisCollider = null;
          otherCollider = null;
        }

        if(thisCollider && otherCollider && collisionSpeed > 0.35f)
        {
          // Sound and camera shake fire once per call; a hit at 5 with topSpeed 10 plays at volume
          // 0.5.
          if(!collisionSoundPlayed)
          {
            collisionSoundPlayed = true;

            crashSound.volume = Mathf.Clamp01(collisionSpeed / topSpeed);
            crashSound.pitch = 0.5f + Random.Range(0.0f, 0.5f);
            crashSound.Play();

            CameraControl.cameraControl.ShakeCamera(collisionSpeed / topSpeed, 0.5f * collisionSpeed / topSpeed);
          }

          // Only layer 12 and 13 hits are counted, at most one per call because of the break; each
          // restarts the 0.75 s window, and the third sets vehicleCollided.
          if(otherLayer == 13 || otherLayer == 12)
          {
            collisionCount++;

            GameManager.manager.UpdateHUDLives(collisionCount);

            lastCollisionTime = Time.time;

            if(collisionCount >= 3)
            {
              vehicleCollided = true;
            }

            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Lets other objects that receive collisions for this vehicle pass them through the same filters
  /// and cooldown.
  /// </summary>
  public void CollisionFromOutside(Collision collision)
  {
    OnCollisionEnter(collision);
  }

  /// <summary>
  /// Clears hit count, flags and wheel distances and restarts the settle timer. It then places the
  /// vehicle at the target pose with zero velocity and rebuilds the attached body at its recorded
  /// offset, non-kinematic.
  /// </summary>
  public void SnapToPosition(Transform targetTransform)
  {
    vehiclePaused = false;
    vehicleCollided = false;

    collisionCount = 0;

    lostTheBall = false;

    controlsTouched = false;

    snapMoveTime = Time.time;

    thisTransform.position = targetTransform.position;
    thisTransform.rotation = targetTransform.rotation;

    engineRigidbody.velocity = Vector3.zero;

    for(i = 0; i < movingWheels.Length; i++)
    {
      movingWheels[i].totalDistanceTravelled = 0.0f;
    }

    if(connectingRigidbody)
    {
      connectingRigidbody.position = thisTransform.TransformPoint(connectingRigidBodyRelativePosition);
      connectingRigidbody.rotation = thisTransform.rotation * connectingRigidBodyRotation;
      connectingRigidbody.isKinematic = false;
      connectingRigidbody.velocity = Vector3.zero;
    }
  }

  /// <summary>
  /// Same reset as SnapToPosition, but it uses the pose recorded in Start.
  /// </summary>
  public void SnaptoStartingPosition()
  {
    vehiclePaused = false;
    vehicleCollided = false;

    collisionCount = 0;

    lostTheBall = false;

    controlsTouched = false;

    snapMoveTime = Time.time;

    thisTransform.position = startingPosition;
    thisTransform.rotation = startingRotation;

    for(i = 0; i < movingWheels.Length; i++)
    {
      movingWheels[i].totalDistanceTravelled = 0.0f;
    }

    engineRigidbody.velocity = Vector3.zero;

    if(connectingRigidbody)
    {
      connectingRigidbody.position = thisTransform.TransformPoint(connectingRigidBodyRelativePosition);
      connectingRigidbody.rotation = thisTransform.rotation * connectingRigidBodyRotation;
      connectingRigidbody.isKinematic = false;
      connectingRigidbody.velocity = Vector3.zero;
    }
  }

  /// <summary>
  /// Stores the wheel torques and body velocities, then stills the vehicle and makes the attached
  /// body kinematic; ResumeVehicleMovement restores these values, so the two calls go in pairs.
  /// </summary>
  public void PauseVehicleMovement()
  {
    vehiclePaused = true;

    pausedMotorTorque = gas * typrePush;
    pausedBrakeTorque = brake * brakePush;

    for(i = 0; i < driveWheels.Length; i++)
    {
      driveWheelColliders[i].motorTorque = 0.0f;
      driveWheelColliders[i].brakeTorque = 0.0f;
    }

    pausedVelocity = engineRigidbody.velocity;
    engineRigidbody.velocity = Vector3.zero;

    if(connectingRigidbody)
    {
      connectingRigidBodyPauseVelocity = connectingRigidbody.velocity;
      connectingRigidbody.isKinematic = true;
    }
  }

  /// <summary>
  /// The restored torques last only until FixedUpdate next recomputes them from gas and brake.
  /// </summary>
  public void ResumeVehicleMovement()
  {
    vehiclePaused = false;

    for(i = 0; i < driveWheels.Length; i++)
    {
      driveWheelColliders[i].motorTorque = pausedMotorTorque;
      driveWheelColliders[i].brakeTorque = pausedBrakeTorque;
    }

    engineRigidbody.velocity = pausedVelocity;

    if(connectingRigidbody)
    {
      connectingRigidbody.isKinematic = false;
      connectingRigidbody.velocity = connectingRigidBodyPauseVelocity;
    }
  }

  /// <summary>
  /// Zeroes torques and velocities without setting vehiclePaused, so gas and brake still feed the
  /// next FixedUpdate.
  /// </summary>
  public void StopVehicleMovement()
  {
    for(i = 0; i < driveWheels.Length; i++)
    {
      driveWheelColliders[i].motorTorque = 0.0f;
      driveWheelColliders[i].brakeTorque = 0.0f;
    }

    engineRigidbody.velocity = Vector3.zero;

    if(connectingRigidbody)
    {
      connectingRigidbody.velocity = Vector3.zero;
    }
  }

  /// <summary>
  /// Turning sounds off stops both loops but not crashSound; turning them on lets Update restart
  /// the engine loop.
  /// </summary>
  public void ToggleSounds(bool state)
  {
    soundsEnabled = state;

    if(!soundsEnabled)
    {
      engineLoopSound.Stop();
      brakeLoopSound.Stop();
    }
  }

  /// <summary>
  /// Averages totalDistanceTravelled over movingWheels; snaps reset each entry to zero.
  /// </summary>
  public float GetDistanceTravelled()
  {
    float distanceTravelled = 0.0f;

    for(i = 0; i < movingWheels.Length; i++)
    {
      distanceTravelled += movingWheels[i].totalDistanceTravelled;
    }

    distanceTravelled /= movingWheels.Length;

    return distanceTravelled;
  }

  /// <summary>
  /// Marks the rigidbody's world centre of mass plus the offset, rotated into world space, with a
  /// red sphere of radius 0.5.
  /// </summary>
  private void OnDrawGizmos()
  {
    Gizmos.color = Color.red;

    if(GetComponent<Rigidbody>())
    {
      Gizmos.DrawWireSphere(GetComponent<Rigidbody>().worldCenterOfMass + transform.rotation * centerOfMassOffSet, 0.5f);
    }

    Gizmos.color = Color.white;
  }
}
