// The host's part, as Unity would do it from the scenes and prefabs: builds each scene in code and
// sets the network roles. The tests build their scenes here too.
using System.Linq;
using System.Reflection;
using Mirror;
using Multiplayer.Lobby;
using Multiplayer.Minigames.CarRacing;
using Multiplayer.Minigames.LaserJumping;
using UnityEngine;
using UnityEngine.UI;

namespace Multiplayer.Example
{
    public static class Scenes
    {
        public static readonly Vector3[] SpawnPoints =
        {
            new Vector3(0, 0, 0), new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20)
        };

        private static readonly string[] WheelNames = { "frontLeft", "frontRight", "rearLeft", "rearRight" };

        // As Unity's deserializer fills a script's fields from the scene, private [SerializeField] ones too.
        public static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        private static FieldInfo Field(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        // 1 for each object that is on, 0 for each that is off.
        public static string Active(params GameObject[] objects)
        {
            return string.Concat(objects.Select(o => o.activeSelf ? 1 : 0));
        }

        public static WheelCollider[] Wheels(CarController car)
        {
            return new[] { car.frontLeftWheelCollider, car.frontRightWheelCollider, car.rearLeftWheelCollider, car.rearRightWheelCollider };
        }

        private static GameObject Networked(string name, bool isServer, bool isClient, bool isLocalPlayer = false)
        {
            var gameObject = new GameObject(name);
            var identity = gameObject.AddComponent<NetworkIdentity>();
            identity.isServer = isServer;
            identity.isClient = isClient;
            identity.isLocalPlayer = isLocalPlayer;
            return gameObject;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// A leaderboard row with a Text child for each of the given fields.
        /// </summary>
        public static T Row<T>(params string[] fields) where T : MonoBehaviour, new()
        {
            var row = new GameObject(typeof(T).Name).AddComponent<T>();
            foreach (var field in fields)
            {
                Set(row, field, Child(row.gameObject, field, Vector3.zero).AddComponent<Text>());
            }
            return row;
        }

        /// <summary>
        /// The track: four spawn points in a loop, named in track order but made last first, each turned
        /// along the track, the game handler, and the ground the wheels stand on.
        /// </summary>
        public static Collider Track(bool isServer, bool isClient)
        {
            for (int i = SpawnPoints.Length - 1; i >= 0; i--)
            {
                var spawnpoint = new GameObject("SpawnPoint" + i) { tag = CarRollingOverCheck.SpawnpointTag };
                spawnpoint.transform.position = SpawnPoints[i];
                spawnpoint.transform.rotation = Quaternion.Euler(0, 90 - 90 * i, 0);
            }
            Networked(nameof(RacingTrackGameHandler), isServer, isClient).AddComponent<RacingTrackGameHandler>();

            var ground = new GameObject("Ground").AddComponent<Collider>();
            ground.material = new PhysicMaterial { staticFriction = 0.8f };
            return ground;
        }

        /// <summary>
        /// A car as its prefab has it, driving its rear wheels.
        /// </summary>
        public static CarController Car(Collider ground, Vector3 position, bool isServer, bool isClient, bool isLocalPlayer)
        {
            var car = Networked("Car", isServer, isClient, isLocalPlayer);
            car.transform.position = position;
            car.AddComponent<Rigidbody>();
            var controller = car.AddComponent<CarController>();
            var tireSync = car.AddComponent<CarTireRotationSync>();
            car.AddComponent<RacingTrackLap>();
            car.AddComponent<CarRollingOverCheck>();

            Set(controller, "rearWheelDrive", true);
            Set(controller, "centerOfMass", Child(car, "CenterOfMass", new Vector3(0, -0.4f, 0)).transform);
            for (int i = 0; i < WheelNames.Length; i++)
            {
                var wheelPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0, i < 2 ? 1.3f : -1.3f);
                var wheel = Child(car, WheelNames[i] + "WheelCollider", wheelPosition).AddComponent<WheelCollider>();
                wheel.ground = ground;
                wheel.gameObject.AddComponent<EnableWheelPhysicsMaterial>();
                var mesh = Child(car, WheelNames[i] + "Wheel", wheelPosition).transform;

                Set(controller, WheelNames[i] + "WheelCollider", wheel);
                Set(controller, WheelNames[i] + "WheelTransform", mesh);
                Set(tireSync, WheelNames[i] + "WheelTransform", mesh);
            }
            return controller;
        }

        /// <summary>
        /// The laser game's map: main camera on, animation camera off, arcs, edge lasers, the game master,
        /// the lasers (off), the UI, the lobby client and the network manager.
        /// </summary>
        public static LaserMinigameMapAnimation Laser(bool isServer, bool isClient)
        {
            var map = Networked("Map", isServer, isClient).AddComponent<LaserMinigameMapAnimation>();
            map.MainCamera = new GameObject("Main Camera");
            map.AnimationCamera = new GameObject("Animation Camera");
            map.AnimationCamera.SetActive(false);
            map.Arcs = Objects("Arc", 3, true);
            map.EdgeLaser = Objects("EdgeLaser", 2, true);
            map.SymetoGameMaster = new GameObject("GameMaster");
            map.SymetoGameMaster.AddComponent<Animator>();
            map.LaserMinigameGameObject = new GameObject(nameof(LaserMinigame));
            Set(map.LaserMinigameGameObject.AddComponent<LaserMinigame>(), "lasers", Objects("Laser", 4, false));

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            Set(canvas.gameObject.AddComponent<LaserJumpingUIHandler>(), "canvas", canvas);
            new GameObject(nameof(LobbyClient)).AddComponent<LobbyClient>();
            new GameObject(nameof(NetworkManager)).AddComponent<NetworkManager>();
            NetworkManager.networkSceneName = "LaserJumping";

            Engine.Run(Engine.FixedDeltaTime);
            return map;
        }

        private static GameObject[] Objects(string name, int count, bool active)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var gameObject = new GameObject(name + i);
                gameObject.SetActive(active);
                return gameObject;
            }).ToArray();
        }
    }
}
