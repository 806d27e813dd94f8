// Stand-in for the Unity engine: the frame loop and the messages the engine sends by reflection
// (not the real engine). Engine is stand-in-only API for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // One frame is 1/60 s of real time; game time is that times Time.timeScale. Start runs before
        // the physics step, as the engine calls it before a new object's first physics update.
        public const float Step = 1f / 60f;
        const double Eps = 1e-6;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        sealed class Timer
        {
            public MonoBehaviour target;
            public string method;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        // While above 0 (a scene builder or Instantiate is running), no Awake/OnEnable is sent.
        internal static int hold;
        static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Every error and exception logged (Debug.LogError, LogException, exceptions in messages).
        public static readonly List<string> Errors = new List<string>();

        // Every live GameObject in the scene, active or not, DontDestroyOnLoad ones included,
        // prefabs excluded.
        public static List<GameObject> Objects { get { return objects.FindAll(g => g.InScene); } }

        // A GameObject outside the scene; so is everything parented under it. It gets no messages.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        // Runs round(seconds * 60) frames, whatever Time.timeScale is.
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60.0); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            Input.NextFrame();
            Time.Advance(Step);
            RunStarts();
            // Physics steps exactly once per frame here, by the frame's scaled delta, while Unity
            // steps physics on its own fixed timestep, zero or more times in a frame.
            Physics2D.Simulate(Time.deltaTime);
            SendToAll("Update");
            RunCoroutines();
            RunTimers();
            foreach (Component c in components.ToArray())
            {
                if (c is Animator a && a.isActiveAndEnabled) a.Advance(Time.deltaTime * a.speed);
            }
            SendToAll("LateUpdate");
            for (int i = 0; i < destroys.Count; i++)
            {
                if (Time.timeD + Eps < destroys[i].Value) continue;
                Object o = destroys[i].Key;
                destroys.RemoveAt(i--);
                DestroyNow(o);
            }
            SceneManager.LoadPending();
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // Sends OnApplicationQuit to every MonoBehaviour on an active scene object and sets
        // Application.isQuitting.
        public static void Shutdown()
        {
            Application.isQuitting = true;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.go.IsLive) Call(mb, "OnApplicationQuit", null, false);
            }
        }

        // Forgets every object (no messages are sent), coroutine, timer, input, time, the active
        // scene and the sceneLoaded handlers. Registered scenes and shaders stay registered.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            startQueue.Clear();
            coroutines.Clear();
            timers.Clear();
            destroys.Clear();
            Errors.Clear();
            hold = 0;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            SceneManager.Reset();
            Application.isQuitting = false;
            // The screen is set to these values on every reset, while Unity takes the size and dpi
            // from the device or the game view.
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.dpi = 420f;
            PlayerPrefs.Forget();
        }

        static void RunStarts()
        {
            var waiting = new List<MonoBehaviour>();
            while (startQueue.Count > 0)
            {
                List<MonoBehaviour> batch = startQueue;
                startQueue = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.isActiveAndEnabled)
                    {
                        waiting.Add(mb);
                        continue;
                    }
                    mb.started = true;
                    Call(mb, "Start", null, false);
                }
            }
            startQueue = waiting;
        }

        static void SendToAll(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.started && Method(mb.GetType(), message, 0) != null && mb.isActiveAndEnabled)
                {
                    Call(mb, message, null, false);
                }
            }
        }

        // Awake (once, when first live), then OnEnable / OnDisable as the component's live and
        // enabled state changes; coroutines stop when the object stops being live.
        internal static void Refresh(Component c)
        {
            if (hold > 0 || c.destroyed) return;
            bool live = c.go.IsLive;
            if (live != c.wasLive)
            {
                c.wasLive = live;
                c.LiveChanged(live);
            }
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null, false);
                live = mb.go.IsLive;
            }
            bool on = live && mb.enabled && !mb.destroyed;
            if (on && !mb.enabledSent)
            {
                mb.enabledSent = true;
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
                Call(mb, "OnEnable", null, false);
            }
            else if (!on && mb.enabledSent)
            {
                mb.enabledSent = false;
                Call(mb, "OnDisable", null, false);
            }
            if (!mb.go.IsLive) StopCoroutines(mb, co => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (hold > 0) return;
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform t in go.transform.children.ToArray()) RefreshTree(t.go);
        }

        // After a scene builder: Awake then OnEnable, component by component in creation order.
        internal static void WakeAll()
        {
            foreach (Component c in components.ToArray()) Refresh(c);
        }

        internal static MethodInfo Method(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
            }
            return methods[key] = found;
        }

        // Calls the most derived method of that name (private too); with hasArg, one taking an
        // argument is preferred, else one without. False when there is none.
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            Type type = mb.GetType();
            MethodInfo m = hasArg ? Method(type, name, 1) : null;
            object[] args = null;
            if (m != null)
            {
                if (!Fit(ref arg, m.GetParameters()[0].ParameterType)) m = null;
                else args = new[] { arg };
            }
            if (m == null) m = Method(type, name, 0);
            if (m == null) return false;
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        static bool Fit(ref object arg, Type type)
        {
            if (arg == null)
            {
                arg = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(arg)) return true;
            try
            {
                arg = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null || !mb.go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, mb) && !co.done && which(co)) co.done = true;
            }
        }

        static void Resume(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack[co.stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.RemoveAt(co.stack.Count - 1);
                    if (co.stack.Count > 0) continue;
                    // Finished: the coroutines waiting for it go on in this frame.
                    co.done = true;
                    foreach (Coroutine waiting in coroutines.ToArray())
                    {
                        if (waiting.waitFor == co && !waiting.done) Resume(waiting);
                    }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Add(nested);
                    continue;
                }
                co.waitFor = y;
                if (y is WaitForSeconds w) co.until = Time.timeD + w.seconds;
                else if (y is WaitForSecondsRealtime r) co.until = Time.unscaledD + r.seconds;
                return;
            }
        }

        // Null and anything else (a WWW, which is done at once) wait one frame.
        static bool Ready(Coroutine co)
        {
            if (co.frame == Time.frameCount) return false;
            if (co.waitFor is WaitForSeconds) return Time.timeD + Eps >= co.until;
            if (co.waitFor is WaitForSecondsRealtime) return Time.unscaledD + Eps >= co.until;
            if (co.waitFor is Coroutine other) return other.done;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed) co.done = true;
                if (!co.done && Ready(co)) Resume(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void AddTimer(MonoBehaviour mb, string method, float delay)
        {
            timers.Add(new Timer { target = mb, method = method, due = Time.timeD + delay });
        }

        // Invoke timers fire on inactive objects too, not on destroyed ones.
        static void RunTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (!t.target.destroyed && Time.timeD + Eps < t.due) continue;
                timers.Remove(t);
                if (!t.target.destroyed && !Call(t.target, t.method, null, false))
                {
                    Debug.LogError("Trying to Invoke method: " + t.target.GetType().Name + "." + t.method + " couldn't be called.");
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed) destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
        }

        // OnDisable to the enabled MonoBehaviours of the tree, then it is gone (== null).
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject");
            }
            else if (obj is GameObject go)
            {
                // Unity also sends OnDestroy to the destroyed MonoBehaviours that had been awoken,
                // after OnDisable; no OnDestroy is sent on this path, nor below for a single
                // component.
                SendDisable(go);
                Transform parent = go.transform.parentT;
                if (!ReferenceEquals(parent, null)) parent.children.Remove(go.transform);
                Kill(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabledSent)
                {
                    mb.enabledSent = false;
                    Call(mb, "OnDisable", null, false);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void SendDisable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.enabledSent)
                {
                    mb.enabledSent = false;
                    Call(mb, "OnDisable", null, false);
                }
            }
            foreach (Transform t in go.transform.children.ToArray()) SendDisable(t.go);
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform t in go.transform.children) Kill(t.go);
        }
    }
}
