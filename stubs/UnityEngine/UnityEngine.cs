// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): only what the game's scripts and the
// host's part call. No physics, rendering or animation: the host builds each scene in code, sets what a
// device or the physics would supply, and plays the loop with Engine.Run. Children follow their
// parent's position, not its rotation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveObjects().SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        // Awake runs as the component is added, as in Unity.
        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is sent even when the object is inactive, unlike Unity, which waits until the
            // object first becomes active.
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.SendMessage("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.ActiveObjects().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() =>
            gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        private Transform parent;
        public Vector3 localPosition;
        public Quaternion rotation;
        /// <summary>
        /// Reads and writes the same value as rotation, unlike Unity, where localRotation is
        /// relative to the parent.
        /// </summary>
        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform parent)
        {
            var worldPosition = position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            position = worldPosition;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Unity's messages are found by name, private ones too.
        internal void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, null);
        }

        /// <summary>
        /// Returns nothing, unlike Unity's, which returns a Coroutine that can be used to stop it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Stand-in only: the scene and the loop that Unity runs itself.
    /// </summary>
    public static class Engine
    {
        public const float FixedDeltaTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<IEnumerator, int> coroutines = new Dictionary<IEnumerator, int>();
        private static int step;

        /// <summary>
        /// Only each object's own flag counts, so a child under an inactive parent is still found
        /// and still runs. Unity's find calls skip objects that are inactive in the hierarchy.
        /// </summary>
        internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(o => o.activeSelf);

        private static int Steps(float seconds) => (int)Math.Round(seconds / FixedDeltaTime);

        /// <summary>
        /// Runs the given game time in fixed steps: Start once on each new script, then FixedUpdate and
        /// Update, then each coroutine whose wait has passed goes on.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int end = step + Steps(seconds); step < end;)
            {
                var behaviours = ActiveObjects().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
                foreach (var behaviour in behaviours.Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
                // FixedUpdate and Update run once each per fixed step, unlike Unity, where frames
                // and fixed steps run at separate rates.
                behaviours.ForEach(b => b.SendMessage("FixedUpdate"));
                behaviours.ForEach(b => b.SendMessage("Update"));
                step++;
                foreach (var routine in coroutines.Where(c => c.Value <= step).Select(c => c.Key).ToList())
                {
                    Resume(routine);
                }
            }
        }

        /// <summary>
        /// Empties the scene; its coroutines end with it.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines[routine] = step + Math.Max(1, routine.Current is WaitForSeconds wait ? Steps(wait.seconds) : 1);
            }
            else
            {
                coroutines.Remove(routine);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>
    /// Keeps its Euler angles, in degrees; eulerAngles gives each in [0, 360) as Unity does.
    /// </summary>
    public struct Quaternion
    {
        private Vector3 euler;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };

        public Vector3 eulerAngles => new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z));

        private static float Wrap(float angle) => (angle % 360 + 360) % 360;

        public override string ToString() => eulerAngles.ToString();
    }

    public class Rigidbody : Component
    {
        public Vector3 centerOfMass, velocity, angularVelocity;
    }

    public class PhysicMaterial
    {
        public float staticFriction;
    }

    public class Collider : Component
    {
        public PhysicMaterial material;
    }

    public struct WheelHit
    {
        public Collider collider;
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public class WheelCollider : Collider
    {
        public float motorTorque, brakeTorque, steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };

        // Stand-in only: the collider that the wheel stands on, as the physics would find it.
        public Collider ground;

        // Kept as given: there is no physics to feed.
        public (float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) substeps;

        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) =>
            substeps = (speedThreshold, stepsBelowThreshold, stepsAboveThreshold);

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit { collider = ground };
            return ground != null;
        }

        // The wheel's own transform, turned by steerAngle about the up axis.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            var angles = transform.rotation.eulerAngles;
            pos = transform.position;
            quat = Quaternion.Euler(angles.x, angles.y + steerAngle, angles.z);
        }
    }

    public enum KeyCode
    {
        Space = 32
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>
        /// An axis never set gives 0 here, unlike Unity, which throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        // Stand-in only: what the device reports.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key);
            else keys.Remove(key);
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) => integers[name] = value;

        public int GetInteger(string name) => integers.TryGetValue(name, out var value) ? value : 0;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
