// Stand-in of Unity's UnityEngine.Events: UnityAction and UnityEvent keep runtime listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { if (call != null) calls.Add(call); }
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        /// <summary>
        /// Unity also calls persistent listeners set in the Inspector, which this stub has none of.
        /// </summary>
        public void Invoke() { foreach (var c in calls.ToArray()) ((UnityAction)c)(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { if (call != null) calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) ((UnityAction<T0>)c)(arg0); }
    }
}
