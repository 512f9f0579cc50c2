// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and persistent
// (scene-wired) calls. Persistent calls name a public method of a target object, with a fixed argument or the
// event's own; they are serialized, so Instantiate re-points them to the copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public Object objectArgument;
        public string stringArgument;
        public int intArgument;
        public bool boolArgument;
        /// <summary>
        /// Only object, string, int and bool fixed arguments exist here (kinds 1 to 4, and 0 for
        /// none), while Unity's persistent calls can also carry a fixed float.
        /// </summary>
        public int argumentKind;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Wires the event as the Unity editor does: the target's public method, given the event's argument.</summary>
        public void AddPersistentListener(Object target, string methodName) { Add(target, methodName, false, 0, null, null, 0, false); }
        public void AddPersistentListener(Object target, string methodName, Object argument) { Add(target, methodName, true, 1, argument, null, 0, false); }
        public void AddPersistentListener(Object target, string methodName, string argument) { Add(target, methodName, true, 2, null, argument, 0, false); }
        public void AddPersistentListener(Object target, string methodName, int argument) { Add(target, methodName, true, 3, null, null, argument, false); }
        public void AddPersistentListener(Object target, string methodName, bool argument) { Add(target, methodName, true, 4, null, null, 0, argument); }

        void Add(Object target, string methodName, bool hasArgument, int kind, Object o, string s, int i, bool b)
        {
            if (target.GetType().GetMethods().All(m => m.Name != methodName))
                throw new ArgumentException(target.GetType().Name + " has no public method " + methodName);
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = hasArgument, argumentKind = kind, objectArgument = o, stringArgument = s, intArgument = i, boolArgument = b });
        }

        protected void InvokePersistent(object[] eventArguments)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] args = !call.hasArgument ? eventArguments :
                    new object[] { call.argumentKind == 1 ? call.objectArgument : call.argumentKind == 2 ? call.stringArgument : call.argumentKind == 3 ? (object)call.intArgument : call.boolArgument };
                // The method is found by name and parameter count alone, with a parameterless
                // overload as the fallback, whereas Unity matches a persistent call's method by
                // its argument types as well.
                MethodInfo method = call.target.GetType().GetMethods().FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == args.Length);
                if (method == null) method = call.target.GetType().GetMethods().First(m => m.Name == call.methodName && m.GetParameters().Length == 0);
                Run(() => method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args));
            }
        }

        /// <summary>A handler that throws is reported and the others still run, as in Unity.</summary>
        protected static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in listeners.ToArray()) Run(() => call());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToArray()) Run(() => call(arg0));
        }
    }
}
