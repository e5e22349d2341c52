// Stand-in for the Unity engine's scene graph (not the real engine): GameObject, Component, Transform, Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only RequireReceiver exists here, while Unity also offers DontRequireReceiver, so every
    /// SendMessage here logs an error when no component has the method.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.objects.Add(this);
            transform = new Transform();
            Attach(transform);
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return selfActive && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            EngineHost.ActivityChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b) EngineHost.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in r.types)
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (EngineHost.running && activeInHierarchy) EngineHost.AwakeNow(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive, false);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> into, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (c is T x) { into.Add(x); if (firstOnly) return; }
            foreach (Transform child in t.children)
            {
                Collect(child, into, includeInactive, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        /// <summary>Calls the method by name on every component that has it (one parameter when value is given,
        /// else the parameterless one); nothing for an inactive object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed) continue;
                Type t = c.GetType();
                MethodInfo m = value != null
                    ? EngineHost.Method(t, methodName, 1) ?? EngineHost.Method(t, methodName, 0)
                    : EngineHost.Method(t, methodName, 0) ?? EngineHost.Method(t, methodName, 1);
                if (m == null) continue;
                received = true;
                EngineHost.Call(c, m, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Any active object named like the first part of the path (roots first), then the rest of the path below it.</summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            string rest = slash < 0 ? null : name.Substring(slash + 1);
            var roots = new List<Transform>();
            foreach (GameObject go in EngineHost.objects)
                if (go.transform.parentT == null && go.selfActive) roots.Add(go.transform);
            foreach (Transform r in roots)
            {
                GameObject found = Match(r, first, rest);
                if (found != null) return found;
            }
            foreach (Transform r in roots)
            {
                GameObject found = FindBelow(r, first, rest);
                if (found != null) return found;
            }
            return null;
        }
        static GameObject Match(Transform t, string first, string rest)
        {
            if (t.name != first) return null;
            Transform f = rest == null ? t : t.Find(rest);
            return f != null && f.gameObject.activeInHierarchy ? f.gameObject : null;
        }
        static GameObject FindBelow(Transform t, string first, string rest)
        {
            foreach (Transform c in t.children)
            {
                if (!c.gameObject.selfActive) continue;
                GameObject found = Match(c, first, rest) ?? FindBelow(c, first, rest);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        /// <summary>Like the engine, a destroyed component throws when it is used.</summary>
        public GameObject gameObject
        {
            get
            {
                if (destroyed) throw new MissingReferenceException(GetType().Name + " was used after it was destroyed.");
                return go;
            }
        }
        /// <summary>
        /// Unlike gameObject, transform and name do not throw on a destroyed component here,
        /// whereas Unity throws MissingReferenceException for these too.
        /// </summary>
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    /// <summary>World values are the parent's plus the local ones (no rotation or scale composition).</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// Always one and read-only here, whereas Unity's localScale can be set.
        /// </summary>
        public Vector3 localScale { get; } = Vector3.one;

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        public Vector3 eulerAngles
        {
            get { return parentT == null ? localEulerAngles : parentT.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentT == null ? value : value - parentT.eulerAngles; }
        }
        /// <summary>
        /// Write-only here, whereas Unity's rotation can also be read.
        /// </summary>
        public Quaternion rotation { set { eulerAngles = value.eulerAngles; } }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Re-parents; like the engine, the world position stays unless told otherwise.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentT) return;
            Vector3 wp = position, we = eulerAngles;
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            parentT = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) { position = wp; eulerAngles = we; }
            EngineHost.ActivityChanged(gameObject, was);
        }

        /// <summary>Follows a path of child names ("A/B") below this transform, inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls nothing, and the host never sends OnEnable or
        /// OnDisable at all, whereas Unity calls them when a behaviour is enabled, disabled or its
        /// object is activated.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            Type t = GetType();
            MethodInfo m = value != null
                ? EngineHost.Method(t, methodName, 1) ?? EngineHost.Method(t, methodName, 0)
                : EngineHost.Method(t, methodName, 0) ?? EngineHost.Method(t, methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineHost.StartRoutine(this, EngineHost.Call(this, m, value) as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.coroutines) if (c.owner == this && c.name == methodName) c.done = true;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }
}
