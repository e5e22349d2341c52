// Stand-in for the Unity engine's player loop (not the real engine): the host side that runs frames, sets input and clears state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string[] JoystickNames = new string[0];
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static bool running;
        internal static double time;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>One frame: pending Awake (first frame) and Start, Update, coroutines, LateUpdate,
        /// end-of-frame Destroy; then this frame's input is cleared.</summary>
        public static void RunFrame(float frameTime)
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            time += Time.deltaTime;
            if (!running)
            {
                running = true;
                for (int i = 0; i < behaviours.Count; i++) AwakeNow(behaviours[i]);
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && b.awoken && Live(b)) { b.started = true; Message(b, "Start"); }
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Live(b)) Message(b, "Update");
            RunCoroutines();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Live(b)) Message(b, "LateUpdate");
            Object[] dying = doomed.ToArray();
            doomed.Clear();
            foreach (Object o in dying) Kill(o);
            Input.EndFrame();
        }

        /// <summary>Drops every object and the stand-in's own state.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            doomed.Clear();
            running = false;
            time = 0;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.DeleteAll();
            QuitRequested = false;
            AudioListener.pause = false;
            Gizmos.Lines.Clear();
            Gizmos.color = Color.white;
            JoystickNames = new string[0];
        }

        public static void PressKey(KeyCode key) { Input.down.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input.up.Add(key); }
        public static void ReleaseMouseButton(int button) { Input.mouseUp.Add(button); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void AwakeNow(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Message(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) AwakeNow(c);
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        /// <summary>After an object's active-in-hierarchy may have changed: Awake what became active, stop coroutines of what did not stay so.</summary>
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive && running) AwakeTree(go);
            if (wasActive && !now)
                foreach (Coroutine c in coroutines) if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        /// <summary>Destroys now: a GameObject leaves its parent and, with its children and components, is gone.</summary>
        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
                KillTree(go);
            }
            else if (o is Component c)
            {
                Destroyed(c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            else o.destroyed = true;
            foreach (Coroutine r in coroutines) if (r.owner.destroyed) r.done = true;
        }

        static void KillTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Destroyed(c);
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            foreach (Transform child in go.transform.children) KillTree(child.gameObject);
        }

        /// <summary>Like the engine, OnDestroy only for a behaviour that was awoken.</summary>
        static void Destroyed(Component c)
        {
            if (c is MonoBehaviour b && b.awoken && !b.destroyed) Message(b, "OnDestroy");
        }

        // ---- coroutines

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) c.done = true;
            if (c.done) return;
            c.frame = Time.frameCount;
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
            else if (c.wait is IEnumerator nested) c.wait = StartRoutine(c.owner, nested, null);
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.frame) return false;
            if (c.wait is WaitForSeconds) return time >= c.until - 1e-5;
            if (c.wait is WWW www) return www.Settle();
            if (c.wait is Coroutine nested) return nested.done;
            return true;
        }

        /// <summary>Coroutines of destroyed or inactive objects stop; those of disabled behaviours wait.</summary>
        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                // Only enabled owners advance, so a disabled behaviour's coroutines pause here and
                // resume once it is re-enabled, whereas Unity keeps running a disabled behaviour's
                // coroutines until its object is deactivated or it is destroyed.
                if (c.owner.enabled && Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- messages found by name (private ones too), cached per type

        /// <summary>An instance method of that name taking argCount arguments (further parameters must be optional).</summary>
        internal static MethodInfo Method(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length < argCount || (ps.Length > argCount && !ps[argCount].IsOptional)) continue;
                    if (found == null || ps.Length < found.GetParameters().Length) found = m;
                }
            methods[key] = found;
            return found;
        }

        /// <summary>Invokes; a missing argument takes the parameter's default. Exceptions are logged, as the engine does.</summary>
        internal static object Call(object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                if (i == 0 && arg != null) args[i] = arg;
                else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                else args[i] = pt.IsValueType ? Activator.CreateInstance(pt) : null;
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name, 0);
            if (m == null) return;
            // Any message whose method returns an IEnumerator runs as a coroutine here, including
            // Awake, Update, LateUpdate and OnDestroy, whereas Unity allows this for Start but not
            // for Awake or Update.
            if (Call(b, m, null) is IEnumerator routine) b.StartCoroutine(routine);
        }
    }
}
