// Stand-in for the Unity engine (UnityEngine). It is not the engine: nothing is drawn and there is no physics engine.
// It holds the members the game's scripts call and what player/ needs to build a scene and run frames:
// objects and components, Awake/Start/Update found by name, coroutines and Invoke, a Transform whose children
// follow their parent, box triggers, a plain Rigidbody, and PlayerPrefs kept in a file. The frame loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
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
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        // The int form leaves max out, the float form may give max, as Unity's do.
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + random.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        internal static bool down, up;

        /// <summary>
        /// Only button 0 ever reports here, unlike Unity, where buttons 1 and 2 also report presses
        /// and releases.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        // For player/: the press or release of button 0 that the next frame sees.
        public static void SetMouseButton(bool pressed)
        {
            if (pressed)
                down = true;
            else
                up = true;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        // For player/: keep the prefs in this file; with none named (null) they stay in memory.
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
                    values[line.Substring(0, line.LastIndexOf('='))] = int.Parse(line.Substring(line.LastIndexOf('=') + 1));
        }

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // The whole file is rewritten on every SetInt, unlike Unity, which writes prefs to
            // disk on PlayerPrefs.Save or when the application quits.
            if (file != null)
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);
    }

    public class Texture : Object
    {
        // A blank placeholder: only its name.
        public Texture(string name) => this.name = name;
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material(string name) => this.name = name;
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.AwakeTree(this);
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                Engine.Awake(behaviour);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine, this, null);

        public void StartCoroutine(string methodName) => Engine.Run((IEnumerator)Engine.Send(this, methodName), this, methodName);

        public void StopCoroutine(string methodName) => Engine.Stop(this, methodName);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public sealed class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        internal Transform()
        {
        }

        // Setting the parent keeps the local values (player/ builds with local ones).
        public Transform parent
        {
            get => parentTransform;
            // Unlike Unity, whose parent setter keeps the world position and changes the local
            // values, this setter keeps the local values.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // World position ignores every scale here, whereas Unity scales the local position by
            // the parents' scale.
            get => parent == null ? localPosition : parent.position + parent.Turn(localPosition);
            set => localPosition = parent == null ? value : parent.TurnBack(value - parent.position);
        }

        public Vector3 eulerAngles
        {
            // World angles are the parent's angles plus the local ones, axis by axis. Unity
            // composes rotations, which agrees with this only when they turn about a single axis.
            get => parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = parent == null ? value : value - parent.eulerAngles;
        }

        // Turns a vector by this transform's rotation and its parents' (Unity's order: z, then x, then y).
        internal Vector3 Turn(Vector3 v)
        {
            var e = localEulerAngles;
            v = Axis(Axis(Axis(v, e.z, 2), e.x, 0), e.y, 1);
            return parent == null ? v : parent.Turn(v);
        }

        Vector3 TurnBack(Vector3 v)
        {
            if (parent != null)
                v = parent.TurnBack(v);
            var e = localEulerAngles;
            return Axis(Axis(Axis(v, -e.y, 1), -e.x, 0), -e.z, 2);
        }

        static Vector3 Axis(Vector3 v, float degrees, int axis)
        {
            if (degrees == 0)
                return v;
            var radians = degrees * Math.PI / 180;
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            if (axis == 0)
                return new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
            if (axis == 1)
                return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public class Camera : Component
    {
        public float aspect = 1;
        public float fieldOfView = 60;

        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera" && c.gameObject.activeInHierarchy);
    }

    public class Rigidbody : Component
    {
        // Forces act as one fixed step of 0.02 s on a body of mass 1; Engine moves the body by its velocity, with gravity.
        const float Step = 0.02f;
        public bool isKinematic;
        internal Vector3 velocity, angularVelocity;

        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
                velocity += force * Step;
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic)
                angularVelocity += torque * Step;
        }
    }

    // A box, its centre and size in the object's own axes; every collider acts as a trigger.
    public class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The box's world extent on each axis is the sum of its three turned half-sides, taken without their signs.
        internal (Vector3 min, Vector3 max) Bounds()
        {
            // The box ignores localScale, unlike Unity, where a collider's world size includes the
            // object's scale.
            var x = transform.Turn(new Vector3(size.x / 2, 0, 0));
            var y = transform.Turn(new Vector3(0, size.y / 2, 0));
            var z = transform.Turn(new Vector3(0, 0, size.z / 2));
            var extent = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            var middle = transform.position + transform.Turn(center);
            return (middle - extent, middle + extent);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animation : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
