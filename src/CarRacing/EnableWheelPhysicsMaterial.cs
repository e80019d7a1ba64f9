/*
 * Each physics step, while the wheel touches ground, sets the wheel's forward and sideways
 * friction stiffness to the static friction of the ground collider's physics material.
 */
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    public class EnableWheelPhysicsMaterial : MonoBehaviour
    {
        WheelCollider wheel;

        void Start()
        {
            wheel = GetComponent<WheelCollider>();
        }

        void FixedUpdate()
        {
            if (wheel.GetGroundHit(out WheelHit hit))
            {
                // The friction curves are structs, so each one is copied, changed and assigned
                // back.
                var forwardFriction = wheel.forwardFriction;
                forwardFriction.stiffness = hit.collider.material.staticFriction; 
                wheel.forwardFriction = forwardFriction;

                var sidewaysFriction = wheel.sidewaysFriction;
                sidewaysFriction.stiffness = hit.collider.material.staticFriction;
                wheel.sidewaysFriction = sidewaysFriction;
            }
        }
    }
}
