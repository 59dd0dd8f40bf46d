// Stand-in for the Unity engine: UnityEvent with persistent (Inspector) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Runs persistent listeners first, finding each one's method by name through reflection on
    /// every call, then runtime listeners. An exception thrown inside a listener is logged, not
    /// passed on.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener wired in the Inspector: a target object and a method name, with an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string stringArgument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>Wires a persistent listener, as the scene list does for the Inspector's wiring.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, stringArgument = argument, hasArgument = true });
        }


        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object arg = call.hasArgument ? call.stringArgument : (args.Length > 0 ? args[0] : null);
                // A fixed argument is converted to the method's parameter, whatever its type.
                MethodInfo m = call.hasArgument ? Array.Find(call.target.GetType().GetMethods(), x => x.Name == call.methodName && x.GetParameters().Length == 1)
                    : EngineLoop.FindMessage(call.target.GetType(), call.methodName, arg);
                if (m == null) { Debug.LogError("Missing method " + call.methodName + " on " + call.target); continue; }
                if (m.GetParameters().Length == 1 && call.hasArgument && m.GetParameters()[0].ParameterType != typeof(string))
                {
                    // The fixed argument is stored as text and parsed here, so "2.5" becomes a
                    // float. Text that doesn't parse throws out of Invoke.
                    arg = Convert.ChangeType(call.stringArgument, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                }
                EngineLoop.Call(call.target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            foreach (Delegate d in listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
