// Stand-in for the Unity engine (UnityEngine): one scene of game objects, their components, the
// frame loop, and the few types and calls the game's scripts and the host example use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only null tests false here; Unity also treats a destroyed object as false.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;

        // Clones a prefab with its components and child objects into the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            // The clone keeps the original's name, whereas Unity appends "(Clone)".
            var clone = new GameObject(original.name) { tag = original.tag };
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.eulerAngles = original.transform.eulerAngles;
            foreach (Component c in original.components)
            {
                // This is a shallow copy, so a field that points at the prefab or one of its
                // children still points there afterwards; Unity remaps such references to the
                // clone.
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, clone.transform);
            return clone;
        }
    }

    public class GameObject : Object
    {
        // The scene: every object made without the prefab flag, children included.
        public static readonly List<GameObject> sceneObjects = new List<GameObject>();
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (!prefab)
                sceneObjects.Add(this);
        }

        public GameObject gameObject => this;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public void SendMessage(string methodName, object value)
        {
            // A missing method is skipped silently here; Unity's SendMessage by default logs an
            // error when no behaviour receives the message.
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                b.Call(methodName, value);
        }

        public static GameObject Find(string name) => sceneObjects.Find(o => o.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => sceneObjects.Find(o => o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        bool started;

        // One frame of the engine: Start once on each new behaviour of the scene, then Update and
        // FixedUpdate on all of them.
        public static void RunFrame()
        {
            List<MonoBehaviour> all = GameObject.sceneObjects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in all.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            // Update runs before FixedUpdate and each runs once a frame; Unity runs FixedUpdate
            // first and can run it zero or several times in a frame.
            foreach (MonoBehaviour b in all)
                b.Call("Update");
            foreach (MonoBehaviour b in all)
                b.Call("FixedUpdate");
        }

        internal void Call(string methodName, params object[] args)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        // Relative to the parent, so a child moves with it.
        internal Vector3 localPosition;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            // A parent's rotation is ignored here; Unity applies it to the child's offset.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = world;
            }
        }

        public Transform Find(string childName) => children.Find(c => c.gameObject.name == childName);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        // Equal when closer than 1e-5, so a value eased toward another comes to equal it.
        public static bool operator ==(Vector3 a, Vector3 b) => Physics.Dot(a - b, a - b) < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    // Holds its rotation as Euler angles: the game only stores and restores rotations.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public static float Round(float f) => MathF.Round(f);

        // Interpolates along the shorter way round the circle.
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = ((b - a) % 360 + 360) % 360;
            if (delta > 180)
                delta -= 360;
            return a + delta * Math.Clamp(t, 0f, 1f);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest sphere collider of the scene that the ray meets within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction * (1 / MathF.Sqrt(Dot(direction, direction)));
            // Only sphere colliders can be hit here, because a plain Collider has no shape; Unity
            // tests every collider shape.
            foreach (SphereCollider s in GameObject.sceneObjects.SelectMany(o => o.components).OfType<SphereCollider>())
            {
                Vector3 toCentre = s.transform.position - origin;
                float along = Dot(toCentre, dir);
                float inside = s.radius * s.radius - (Dot(toCentre, toCentre) - along * along);
                float distance = along - MathF.Sqrt(inside);
                if (inside >= 0 && distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.collider = s;
                }
            }
            return hitInfo.collider;
        }

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Material
    {
        public Shader shader;
    }

    public class Shader : Object { }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        // One frame of the host's loop.
        public static float deltaTime => 0.02f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is the machine name, whereas Unity gives a hardware-based identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }
}
