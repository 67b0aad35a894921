// Stand-in for the game engine (Unity): objects, components and their life cycle, and the frame
// driver that the engine itself would be. Only what the scripts, the example and the other
// stand-ins call. No renderer, no audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Alive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Clones the object and its components. Public fields are copied, and those that point
        /// into the original point into the clone. The clone keeps activeSelf.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // The clone keeps the source's name unchanged, unlike Unity, which appends "(Clone)"
            // to it. Only this one object is cloned, with no child objects.
            GameObject copy = new GameObject(source.name) { layer = source.layer };
            copy.SetActive(false);
            Dictionary<Object, Object> map = new Dictionary<Object, Object> { [source] = copy, [source.transform] = copy.transform };
            foreach (Component part in source.components.Skip(1))
            {
                map[part] = copy.Add(part.GetType());
            }
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
            {
                // Only public instance fields are copied here. Unity also copies private fields
                // marked SerializeField.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false)))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
                }
            }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        /// <summary>
        /// Destruction takes effect at once here, and OnDestroy is never called. Unity delays the
        /// actual destruction until after the current Update loop and then calls OnDestroy.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target is GameObject gameObject)
            {
                gameObject.SetActive(false);
                gameObject.components.ForEach(c => c.destroyed = true);
                Engine.objects.Remove(gameObject);
            }
            else if (target is Component component)
            {
                if (component.gameObject.activeInHierarchy)
                {
                    component.Activate(false);
                }
                component.gameObject.components.Remove(component);
            }
            target.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public int layer;
        bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            Add(typeof(Transform));
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed; }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                components.ToList().ForEach(c => c.Activate(value));
            }
        }

        internal Component Add(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                component.Activate(true);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // The stand-in has no hierarchy: the object itself is all its children.
        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.components.OfType<T>().ToArray();
        }

        internal virtual void Activate(bool on)
        {
        }

        /// <summary>
        /// Calls a method by name, private ones too, as the engine does with its messages. An
        /// exception in a script is logged and the frame goes on.
        /// </summary>
        internal object Call(string method, params object[] args)
        {
            (Type, string, int) key = (GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo info))
            {
                info = methods[key] = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            }
            try
            {
                return info?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value && gameObject.activeInHierarchy)
                {
                    Call(value ? "OnEnable" : "OnDisable");
                }
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void Activate(bool on)
        {
            if (on && !awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (enabled)
            {
                Call(on ? "OnEnable" : "OnDisable");
            }
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((Time.time + time, this, methodName));
        }

        /// <summary>
        /// Runs to the first yield at once; "yield return null" goes on in the next frame.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            IEnumerator routine = (IEnumerator)Call(methodName);
            if (routine.MoveNext())
            {
                Engine.coroutines.Add((this, routine));
            }
        }
    }

    /// <summary>
    /// The frame driver: what the engine does every frame, for a fixed deltaTime.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(float due, MonoBehaviour owner, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>
        /// Runs frames for this many seconds of game time.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Round(seconds / Time.deltaTime); frames > 0; frames--)
            {
                Frame();
            }
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                if (Running(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (Running(behaviour))
                {
                    behaviour.Call("Update");
                }
            }
            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.owner)
                {
                    invoke.owner.Call(invoke.method);
                }
            }
            foreach (var coroutine in coroutines.ToList())
            {
                // Here every yielded value, WaitForSeconds included, resumes one frame later, and
                // disabling the behaviour drops its coroutines. In Unity a yielded WaitForSeconds
                // waits that long, and only deactivating the GameObject or destroying the
                // behaviour stops them.
                if (!Running(coroutine.owner) || !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().ToList();
        }

        static bool Running(MonoBehaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Destroys every object and starts game time again from 0: an empty scene.
        /// </summary>
        public static void Clear()
        {
            objects.ToList().ForEach(Object.Destroy);
            invokes.Clear();
            coroutines.Clear();
            Time.frameCount = 0;
            Time.time = 0f;
        }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// deltaTime never changes between frames here, unlike Unity, where it is measured each
        /// frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The context argument is ignored. Unity uses it to highlight that object in the editor.
        /// </summary>
        public static void LogError(object message, Object context = null)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        // A built game, not the editor.
        public static bool isEditor = false;

        /// <summary>
        /// This only logs a line. In a built Unity player, Quit closes the application.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application quit");
        }
    }

    public static class Input
    {
        // The stand-in has no mouse.
        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text)
        {
            this.text = text;
        }
    }
}
