// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates, UnityEvent with 0-4 arguments).
// Listeners added at run time are really held and invoked in the order they were added. Persistent
// listeners (the editor's wiring of a scene or prefab: a target object, a method name and an optional
// fixed argument) are set by the host's scene and prefab builder (AddPersistentListener, stand-in only);
// Instantiate copies them pointed at the copies, RemoveAllListeners leaves them, and Invoke calls them
// first, by name on the target, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Run-time listeners are not copied by Instantiate (as in Unity).
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }
        protected void RemoveDelegate(Delegate d)
        {
            // Removes every registration of that delegate, as Unity does.
            listeners.RemoveAll(x => x.Equals(d));
        }
        // Invoke works on a copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => listeners.ToArray();

        // The editor's wiring, copied by Instantiate with the target mapped to its copy.
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
            public bool hasArgument;
        }

        /// <summary>
        /// Stand-in only (the host's scene and prefab builder): wires method of target, with a fixed
        /// argument when one is given, or else the event's own arguments when the method takes them.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object argument = null, bool hasArgument = false)
        {
            persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = hasArgument });
        }

        // Calls the wired methods: by name on the target, as the engine resolves them.
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (Object.IsNullish(call.target)) continue;
                object[] args = call.hasArgument ? new[] { call.argument } : eventArgs;
                System.Reflection.MethodInfo m = EngineLoop.FindMethod(call.target.GetType(), call.method, args.Length)
                    ?? EngineLoop.FindMethod(call.target.GetType(), call.method, 0);
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.method);
                if (m.GetParameters().Length == 0) args = new object[0];
                try { m.Invoke(call.target, args); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => persistentCalls.Count;
        /// <summary>Stand-in only: how many run-time listeners are held (tests use it).</summary>
        public int listenerCount => listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() { InvokePersistent(new object[0]); foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(new object[] { arg0, arg1 }); foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(new object[] { arg0, arg1, arg2 }); foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokePersistent(new object[] { arg0, arg1, arg2, arg3 }); foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
    }
}
