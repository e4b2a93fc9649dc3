// A plain stand-in of the Unity engine, not the engine: objects, components, transforms and the
// player loop, with only the members that the game's scripts and the host call. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The player loop: the host calls Reset before it builds a scene, then Step once a frame.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            foreach (var go in objects.ToArray())
                go.Kill();
            doomed.Clear();
            routines.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
        }

        /// <summary>One frame: time, Awake then Start, physics, Update, coroutines, LateUpdate, then Destroy.</summary>
        public static void Step(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (var c in Live())
                if (!c.awoken)
                    Awake(c);
            foreach (var c in Live())
                if (c is Behaviour b && b.enabled && !c.started && !doomed.Contains(c.gameObject))
                {
                    c.started = true;
                    Send(c, "Start");
                }
            foreach (var c in Live())
                c.Simulate();
            Physics.Triggers();
            Call("Update");
            foreach (var r in routines.ToArray())
                if (!r.owner || r.at <= Time.time)
                {
                    routines.Remove(r);
                    if (r.owner)
                        Run(r.owner, r.routine);
                }
            Call("LateUpdate");
            foreach (var go in doomed)
                go.Kill();
            doomed.Clear();
        }

        static List<Component> Live() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

        static void Call(string message)
        {
            foreach (var c in Live())
                if (c is Behaviour b && b.enabled && c.started && c.gameObject.activeInHierarchy)
                    Send(c, message);
        }

        internal static void Awake(Component c)
        {
            c.awoken = true;
            Send(c, "Awake");
        }

        /// <summary>Calls the named message on the component, private or public, if it has one.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>Runs the coroutine to its next yield; a WaitForSeconds resumes it after that much game time.</summary>
        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { layer = original.layer, isStatic = original.isStatic };
            go.SetActive(original.activeSelf);
            go.transform.parent = parent;
            map[original] = go;
            foreach (var c in original.components)
                map[c] = c is Transform ? go.transform : go.Add((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in original.transform.children)
                Copy(child.gameObject, go.transform, map);
            return go;
        }

        internal static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy))
                return copy;
            if (value is Object[] array)
            {
                var mapped = (Object[])array.Clone();
                for (int i = 0; i < mapped.Length; i++)
                    mapped[i] = (Object)Map(mapped[i], map);
                return mapped;
            }
            return value;
        }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>The object goes at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene is ever loaded here, so no object is unloaded and each one already stays.
        }

        public static T FindObjectOfType<T>() where T : class => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : class =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// A copy of the hierarchy, field by field, where fields that point into the original point
        /// into the copy. It is awoken at once and starts next frame.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Engine.Copy(original, null, map);
            // Every instance field not marked NonSerialized is copied, private ones included;
            // Unity's Instantiate copies only the fields it serializes, so a private field without
            // SerializeField is not carried over there.
            foreach (var (from, to) in map)
                for (var type = from.GetType(); from is Component && type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((field.Attributes & FieldAttributes.NotSerialized) == 0)
                            field.SetValue(to, Engine.Map(field.GetValue(from), map));
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (clone.activeInHierarchy)
                foreach (var c in clone.transform.GetComponentsInChildren<Component>())
                    Engine.Awake(c);
            return clone;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public bool isStatic;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, and components awake at the
        /// next Step, whereas Unity sends Awake and OnEnable at once when an object becomes active.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// The new component awakes at the next Step; Unity sends Awake during AddComponent itself
        /// when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => Add(new T());

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        internal void Kill()
        {
            destroyed = true;
            foreach (var c in components)
                c.destroyed = true;
            foreach (var child in transform.children.ToArray())
                child.gameObject.Kill();
            transform.parent = null;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Components of inactive children are included; Unity's GetComponentsInChildren leaves
        /// them out unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class =>
            gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? (transform.parent ? transform.parent.GetComponentInParent<T>() : null);

        /// <summary>This component's part of the physics step.</summary>
        internal virtual void Simulate()
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    /// <summary>Position and rotation; scale moves no child.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the local position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position and changes the local one; here the
            // local values stay, so the world position moves with the new parent.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        internal Transform root => parent ? parent.root : this;

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>A child by name, or a path of names such as "A/B".</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                t = t?.children.Find(c => c.name == part);
            return t;
        }

        public Transform GetChild(int index) => children[index];

        public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);
    }
}
