/*
 * Shows each remote car's front-wheel steering to the other players. The local player sends its
 * front-left wheel's world rotation to the server every physics step. The server stores it in a
 * synced field, and every non-local copy of the car applies that one rotation to both front
 * wheels.
 */
using Mirror;
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    public class CarTireRotationSync : NetworkBehaviour
    {
        [SerializeField] private Transform frontLeftWheelTransform;
        [SerializeField] private Transform frontRightWheelTransform;
        [SerializeField] private Transform rearLeftWheelTransform;
        [SerializeField] private Transform rearRightWheelTransform;



        [SyncVar] Quaternion frontTiresRotation;

        private void Start()
        {
            
        }

        private void FixedUpdate()
        {
            if (isLocalPlayer)
            {
                CmdSetYRotationFrontTires(frontLeftWheelTransform.rotation);
            } else
            {
                frontLeftWheelTransform.rotation = frontTiresRotation;
                frontRightWheelTransform.rotation = frontTiresRotation;
            }
        }

        [Command]
        void CmdSetYRotationFrontTires( Quaternion rotation )
        {
            frontTiresRotation = rotation;
        }
    }
}
