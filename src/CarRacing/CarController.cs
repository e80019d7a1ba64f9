/*
 * Drives a wheel-collider car from the local keyboard each physics step, but only while its lap
 * script reports it running and the race handler reports the race running; otherwise it holds the
 * car on full brakes. FixedUpdate reads input first, then sets motor and brake torque, then steers
 * the front wheels, and last copies each collider's pose onto its wheel mesh. Start must run
 * first, because it fetches the lap script and sets the centre of mass and wheel substeps.
 */
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    public class CarController : MonoBehaviour
    {
        /// <summary>
        /// GetInput writes these each step, and HandleMotor and HandleSteering read them later in
        /// the same FixedUpdate.
        /// </summary>
        private float horizontalInput;
        private float verticalInput;
        private float steerAngle;
        private bool isBraking;

        [SerializeField] private float maxSteeringAngle = 30f;
        [SerializeField] private float motorForce = 50f;
        /// <summary>
        /// Per-axle multipliers on motorForce; with full throttle and the defaults, each driven
        /// wheel gets 1 × 50 × 1 = 50 torque.
        /// </summary>
        [SerializeField] private float motorForceFront = 1f;
        [SerializeField] private float motorForceRear = 1f;

        [SerializeField] public WheelCollider frontLeftWheelCollider;
        [SerializeField] public WheelCollider frontRightWheelCollider;
        [SerializeField] public WheelCollider rearLeftWheelCollider;
        [SerializeField] public WheelCollider rearRightWheelCollider;

        [SerializeField] private Transform frontLeftWheelTransform;
        [SerializeField] private Transform frontRightWheelTransform;
        [SerializeField] private Transform rearLeftWheelTransform;
        [SerializeField] private Transform rearRightWheelTransform;

        /// <summary>
        /// Both can be set for all-wheel drive; with neither set, no motor torque is applied.
        /// </summary>
        [SerializeField] private bool frontWheelDrive;
        [SerializeField] private bool rearWheelDrive;

        [SerializeField] private Transform centerOfMass;

        private RacingTrackLap racingTrackLapScript;

        private void Start()
        {
            racingTrackLapScript = GetComponent<RacingTrackLap>();

            // Rigidbody.centerOfMass is in this object's local space, so the marker's
            // localPosition only matches it when the marker is a direct child.
            GetComponent<Rigidbody>().centerOfMass = centerOfMass.localPosition;
            foreach (var wheel in GetComponentsInChildren<WheelCollider>())
            {
                // Wheels use 12 substeps below 5 m/s and 10 above.
                wheel.ConfigureVehicleSubsteps(5, 12, 10);
            }
        }

        private void Update()
        {
        }

        private void FixedUpdate()
        {
            // No input is read until this car is running and the race has started; the car is held
            // on its brakes, so cars stay still before the start and after the finish.
            if (!racingTrackLapScript.carRunning || !RacingTrackGameHandler.instance.gameRunning)
            {
                verticalInput = 0f;
                isBraking = true;
                // Steering and wheel meshes are not updated on this path, so the last steer angle
                // and mesh pose stay as they were.
                HandleMotor();
                return;
            }

            GetInput();
            HandleMotor();
            HandleSteering();
            UpdateWheels();
        }

        private void GetInput()
        {
            horizontalInput = Input.GetAxis("Horizontal");
            verticalInput = Input.GetAxis("Vertical");
            isBraking = Input.GetKey(KeyCode.Space);
            
        }

        private void HandleSteering()
        {
            // Axis input lies in -1..1, so with the 30 degree limit an input of -0.5 gives -15
            // degrees.
            steerAngle = maxSteeringAngle * horizontalInput;
            frontLeftWheelCollider.steerAngle = steerAngle;
            frontRightWheelCollider.steerAngle = steerAngle;
        }

        private void HandleMotor()
        {
            if (frontWheelDrive)
            {
                frontLeftWheelCollider.motorTorque = verticalInput * motorForce * motorForceFront;
                frontRightWheelCollider.motorTorque = verticalInput * motorForce * motorForceFront;
            }
                
            if (rearWheelDrive)
            {
                rearLeftWheelCollider.motorTorque = verticalInput * motorForce * motorForceRear;
                rearRightWheelCollider.motorTorque = verticalInput * motorForce * motorForceRear;
            }
                

            // Braking is all or nothing: all four wheels get 3000 while Space is held and 0
            // otherwise, which releases any earlier brake.
            var brakeForce = isBraking ? 3000f : 0f;
            frontLeftWheelCollider.brakeTorque = brakeForce;
            frontRightWheelCollider.brakeTorque = brakeForce;
            rearLeftWheelCollider.brakeTorque = brakeForce;
            rearRightWheelCollider.brakeTorque = brakeForce;
        }

        private void UpdateWheels()
        {
            UpdateWheelPos(frontLeftWheelCollider, frontLeftWheelTransform);
            UpdateWheelPos(frontRightWheelCollider, frontRightWheelTransform);
            UpdateWheelPos(rearLeftWheelCollider, rearLeftWheelTransform);
            UpdateWheelPos(rearRightWheelCollider, rearRightWheelTransform);
        }

        private void UpdateWheelPos(WheelCollider wheelCollider, Transform trans)
        {
            wheelCollider.GetWorldPose(out Vector3 pos, out Quaternion rot);
            trans.rotation = rot;
            trans.position = pos;
        }
    }
}
