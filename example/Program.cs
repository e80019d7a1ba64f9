// The start: plays both minigames on the stand-ins, as a host would, and prints what the game's
// scripts did.
using System;
using System.Linq;
using Mirror;
using Multiplayer.Minigames.CarRacing;
using Multiplayer.Minigames.LaserJumping;
using UnityEngine;
using UnityEngine.UI;

namespace Multiplayer.Example
{
    public static class Program
    {
        public static void Main()
        {
            Race();
            // The engine's objects and coroutines are static. Without this, the race's cars, spawn
            // points and handler would keep running in every Engine.Run the laser scene makes, and
            // its FindObjectOfType calls could find them. Input is not cleared, so it keeps the
            // race's axes.
            Engine.Clear();
            Laser();
        }

        private static void Race()
        {
            Console.WriteLine("== Car racing, on a host (its car is the local player) with a second player's car");
            var ground = Scenes.Track(true, true);
            var local = Scenes.Car(ground, Scenes.SpawnPoints[0], true, true, true);
            var other = Scenes.Car(ground, new Vector3(-3, 0, 0), true, true, false);
            // If the rear wheel gets the 50 torque the tests see at full Vertical input, the local
            // car covers 50 × 0.26 × 0.02 = 0.26 m a step, which is 13 m a second.
            local.gameObject.AddComponent<TrackPhysics>().metresPerSecondPerTorque = 0.26f;
            other.gameObject.AddComponent<TrackPhysics>().metresPerSecondPerTorque = 0.2f;
            var handler = RacingTrackGameHandler.instance;
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Horizontal", 0.25f);

            // Each pass plays one second (50 fixed steps) and then prints the order and the state
            // of both cars.
            for (int second = 1; second <= 26; second++)
            {
                if (second == 2)
                {
                    Console.WriteLine("   the local car tips onto its side");
                    // A roll of 90 lies inside TrackPhysics' 45–315 band, so the local car stops
                    // moving from here. The tests show that a local car left on its side is put
                    // back on its nearest spawn point within five seconds.
                    local.transform.rotation = Quaternion.Euler(0, 90, 90);
                }
                // Space is held only during the twelfth second. As the tests show, it sets every
                // wheel's brake torque to 3000, and TrackPhysics then holds the car still.
                Input.SetKey(KeyCode.Space, second == 12);
                Engine.Run(1);

                var wheels = Scenes.Wheels(local);
                var cars = new[] { local, other }.Select(c => c.GetComponent<RacingTrackLap>())
                    .Select(l => $"car {l.netId}: lap {l.lapsDone} running {l.carRunning} at {l.transform.position}");
                // playerOrder holds net ids as strings, which the handler fills on the server. It
                // stays empty until the first whole second has passed.
                Console.WriteLine($"{second,2}s order {string.Join(",", handler.playerOrder)} | {string.Join(" | ", cars)}");
                Console.WriteLine($"    local car: turned {local.transform.rotation}, torque {string.Join("/", wheels.Select(w => w.motorTorque))}, steer {wheels[0].steerAngle}, "
                    + $"brake {wheels[0].brakeTorque}, friction {wheels[0].forwardFriction.stiffness}/{wheels[0].sidewaysFriction.stiffness}");
            }

            Console.WriteLine("Leaderboard:");
            // Places are numbered from 1. The row shows them as "1.", "2." and so on, with the
            // name upper-cased, as the tests check.
            for (int i = 0; i < handler.playerOrder.Count; i++)
            {
                var row = Scenes.Row<LeaderboardRowElement>("placement", "playerName");
                row.SetData(i + 1, "player " + handler.playerOrder[i]);
                Console.WriteLine($"   {Scenes.Get<Text>(row, "placement").text} {Scenes.Get<Text>(row, "playerName").text}");
            }
        }

