// A plain stand-in for the Unity engine, written from what src/ calls: no renderer, no audio
// device, a simple table physics. The host drives it with PlayerLoop.Frame(), one call a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static List<GameObject> scene = new List<GameObject>();
        static List<GameObject> destroyed = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> routines = new List<(MonoBehaviour, IEnumerator, int, float)>();
        internal static int frameCount;

        /// <summary>Takes an object and its children out of the scene, as a prefab asset is.</summary>
        public static GameObject Asset(GameObject gameObject)
        {
            scene.Remove(gameObject);
            foreach (Transform child in gameObject.transform) Asset(child.gameObject);
            return gameObject;
        }

        /// <summary>One frame of Unity's player loop, 0.02 s long.</summary>
        public static void Frame()
        {
            var objects = scene.ToArray();
            var behaviours = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours.Where(b => !b.started).ToArray())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours) Call(b, "FixedUpdate");
            foreach (var g in objects) g.GetComponent<Rigidbody>()?.Step();
            foreach (var b in behaviours) Call(b, "Update");
            var due = routines.FindAll(r => r.frame < frameCount && r.time <= Time.time + 0.001f);
            routines.RemoveAll(due.Contains);
            foreach (var r in due) if (!r.owner.gameObject.destroyed) Resume(r.owner, r.routine);
            destroyed.ForEach(g => Asset(g).destroyed = true);
            destroyed.Clear();
            Input.touches = new Touch[0];
            Input.keyDown = KeyCode.None;
            frameCount++;
        }

        /// <summary>Empties the scene and sets time, input and the player back to their start.</summary>
        public static void Reset()
        {
            scene.Clear();
            destroyed.Clear();
            routines.Clear();
            frameCount = 0;
            Input.acceleration = Vector3.zero;
            Screen.sleepTimeout = 0;
            Application.quitting = false;
        }

        /// <summary>
        /// Finds public parameterless methods only and skips a missing one silently, unlike Unity,
        /// which also calls private Start, Update and message methods and logs an error for a
        /// SendMessage with no receiver; an exception here also ends the whole Frame, where Unity
        /// logs it and goes on.
        /// </summary>
        internal static void Call(Component component, string method) =>
            component.GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, frameCount, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Destroy(GameObject gameObject) => destroyed.Add(gameObject);
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Takes only GameObjects, whereas Unity's Destroy also destroys components.
        /// </summary>
        public static void Destroy(GameObject obj) => PlayerLoop.Destroy(obj);

        /// <summary>Clones the prefab's components with their public fields, and its children.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Clone(GameObject original, string name)
        {
            var clone = new GameObject(name) { tag = original.tag };
            foreach (var component in original.components)
            {
                var copy = (Component)Activator.CreateInstance(component.GetType());
                // Copies public fields only, and arrays and other references end up shared by the
                // prefab and every clone, unlike Unity's Instantiate, which also copies serialized
                // private fields and gives each clone its own arrays.
                foreach (var field in component.GetType().GetFields()) field.SetValue(copy, field.GetValue(component));
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in original.transform)
            {
                var part = Clone(child.gameObject, child.name).transform;
                part.parent = clone.transform;
                part.localPosition = child.localPosition;
                part.localRotation = child.localRotation;
            }
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string tag;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            PlayerLoop.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Alive().components.OfType<T>().FirstOrDefault();

        /// <summary>As in Unity, a destroyed object may no longer be used.</summary>
        GameObject Alive() => destroyed ? throw new MissingReferenceException("The object " + name + " has been destroyed but you are still trying to access it.") : this;

        /// <summary>Calls the named method on every behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in components.OfType<MonoBehaviour>().ToArray()) PlayerLoop.Call(component, methodName);
        }

        public static GameObject Find(string name) => PlayerLoop.scene.Find(g => g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.scene.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A child's world position is its parent's position plus the parent's rotation applied to its local position.</summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public enum RigidbodyConstraints { None, FreezeAll }

    /// <summary>A body of mass 1 over a table at y 0, on which a die rests at its half-height 0.5.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        bool onTable;

        public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;

        public void AddTorque(Vector3 torque) => angularVelocity += torque * Time.deltaTime;

        internal void Step()
        {
            if (constraints == RigidbodyConstraints.FreezeAll)
            {
                velocity = angularVelocity = Vector3.zero;
                return;
            }
            if (useGravity) velocity.y -= 9.81f * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            float spin = angularVelocity.magnitude;
            if (spin > 0) transform.rotation = Quaternion.AngleAxis(spin * Time.deltaTime * 57.29578f, angularVelocity * (1 / spin)) * transform.rotation;
            bool landed = useGravity && transform.position.y <= 0.5f;
            if (landed)
            {
                // Friction on the table slows the slide and the spin.
                transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
                velocity = new Vector3(velocity.x, 0, velocity.z) * 0.95f;
                angularVelocity = angularVelocity * 0.95f;
                // Too slow to slide on, it stops turning too and rests.
                if (velocity.magnitude < 0.5f) velocity = angularVelocity = Vector3.zero;
                if (!onTable) gameObject.SendMessage("OnCollisionEnter");
            }
            onTable = landed;
        }
    }

    public class AudioClip : Object { }

    /// <summary>No audio device: a clip played prints its name.</summary>
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    public class Material
    {
        public Color color;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public Material material => ownMaterial ??= new Material();
    }

    /// <summary>An orthographic camera, 100 pixels a unit, centred on its x.</summary>
    public class Camera : Component
    {
        public static Camera main => PlayerLoop.scene.Find(g => g.tag == "MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            new Vector3(transform.position.x + (position.x - Screen.width / 2) / 100, transform.position.y + position.y / 100, position.z);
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

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>A turn of angle degrees about a unit axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * (float)Math.PI / 360, s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        /// <summary>An int from the smaller bound up to but not the larger; either may come first.</summary>
        public static int Range(int min, int max) => generator.Next(Math.Min(min, max), Math.Max(min, max));

        /// <summary>A uniformly random rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                double u = generator.NextDouble(), v = 2 * Math.PI * generator.NextDouble(), w = 2 * Math.PI * generator.NextDouble();
                double a = Math.Sqrt(1 - u), b = Math.Sqrt(u);
                return new Quaternion((float)(a * Math.Sin(v)), (float)(a * Math.Cos(v)), (float)(b * Math.Sin(w)), (float)(b * Math.Cos(w)));
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s, with FixedUpdate run once each frame, unlike Unity, where deltaTime is
        /// the measured frame time and FixedUpdate runs as many times as fixed steps fall in the
        /// frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => PlayerLoop.frameCount * deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitting;

        /// <summary>
        /// Only sets the flag the host loops check; in Unity, Quit ends the player and quitting is
        /// an event.
        /// </summary>
        public static void Quit() => quitting = true;
    }

    public static class Screen
    {
        public static int sleepTimeout;
        /// <summary>
        /// Fixed at 600 pixels, unlike Unity, which gives the real screen width.
        /// </summary>
        public static int width => 600;
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>Set by the host; touches and keys last one frame.</summary>
    public static class Input
    {
        public static Vector3 acceleration;
        public static Touch[] touches = new Touch[0];
        public static KeyCode keyDown;
        public static int touchCount => touches.Length;

        /// <summary>
        /// Only one key a frame can read as pressed, unlike Unity, which reports every key pressed
        /// that frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }
}

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(string value) => int.Parse(value);
    }
}
