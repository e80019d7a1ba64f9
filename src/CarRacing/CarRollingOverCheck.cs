/*
 * Puts the local player's car back on the track when it stays tipped over. Start gathers the
 * tagged spawn points and starts a loop for the local player only. The loop checks the roll angle
 * every 2.5 seconds and checks again 2 seconds later. When both checks find the car tipped, it
 * moves the car to the nearest spawn point and clears its motor torque and velocities.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    public class CarRollingOverCheck : NetworkBehaviour
    {
        private Vector3 lastPosition;
        private Quaternion lastRotation;

        public const string SpawnpointTag = "RacingTrackSpawnPoint";

        private Transform[] spawnpoints;

        private CarController carController;

        // Start is called before the first frame update
        void Start()
        {
            spawnpoints = GameObject.FindGameObjectsWithTag(SpawnpointTag).Select(x => x.transform).ToArray();
            carController = GetComponent<CarController>();

            // Only the owning client runs the check and moves its own car.
            if (isLocalPlayer) StartCoroutine(CheckRollingOver());
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        IEnumerator CheckRollingOver()
        {
            while (true)
            {
                yield return new WaitForSeconds(2.5f);
                
                if (rolledOver())
                {
                    // Waiting and checking a second time lets a car that rights itself keep going
                    // without a reset.
                    yield return new WaitForSeconds(2f);

                    if (rolledOver())
                    {
                        print("Rolled over " + ((int)this.transform.localRotation.eulerAngles.z).ToString());

                        Transform nearestSpawnpoint = FindNearestSpawnPoint();
                        transform.position = nearestSpawnpoint.position;
                        transform.rotation = nearestSpawnpoint.rotation;
                        
                        // Motor torque is cleared here so the car does not drive off the spawn
                        // point at once, until CarController sets torque again on its next physics
                        // step.
                        carController.frontLeftWheelCollider.motorTorque = 0;
                        carController.frontRightWheelCollider.motorTorque = 0;
                        carController.rearLeftWheelCollider.motorTorque = 0;
                        carController.rearRightWheelCollider.motorTorque = 0;

                        var rb = GetComponent<Rigidbody>();
                        rb.angularVelocity = Vector3.zero;
                        rb.velocity = Vector3.zero;
                    }
                }
            }
            
        }

        private bool rolledOver(int angleZ = 50, int angleX = 20)
        {
            // Euler z lies in 0..360, so with angleZ 50 the car counts as rolled over for z from
            // 50 to 310: 30 and 330 count as upright, while 90 does not.
            var zAngle = (int)this.transform.localRotation.eulerAngles.z;

            var upperThreshold = 360 - angleZ;

            var rolledOverZ = zAngle <= upperThreshold && zAngle >= angleZ;

            return rolledOverZ;
        }
        private Transform FindNearestSpawnPoint()
        {
            // Stays null, and is returned as null, when Start found no spawn points.
            Transform nearest = null;
            float minDistance = float.MaxValue;

            foreach (var spawnpoint in spawnpoints)
            {
                float distance = Vector3.Distance(transform.position, spawnpoint.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearest = spawnpoint;
                }
            }

            return nearest;
        }
    }
}