        private static void Laser()
        {
            Console.WriteLine();
            Console.WriteLine("== Laser jumping, on a host");
            var map = Scenes.Laser(true, true);
            // The lasers field is private and serialized, so it is read by reflection. It is the
            // same array that Scenes.Laser put in.
            var lasers = Scenes.Get<GameObject[]>(UnityEngine.Object.FindObjectOfType<LaserMinigame>(), "lasers");
            // Each group prints one digit per object, 1 on and 0 off. After the groups come the
            // game master's Anim integer, the canvas render mode and the network scene name.
            void Show(string step)
            {
                Console.WriteLine($"{step,-36} cameras main/animation {Scenes.Active(map.MainCamera, map.AnimationCamera)}, "
                    + $"arcs {Scenes.Active(map.Arcs)}, edge lasers {Scenes.Active(map.EdgeLaser)}, lasers {Scenes.Active(lasers)}, "
                    + $"Anim {map.SymetoGameMaster.GetComponent<Animator>().GetInteger("Anim")}, "
                    + $"UI {UnityEngine.Object.FindObjectOfType<Canvas>().renderMode}, scene {NetworkManager.networkSceneName}");
            }

            Show("scene loaded");
            map.Init();
            Show("Init()");
            for (int i = 0; i < map.Arcs.Length; i++)
            {
                map.EnableArc(i);
                Show($"EnableArc({i})");
            }
            map.SwitchAnimationSymeToGameMaster(1);
            Show("SwitchAnimationSymeToGameMaster(1)");
            map.EnableEdgeLasers();
            Show("EnableEdgeLasers()");
            map.EndAnimation();
            Show("EndAnimation()");
            map.PlayEndCutScene();
            Show("PlayEndCutScene()");
            // The map is on the server here, so the network scene name changes. On a client only
            // it would stay LaserJumping, as the tests show.
            map.SwitchSceneToLobby();
            Show("SwitchSceneToLobby()");

            var row = Scenes.Row<LaserMinigameLeaderboardRow>("placement", "playerName", "time");
            // 125.26 seconds shows as 02:05.26: two whole minutes and 5.26 seconds.
            row.setData("1st", "anna", 125.26f);
            Console.WriteLine("Leaderboard: " + string.Join(" ", new[] { "placement", "playerName", "time" }.Select(f => Scenes.Get<Text>(row, f).text)));
        }
    }

    /// <summary>
    /// Stands in for the physics: drives the car from spawn point to spawn point at a speed that
    /// follows its rear wheels' torque; it stands still while braking or lying on its side.
    /// </summary>
    public class TrackPhysics : MonoBehaviour
    {
        /// <summary>
        /// Metres a second for each unit of rear-left motor torque. Zero torque gives no movement.
        /// </summary>
        public float metresPerSecondPerTorque;
        /// <summary>
        /// The car heads for spawn point 1 first, since it starts at or near point 0. The index
        /// then wraps, so the car loops 1, 2, 3, 0.
        /// </summary>
        private int nextSpawnpoint = 1;

        private void FixedUpdate()
        {
            var wheel = GetComponent<CarController>().rearLeftWheelCollider;
            // eulerAngles gives each angle in [0, 360), so a roll of -90 reads as 270 and falls in
            // the lying-on-its-side band, just as 90 does.
            var roll = transform.rotation.eulerAngles.z;
            if (wheel.brakeTorque > 0 || (roll > 45 && roll < 315)) return;

            var target = Scenes.SpawnPoints[nextSpawnpoint];
            // Distance for this fixed step. For example, at torque 50 and 0.2, it is 50 × 0.2 ×
            // 0.02 = 0.2 m.
            float step = wheel.motorTorque * metresPerSecondPerTorque * Engine.FixedDeltaTime;
            float distance = Vector3.Distance(transform.position, target);
            // Still short of the point, so the car moves step metres along the straight line. For
            // example, 20 m away with a 0.26 m step, it moves 1.3% of the offset.
            if (distance > step)
            {
                transform.position += (target - transform.position) * (step / distance);
                return;
            }
            // Close enough to reach the point this step: the car lands exactly on it, drops any
            // leftover step and aims at the next point.
            transform.position = target;
            nextSpawnpoint = (nextSpawnpoint + 1) % Scenes.SpawnPoints.Length;
        }
    }
}
