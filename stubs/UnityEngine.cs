// A plain stand-in for the Unity engine and its Input System package, so that the scripts in src/
// build and run here: the members they call, and the hooks the example needs to act as the engine
// (Engine.Run, Engine.Reset, InputSystem.Press and Release). No collision detection, rendering or
// sound: what would be seen or heard is written as a line to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool Dead => destroyed;

        public static bool operator ==(Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : (object)a == b;

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Copies only the components, field by field, and no child objects, unlike Unity, which
        /// clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            foreach (var component in original.components)
                copy.Add((Component)component.MemberwiseClone());
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            return copy;
        }

        /// <summary>
        /// Takes effect at once here, unlike Unity, which destroys the object at the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Console.WriteLine(obj.name + ": destroyed");
            obj.destroyed = true;
            Engine.objects.Remove(obj as GameObject);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
            foreach (var type in components)
                Add((Component)Activator.CreateInstance(type));
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Calls no OnEnable or OnDisable, which Unity does when an object's active state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Console.WriteLine(name + ": active " + value);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        /// <summary>
        /// Here a message that no script answers is silently dropped, while Unity by default logs
        /// an error for it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToList())
                script.Call(methodName, value);
        }

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool Dead => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Say(string what)
        {
            if (!Dead)
                Console.WriteLine(name + ": " + what);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);

        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                var kept = position;
                parentTransform = value;
                position = kept;
            }
        }

        public Vector3 position
        {
            // Only adds positions: the parent's rotation and scale, which Unity applies, are
            // ignored.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
        public Sprite sprite;
        public bool flipX;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Animator : Component
    {
        public void SetTrigger(string name) => Say("trigger " + name);
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play() => Say("sound " + clip.name);
    }

    public class ParticleSystem : Component
    {
        public void Play() => Say("particles");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The engine's frame loop: 0.02 s of game time a frame.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int due)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static int frame;

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / 0.02f); n > 0; n--)
            {
                frame++;
                var scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
                foreach (var script in scripts.OfType<MonoBehaviour>())
                {
                    if (started.Add(script))
                        script.Call("Start");
                    script.Call("FixedUpdate");
                }
                foreach (var body in scripts.OfType<Rigidbody2D>())
                    body.transform.position += new Vector3(body.velocity.x * 0.02f, body.velocity.y * 0.02f, 0);
                foreach (var script in scripts.OfType<MonoBehaviour>())
                    script.Call("Update");
                foreach (var due in coroutines.FindAll(c => c.due <= frame))
                {
                    coroutines.Remove(due);
                    if (due.owner != null)
                        Step(due.owner, due.routine);
                }
            }
        }

        public static void Reset()
        {
            Unload();
            InputSystem.InputSystem.actions.Clear();
            InputSystem.InputSystem.held.Clear();
        }

        internal static void Unload()
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((owner, routine, frame + (routine.Current is WaitForSeconds wait ? (int)Math.Round(wait.seconds / 0.02f) : 1)));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // A single-mode load: every object of the current scene is unloaded.
        public static void LoadScene(string sceneName)
        {
            Engine.Unload();
            Console.WriteLine("scene " + sceneName + " loaded");
        }
    }
}

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static readonly List<InputAction> actions = new List<InputAction>();
        internal static readonly HashSet<string> held = new HashSet<string>();

        public static void Press(string path)
        {
            if (held.Add(path))
                actions.ToList().ForEach(a => a.Changed(path));
        }

        public static void Release(string path)
        {
            if (held.Remove(path))
                actions.ToList().ForEach(a => a.Changed(path));
        }
    }

    public class InputAction
    {
        public event Action<CallbackContext> performed, canceled;
        readonly string binding;
        readonly Dictionary<string, string> parts = new Dictionary<string, string>();

        /// <summary>
        /// The name is dropped, unlike Unity's InputAction, which keeps it.
        /// </summary>
        public InputAction(string name = null, string binding = null) { this.binding = binding; }

        public InputAction AddCompositeBinding(string composite) => this;

        public InputAction With(string part, string path)
        {
            parts[part] = path;
            return this;
        }

        /// <summary>
        /// Each call registers the action again, so enabling it twice makes it fire twice for each
        /// key change; in Unity, enabling an action that is already enabled does nothing.
        /// </summary>
        public void Enable() => InputSystem.actions.Add(this);

        internal void Changed(string path)
        {
            if (path == binding)
            {
                bool down = InputSystem.held.Contains(path);
                Fire(down, down ? 1f : 0f);
            }
            else if (parts.ContainsValue(path))
            {
                float x = Held("Right") - Held("Left"), y = Held("Up") - Held("Down"), length = MathF.Sqrt(x * x + y * y);
                Fire(length > 0, length > 0 ? new Vector2(x / length, y / length) : Vector2.zero);
            }
        }

        float Held(string part) => parts.TryGetValue(part, out var path) && InputSystem.held.Contains(path) ? 1 : 0;

        void Fire(bool actuated, object value) => (actuated ? performed : canceled)?.Invoke(new CallbackContext { value = value });

        public struct CallbackContext
        {
            internal object value;

            public T ReadValue<T>() => (T)value;
        }
    }
}
