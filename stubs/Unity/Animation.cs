// Stand-in for the Unity engine: an Animator driven by a small controller that the scene supplies
// (states with clips, a default state, trigger and bool transitions), clip events and m_IsActive
// curves on child objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        // Stepped, as m_IsActive curves are.
        public float Evaluate(float time) => keys.LastOrDefault(k => k.time <= time).value;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<(string path, AnimationCurve curve)> curves = new List<(string, AnimationCurve)>();
        public void AddEvent(AnimationEvent e) => events.Add(e);
        /// <summary>Only m_IsActive of a GameObject at relativePath is animated here.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => curves.Add((relativePath, curve));
    }

    public class RuntimeAnimatorController : Object
    {
        internal string defaultState;
        internal readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
        internal readonly List<(string from, string to, string parameter, bool? value)> transitions = new List<(string, string, string, bool?)>();

        /// <summary>Adds a state; the first one added is the default state.</summary>
        public void AddState(string name, AnimationClip clip)
        {
            defaultState ??= name;
            states[name] = clip;
        }
        /// <summary>A transition from a state (null: from any state) on a trigger.</summary>
        public void AddTransition(string from, string to, string trigger) => transitions.Add((from, to, trigger, null));
        /// <summary>A transition from a state (null: from any state) when a bool has a value.</summary>
        public void AddTransition(string from, string to, string boolName, bool value) => transitions.Add((from, to, boolName, value));
    }

    public struct AnimatorClipInfo { public AnimationClip clip; }
    public struct AnimatorStateInfo { public int shortNameHash; }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        string state;
        float time, last;
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<GameObject, bool> defaults = new Dictionary<GameObject, bool>();

        string State => state ??= runtimeAnimatorController?.defaultState;
        AnimationClip Clip => State == null ? null : runtimeAnimatorController.states[State] ?? new AnimationClip { name = State, isLooping = true };

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// Always false in this stub, since a met transition switches state within one Tick; Unity
        /// returns true while a transition is blending.
        /// </summary>
        public bool IsInTransition(int layer) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) => new[] { new AnimatorClipInfo { clip = Clip ?? new AnimationClip() } };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { shortNameHash = StringToHash(State ?? "") };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string found = runtimeAnimatorController?.states.Keys.FirstOrDefault(s => StringToHash(s) == stateNameHash);
            if (found == null) return;
            if (found != State || !float.IsNegativeInfinity(normalizedTime))
                Enter(found, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        void Enter(string next, float normalizedTime)
        {
            AnimationClip old = Clip, clip = runtimeAnimatorController.states[next];
            if (old != null)
                foreach (var (path, _) in old.curves)
                    if (clip == null || clip.curves.All(c => c.path != path)) SetChild(path, null);
            state = next;
            time = normalizedTime * (clip?.length ?? 0f);
            last = time - 1e-5f;
        }

        // Writes a child's m_IsActive; null puts back the value it had before the animator wrote it.
        void SetChild(string path, bool? active)
        {
            GameObject child = transform.Find(path)?.gameObject;
            if (child is null) return;
            if (!defaults.ContainsKey(child)) defaults[child] = child.activeSelf;
            child.SetActive(active ?? defaults[child]);
        }

        internal void Tick(float dt)
        {
            if (State == null) return;
            foreach (var t in runtimeAnimatorController.transitions.OrderBy(t => t.from != null))
            {
                if (t.from != null ? t.from != state : t.to == state) continue;
                bool met = t.value is bool v ? GetBool(t.parameter) == v : triggers.Remove(t.parameter);
                // The state changes at once here, with none of the transition duration or exit
                // time that Unity transitions can have.
                if (met) { Enter(t.to, 0f); break; }
            }
            AnimationClip clip = Clip;
            string playing = state;
            time += dt;
            foreach (AnimationEvent e in clip.events.Where(e => e.time > last && e.time <= time).ToList())
            {
                Host.Send(gameObject, e.functionName, e.intParameter);
                if (state != playing || !enabled) return;
            }
            last = time;
            foreach (var (path, curve) in clip.curves) SetChild(path, curve.Evaluate(time) > 0.5f);
            if (time < clip.length) return;
            // A non-looping clip goes back to the default state by itself in this stub; in Unity a
            // state with no outgoing transition holds its last frame.
            if (clip.isLooping) { time -= clip.length; last -= clip.length; }
            else Enter(runtimeAnimatorController.defaultState, 0f);
        }
    }
}
