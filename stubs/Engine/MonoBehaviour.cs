// Stand-in for UnityEngine.MonoBehaviour, Coroutine and the yield instructions: coroutines that run their first
// step at once and stop when their object is deactivated or destroyed, Invoke by name, and messages sent by name
// to private methods as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool startPending;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this && c.Runs(routine)) c.Stop();
        }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, due = Time.time + time }); }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float resumeTime;
        internal bool endOfFrame;
        internal Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
        internal void Stop() { done = true; }

        internal bool Ready(bool endOfFramePhase)
        {
            if (done) return false;
            if (waitingFor != null) return false;
            if (endOfFrame) return endOfFramePhase;
            return !endOfFramePhase && Time.time >= resumeTime - 1e-6f;
        }

        /// <summary>Runs until the next yield; a finished coroutine resumes the ones waiting on it in the same frame.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; break; }
                endOfFrame = false;
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is Coroutine)
                {
                    Coroutine other = (Coroutine)y;
                    if (!other.done) { waitingFor = other; return; }
                    continue;
                }
                if (y is WaitForSeconds) resumeTime = Time.time + Math.Max(((WaitForSeconds)y).seconds, 1e-4f);
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else resumeTime = Time.time + 1e-4f;
                return;
            }
            Engine.coroutines.Remove(this);
            foreach (Coroutine waiter in Engine.coroutines.ToArray())
            {
                if (waiter.waitingFor == this)
                {
                    waiter.waitingFor = null;
                    waiter.Step();
                }
            }
        }
    }

    /// <summary>Calls methods by name, public or private, declared on the type or a base type.</summary>
    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (cache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
                }
            }
            cache[key] = m;
            return m;
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        internal static void Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException);
                return;
            }
            MonoBehaviour mb = target as MonoBehaviour;
            if (result is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)result);
        }
    }
}
