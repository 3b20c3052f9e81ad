// Stand-in of Unity's Animator, AnimatorStateInfo and StateMachineBehaviour: parameters kept, one current state timed by frames, nothing posed.
// Stand-in's own API: Animator.AddState(name, tag, length, when, behaviours) declares a state (what a controller asset holds):
//   the first state declared without `when` is the default one; a state with `when` is entered from any other state when that
//   bool or trigger parameter reads true (states declared earlier win; a trigger is consumed on entry and may re-enter its state);
//   it is left for the default state when its bool reads false, or, if entered by a trigger, when its clip (length s) has played.
//   Animator.SetRootMotion(state, speed, multiplier) gives a state's clip a root moving forward at speed units/s (times that float
//   parameter when named, backward when speed is negative); each frame deltaPosition holds the current state's root motion and
//   OnAnimatorMove is sent to the object. Animator.SetEndEvent(state, function) ends a state's clip with an animation event: when
//   the clip has played to its end, that function is sent to the object's scripts (once each time the state is entered).
//   Animator.SetCurve(state, field, from, to) makes a state's clip play a float field of the object's scripts: each frame of the
//   state it is set from `from` to `to` in step with the clip, and holds `to` once the clip has played.
//   As in Unity, an Animator whose object is disabled leaves its state, so the next enable enters it anew.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name, tag;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => this.name == name;
        public bool IsTag(string tag) => this.tag == tag;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        class State { public string name, tag = "", when, multiplier, endEvent, field; public float length = 1f, rootSpeed, from, to; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }

        List<State> states = new List<State>();
        [NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] State current;
        [NonSerialized] bool byTrigger;
        [NonSerialized] float time;
        public float speed = 1f;
        public bool applyRootMotion;
        public Vector3 deltaPosition { get; private set; }

        public void AddState(string name, string tag = "", float length = 1f, string when = null, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, tag = tag ?? "", length = length, when = when, behaviours = new List<StateMachineBehaviour>(behaviours) });
        }

        public void SetRootMotion(string state, float speed, string multiplier = null)
        {
            var s = states.Find(x => x.name == state);
            s.rootSpeed = speed; s.multiplier = multiplier;
        }

        public void SetEndEvent(string state, string function) => states.Find(x => x.name == state).endEvent = function;

        public void SetCurve(string state, string field, float from, float to)
        {
            var s = states.Find(x => x.name == state);
            s.field = field; s.from = from; s.to = to;
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) { triggers.Add(name); bools[name] = true; }
        public void ResetTrigger(string name) { triggers.Add(name); bools[name] = false; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = current != null && current.name == stateName ? current : states.Find(x => x.name == stateName) ?? new State { name = stateName };
            if (s != current) Enter(s, false);
            if (!float.IsNegativeInfinity(normalizedTime)) time = normalizedTime * s.length;
        }

        AnimatorStateInfo Info(State s) => s == null ? new AnimatorStateInfo { name = "", tag = "" }
            : new AnimatorStateInfo { name = s.name, tag = s.tag, length = s.length, normalizedTime = s.length > 0 ? time / s.length : 1f };

        // Each clone gets its own behaviour instances, as Unity gives each Animator its own.
        void Awake()
        {
            foreach (var s in states)
                for (int i = 0; i < s.behaviours.Count; i++) s.behaviours[i] = Instantiate(s.behaviours[i]);
        }

        void OnDisable() { current = null; time = 0f; }

        void Update()
        {
            if (current == null && states.Count == 0) return;
            time += Time.deltaTime * speed;
            if (current?.field != null)
                foreach (var mb in GetComponents<MonoBehaviour>())
                    mb.GetType().GetField(current.field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                        ?.SetValue(mb, Mathf.Lerp(current.from, current.to, Info(current).normalizedTime));
            if (current?.endEvent != null && time >= current.length && time - Time.deltaTime * speed < current.length)
                foreach (var mb in GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.Send(mb, current.endEvent);
            State next = null;
            bool trigger = false;
            foreach (var s in states)
                if (s.when != null && GetBool(s.when) && (s != current || triggers.Contains(s.when))) { next = s; trigger = triggers.Contains(s.when); break; }
            if (next == null && (current == null || (current.when != null && (byTrigger ? Info(current).normalizedTime >= 1f : !GetBool(current.when)))))
                next = states.Find(x => x.when == null);
            if (next != null && (next != current || trigger))
            {
                if (trigger) bools[next.when] = false;
                Enter(next, trigger);
            }
            if (current != null) foreach (var b in current.behaviours.ToArray()) Run(() => b.OnStateUpdate(this, Info(current), 0));
            float root = current == null ? 0f : current.rootSpeed * (current.multiplier != null ? GetFloat(current.multiplier) : 1f);
            deltaPosition = transform.forward * (root * speed * Time.deltaTime);
            foreach (var mb in GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Engine.Send(mb, "OnAnimatorMove");
        }

        void Enter(State s, bool trigger)
        {
            var old = current;
            if (old != null) { var info = Info(old); foreach (var b in old.behaviours.ToArray()) Run(() => b.OnStateExit(this, info, 0)); }
            current = s; byTrigger = trigger; time = 0f;
            foreach (var b in s.behaviours.ToArray()) Run(() => b.OnStateEnter(this, Info(s), 0));
        }

        static void Run(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
    }
}
