// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners; RemoveListener drops an equal delegate (same target and method).</summary>
    public abstract class UnityEventBase
    {
        readonly List<Delegate> _calls = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) _calls.Add(d); }
        protected void Remove(Delegate d) { _calls.Remove(d); }
        protected Delegate[] Calls() { return _calls.ToArray(); }
        /// <summary>
        /// Clears the whole list here, including the listeners that Layout.Bind adds from a layout,
        /// whereas Unity's RemoveAllListeners keeps persistent listeners.
        /// </summary>
        public void RemoveAllListeners() { _calls.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }
}
