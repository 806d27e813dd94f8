// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, coroutines and their yield
// instructions (not the real engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool wasLive;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public bool CompareTag(string tag) { return go.tag == tag; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }

        // Called when the object becomes live (active in the scene) or stops being live.
        internal virtual void LiveChanged(bool live) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        // Enabling or disabling sends OnEnable / OnDisable to a MonoBehaviour on a live object.
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && go.IsLive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledSent, started, startQueued;

        // Runs the first step at once. Logs an error and returns null on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        // Stops the coroutine that was started with this enumerator.
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null) Engine.StopCoroutines(this, co => co.root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.StopCoroutines(this, co => co == routine);
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, co => true); }

        // Calls the method by name (private too) after the scaled delay, unless destroyed first.
        public void Invoke(string methodName, float time) { Engine.AddTimer(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal object waitFor;
        internal double until;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            this.owner = owner;
            this.root = root;
            stack.Add(root);
        }
    }

    // Waits in scaled time (Time.time).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Waits in unscaled time (Time.unscaledTime).
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }
}
