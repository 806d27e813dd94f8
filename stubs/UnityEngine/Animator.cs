// Stand-in for the Unity engine: Animator with a controller that the scene fills with clips and
// their animation events (not the real engine). AddClip, AnimatorClip and currentClip are
// stand-in only.
using System.Collections.Generic;

namespace UnityEngine
{
    // A clip played by its parameter: a trigger, or a bool turning true. Its events call their
    // method by name on the animator's object when the clip's time reaches theirs.
    public sealed class AnimatorClip
    {
        internal readonly string parameter;
        internal readonly float length;
        internal readonly List<(float time, string method, object argument)> events = new List<(float, string, object)>();

        internal AnimatorClip(string parameter, float length)
        {
            this.parameter = parameter;
            this.length = length;
        }

        public AnimatorClip Event(float time, string method, object argument = null)
        {
            int i = events.FindLastIndex(e => e.time <= time) + 1;
            events.Insert(i, (time, method, argument));
            return this;
        }
    }

    // Shared by an animator and its copies, like a controller asset.
    sealed class AnimatorController : Object
    {
        internal readonly Dictionary<string, AnimatorClip> clips = new Dictionary<string, AnimatorClip>();
    }

    public class Animator : Behaviour
    {
        [SerializeField] AnimatorController m_Controller;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        AnimatorClip current;
        float clipTime;
        int nextEvent;

        public float speed { get; set; } = 1f;

        // Stand-in only: the parameter of the clip playing, null when none.
        public string currentClip { get { return current?.parameter; } }

        // Stand-in only: the clip that the parameter plays, replacing an earlier one of that name.
        public AnimatorClip AddClip(string parameter, float length)
        {
            if (m_Controller == null) m_Controller = new AnimatorController();
            return m_Controller.clips[parameter] = new AnimatorClip(parameter, length);
        }

        public void SetTrigger(string name) { Play(name); }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) Play(name);
        }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }

        // Advances the playing clip by deltaTime.
        public void Update(float deltaTime) { Advance(deltaTime); }

        void Play(string parameter)
        {
            if (m_Controller == null || !m_Controller.clips.TryGetValue(parameter, out AnimatorClip clip)) return;
            current = clip;
            clipTime = 0f;
            nextEvent = 0;
        }

        // Events fire when the time reaches theirs (one at 0 on the first advance); the clip ends
        // after its length.
        internal void Advance(float dt)
        {
            AnimatorClip clip = current;
            if (clip == null || dt <= 0f) return;
            clipTime += dt;
            while (current == clip && nextEvent < clip.events.Count && clip.events[nextEvent].time <= clipTime)
            {
                var e = clip.events[nextEvent++];
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) Engine.Call(mb, e.method, e.argument, true);
            }
            if (current == clip && clipTime >= clip.length) current = null;
        }

        // Deactivation resets the state, as the engine does; coming alive plays the clip of the
        // "Entry" parameter, if any, as the controller's default state.
        internal override void LiveChanged(bool live)
        {
            if (live)
            {
                Play("Entry");
                return;
            }
            current = null;
            bools.Clear();
        }
    }
}
