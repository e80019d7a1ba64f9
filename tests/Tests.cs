/*
 * Checks the car racing and laser jumping scripts with xUnit: each test builds its scene through
 * Scenes, sets the static Input, advances the static Engine in 0.02 s steps and then reads the
 * results, private fields through reflection. xUnit makes a new class instance for each test, and
 * each constructor starts by emptying the engine, because the engine and Input keep their state
 * from one test to the next. The isServer, isClient and isLocalPlayer arguments pick each car's or
 * map's network role, so the server-only and local-player-only paths are tested by flipping them.
 */
using System.Linq;
using Mirror;
using Multiplayer.Example;
using Multiplayer.Minigames.CarRacing;
using Multiplayer.Minigames.LaserJumping;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: the tests run one at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Multiplayer.Tests
{
    public class CarRacingTests
    {
        private readonly Collider ground;

        /// <summary>
        /// Runs before each test on its own instance. It empties the engine and rebuilds the track
        /// with a server-and-client handler. It then resets Input, which Engine.Clear leaves alone,
        /// to full throttle, half-right steering and Space up.
        /// </summary>
        public CarRacingTests()
        {
            Engine.Clear();
            ground = Scenes.Track(true, true);
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Horizontal", 0.5f);
            Input.SetKey(KeyCode.Space, false);
        }

        private CarController Car(Vector3 position, bool isLocalPlayer = true)
        {
            return Scenes.Car(ground, position, true, true, isLocalPlayer);
        }

        [Fact]
        public void DrivingTurnsInputIntoTorqueSteeringBrakesAndWheelPoses()
        {
            var car = Car(new Vector3(5, 0, 5));
            Input.SetKey(KeyCode.Space, true);
            // One fixed step of 0.02 s. With Space held, every wheel gets 3000 brake torque while
            // the rear pair still gets 50 drive torque.
            Engine.Run(0.02f);

            Assert.Equal(new[] { 0f, 0, 50, 50 }, Scenes.Wheels(car).Select(w => w.motorTorque));
            Assert.Equal(new[] { 15f, 15, 0, 0 }, Scenes.Wheels(car).Select(w => w.steerAngle));
            Assert.All(Scenes.Wheels(car), w => Assert.Equal(3000, w.brakeTorque));
            var mesh = Scenes.Get<Transform>(car, "frontLeftWheelTransform");
            // The front-left mesh takes the collider's pose. The collider is unturned, so
            // GetWorldPose adds the 15 degree steer to y, giving Euler(0, 15, 0).
            Assert.Equal(Quaternion.Euler(0, 15, 0), mesh.rotation);
            Assert.Equal(car.frontLeftWheelCollider.transform.position, mesh.position);
            Assert.Equal(new Vector3(0, -0.4f, 0), car.GetComponent<Rigidbody>().centerOfMass);

            Input.SetKey(KeyCode.Space, false);
            Engine.Run(0.02f);
            Assert.All(Scenes.Wheels(car), w => Assert.Equal(0, w.brakeTorque));

            // Before the race runs, input changes nothing and the car is held still.
            RacingTrackGameHandler.instance.gameRunning = false;
            Input.SetAxis("Vertical", -1);
            Engine.Run(0.02f);
            Assert.Equal(0, car.rearLeftWheelCollider.motorTorque);
        }

        /// <summary>
        /// At full Vertical input, torque is the axle's motor force times 50: 0.4 gives 20 and 0.5
        /// gives 25. An axle that is not driven gets 0.
        /// </summary>
        [Theory]
        [InlineData(false, false, 0, 0)]
        [InlineData(true, false, 20, 0)]
        [InlineData(true, true, 20, 25)]
        public void OnlyTheDrivenAxleGetsTorque(bool front, bool rear, float frontTorque, float rearTorque)
        {
            var car = Car(new Vector3(5, 0, 5));
            Scenes.Set(car, "frontWheelDrive", front);
            Scenes.Set(car, "rearWheelDrive", rear);
            Scenes.Set(car, "motorForceFront", 0.4f);
            Scenes.Set(car, "motorForceRear", 0.5f);
            Engine.Run(0.02f);

            Assert.Equal(new[] { frontTorque, frontTorque, rearTorque, rearTorque }, Scenes.Wheels(car).Select(w => w.motorTorque));
        }

        [Fact]
        public void LocalCarLeftOnItsSideIsPutOnTheNearestSpawnPoint()
        {
            // The nearest spawn point is 2 at (20, 0, 20), √10 ≈ 3.2 m away, against about 17 m to
            // point 1 and 19.2 m to point 3. Point 2 is turned 90 − 90 × 2 = −90 degrees, the
            // rotation the reset gives.
            var car = Car(new Vector3(19, 0, 17));
            Engine.Run(0.02f);
            RacingTrackGameHandler.instance.gameRunning = false;
            car.transform.rotation = Quaternion.Euler(0, 0, 90);
            Scenes.Wheels(car).ToList().ForEach(w => w.motorTorque = 50);
            var body = car.GetComponent<Rigidbody>();
            body.velocity = body.angularVelocity = new Vector3(1, 2, 3);
            // 250 steps with the car on its side. The reset also zeroes the torque set just before
            // and both velocities.
            Engine.Run(5);

            Assert.Equal(Scenes.SpawnPoints[2], car.transform.position);
            Assert.Equal(Quaternion.Euler(0, -90, 0), car.transform.rotation);
            Assert.All(Scenes.Wheels(car), w => Assert.Equal(0, w.motorTorque));
            Assert.Equal(Vector3.zero, body.velocity);
            Assert.Equal(Vector3.zero, body.angularVelocity);
        }

        [Fact]
        public void CarThatRightsItselfOrIsNotTheLocalPlayerIsNotReset()
        {
            var righted = Car(new Vector3(17, 0, 2));
            var remote = Car(new Vector3(3, 0, 2), false);
            righted.transform.rotation = remote.transform.rotation = Quaternion.Euler(0, 0, 90);
            // Both cars lie on their sides for 3 s. Then one is set upright and both get 5 s more,
            // yet neither moves: the righted car is upright, and the other is not the local
            // player.
            Engine.Run(3);
            righted.transform.rotation = Quaternion.identity;
            Engine.Run(5);

            Assert.Equal(new Vector3(17, 0, 2), righted.transform.position);
            Assert.Equal(new Vector3(3, 0, 2), remote.transform.position);
        }

        [Fact]
        public void CopyThatIsNotTheLocalPlayerShowsTheFrontTyreRotationTheCommandStored()
        {
            var car = Car(new Vector3(5, 0, 5));
            Engine.Run(0.02f);
            // Now as the car's copy on another peer, with the synced rotation.
            car.GetComponent<NetworkIdentity>().isLocalPlayer = false;
            RacingTrackGameHandler.instance.gameRunning = false;
            var meshes = new[] { "frontLeftWheelTransform", "frontRightWheelTransform" }.Select(f => Scenes.Get<Transform>(car, f)).ToList();
            meshes.ForEach(m => m.rotation = Quaternion.identity);
            // The meshes were zeroed, so the 15 degrees they show after this step come from the
            // stored rotation, even with the race stopped.
            Engine.Run(0.02f);

            Assert.All(meshes, m => Assert.Equal(Quaternion.Euler(0, 15, 0), m.rotation));
        }

        [Fact]
        public void WheelFrictionIsTheGroundMaterialsStaticFriction()
        {
            var car = Car(new Vector3(5, 0, 5));
            // With no ground under it, the rear-left wheel finds no hit and keeps the default
            // stiffness of 1. The front-left wheel gets the ground's 0.8, both forward and
            // sideways.
            car.rearLeftWheelCollider.ground = null;
            Engine.Run(0.02f);

            Assert.Equal(new[] { 0.8f, 0.8f, 1, 1 }, new[] { car.frontLeftWheelCollider, car.rearLeftWheelCollider }
                .SelectMany(w => new[] { w.forwardFriction.stiffness, w.sidewaysFriction.stiffness }));
        }

        [Fact]
        public void ServerRanksCarsEverySecondByLapsThenSpawnPointThenDistanceToTheNext()
        {
            var lapAhead = Car(new Vector3(1, 0, 0), false);
            var atPoint1 = Car(new Vector3(20, 0, 1), false);
            var behindAtPoint3 = Car(new Vector3(1, 0, 19), false);
            var aheadAtPoint3 = Car(new Vector3(0, 0, 17), false);
            lapAhead.GetComponent<RacingTrackLap>().lapsDone = 1;
            // 0.9 s is 45 steps. The race is running, but the order, made once each whole second,
            // is still empty. The 0.2 s that follows passes step 50.
            Engine.Run(0.9f);
            Assert.True(RacingTrackGameHandler.instance.gameRunning);
            Assert.Empty(RacingTrackGameHandler.instance.playerOrder);

            Engine.Run(0.2f);
            // The expected order puts the car with a lap first. Next come the two cars at point 3:
            // the one at (0, 0, 17), 17 m from the next point 0, ahead of the one at (1, 0, 19),
            // 19.03 m from it. The car nearest point 1 is last.
            Assert.Equal(new[] { lapAhead, aheadAtPoint3, behindAtPoint3, atPoint1 }.Select(c => c.GetComponent<RacingTrackLap>().netId.ToString()),
                RacingTrackGameHandler.instance.playerOrder);

            // With two laps, this car is first at the next ranking, one second later.
            atPoint1.GetComponent<RacingTrackLap>().lapsDone = 2;
            Engine.Run(1);
            Assert.Equal(atPoint1.GetComponent<RacingTrackLap>().netId.ToString(), RacingTrackGameHandler.instance.playerOrder[0]);
        }

        [Fact]
        public void OrderIsNotComputedOnAClient()
        {
            Engine.Clear();
            // A client-only scene: the handler and the car have isServer false, so no order is
            // made over 55 steps.
            Scenes.Car(Scenes.Track(false, true), new Vector3(1, 0, 0), false, true, true);
            Engine.Run(1.1f);

            Assert.Empty(RacingTrackGameHandler.instance.playerOrder);
        }

        [Fact]
        public void PassingFromTheLastSpawnPointToTheFirstAddsALapUntilTheCarStops()
        {
            var car = Car(Scenes.SpawnPoints[0]);
            var lap = car.GetComponent<RacingTrackLap>();
            for (int laps = 1; laps <= RacingTrackGameHandler.lapsRequired; laps++)
            {
                Assert.True(lap.carRunning);
                // One step at point 3 and then one at point 0 make the nearest point go from the
                // last to the first, which counts as one lap.
                foreach (var point in new[] { 3, 0 })
                {
                    car.transform.position = Scenes.SpawnPoints[point];
                    Engine.Run(0.02f);
                }
                Assert.Equal(laps, lap.lapsDone);
            }
            Assert.False(lap.carRunning);

            // One more step after the last lap leaves the car stopped, with no torque and 3000
            // brake on every wheel.
            Engine.Run(0.02f);
            Assert.All(Scenes.Wheels(car), w => Assert.Equal((0, 3000f), (w.motorTorque, w.brakeTorque)));
        }

        [Fact]
        public void LeaderboardRowShowsPlacementWithADotAndTheNameUpperCased()
        {
            var row = Scenes.Row<LeaderboardRowElement>("placement", "playerName");
            row.SetData(2, "anna");

            Assert.Equal(new[] { "2.", "ANNA" }, new[] { "placement", "playerName" }.Select(f => Scenes.Get<Text>(row, f).text));
        }
    }

    public class LaserJumpingTests
    {
        /// <summary>
        /// Empties the engine before each test; each test then builds its own map.
        /// </summary>
        public LaserJumpingTests()
        {
            Engine.Clear();
        }

        [Fact]
        public void IntroEventsSwitchCamerasArcsEdgeLasersAndTheGameMaster()
        {
            var map = Scenes.Laser(true, false);
            map.Init();
            // State reads the main and animation cameras, then the three arcs, then the two edge
            // lasers. Scenes.Laser starts with the main camera, arcs and edge lasers on, so Init
            // switches to the animation camera and turns the arcs and edge lasers off.
            Assert.Equal("01/000/00", State(map));
            map.EnableArc(1);
            Assert.Equal("01/010/00", State(map));
            map.EnableAllArcs();
            map.EnableEdgeLasers();
            Assert.Equal("01/111/11", State(map));
            map.DisableArcs();
            map.DisableEdgeLasers();
            Assert.Equal("01/000/00", State(map));

            map.SwitchAnimationSymeToGameMaster(2);
            Assert.Equal(2, map.SymetoGameMaster.GetComponent<Animator>().GetInteger("Anim"));
        }

        private static string State(LaserMinigameMapAnimation map)
        {
            return $"{Scenes.Active(map.MainCamera, map.AnimationCamera)}/{Scenes.Active(map.Arcs)}/{Scenes.Active(map.EdgeLaser)}";
        }

        /// <summary>
        /// Where the map is on the server, with or without a client, ending the intro brings back
        /// the main camera and turns on all four lasers. On a client only, nothing changes from
        /// Init.
        /// </summary>
        [Theory]
        [InlineData(true, false, "10", "1111")]
        [InlineData(true, true, "10", "1111")]
        [InlineData(false, true, "01", "0000")]
        public void EndAnimationStartsTheLasersWhereTheServerRuns(bool isServer, bool isClient, string cameras, string lasers)
        {
            var map = Scenes.Laser(isServer, isClient);
            map.Init();
            map.EndAnimation();

            Assert.Equal(cameras, Scenes.Active(map.MainCamera, map.AnimationCamera));
            Assert.Equal(lasers, Scenes.Active(Scenes.Get<GameObject[]>(map.LaserMinigameGameObject.GetComponent<LaserMinigame>(), "lasers")));
        }

        [Fact]
        public void EndCutSceneForcesTheUIToRenderAndShowsTheAnimationCamera()
        {
            var map = Scenes.Laser(true, false);
            map.PlayEndCutScene();

            Assert.Equal(RenderMode.ScreenSpaceOverlay, Object.FindObjectOfType<Canvas>().renderMode);
            Assert.Equal("01", Scenes.Active(map.MainCamera, map.AnimationCamera));
        }

        [Theory]
        [InlineData(true, "LobbyRunning")]
        [InlineData(false, "LaserJumping")]
        public void OnlyTheServerMovesTheGameToTheLobby(bool isServer, string scene)
        {
            // Scenes.Laser sets the scene name to LaserJumping each time, so the client case reads
            // that name and not one left from an earlier test.
            Scenes.Laser(isServer, !isServer).SwitchSceneToLobby();

            Assert.Equal(scene, NetworkManager.networkSceneName);
        }

        [Fact]
        public void LaserLeaderboardRowShowsMinutesSecondsAndHundredths()
        {
            var row = Scenes.Row<LaserMinigameLeaderboardRow>("placement", "playerName", "time");
            row.setData("1st", "anna", 125.26f);

            // 125.26 s is 2 minutes and 5.26 s, shown as 02:05.26.
            Assert.Equal(new[] { "1st", "ANNA", "02:05.26" }, new[] { "placement", "playerName", "time" }.Select(f => Scenes.Get<Text>(row, f).text));
        }
    }
}
