// Stand-in for the Unity player loop: the scene's root objects, the MonoBehaviour messages in Unity's order
// (Awake and OnEnable on activation, Start before the first Update, Update, coroutines, LateUpdate, end of frame,
// destruction at the end of the frame), 2D trigger messages, Invoke, application pause and quit. The host (the
// player program) calls Frame, Pause, Quit and sets the scene builder that SceneManager.LoadScene runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        /// <summary>Every exception a message, coroutine or event handler threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Builds a scene by name; SceneManager.LoadScene calls it after destroying the old scene.</summary>
        public static Action<string> sceneBuilder;
        internal static string sceneToLoad;

        internal class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (Transform root in roots.ToArray())
                foreach (GameObject go in Walk(root)) yield return go;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.gameObject;
            foreach (Transform child in t.children.ToArray())
                foreach (GameObject go in Walk(child)) yield return go;
        }

        /// <summary>
        /// A scene load: every root is active before the first Awake runs (so FindObjectOfType finds objects
        /// that have not woken yet), then each root wakes in order. The roots were built inactive.
        /// </summary>
        public static void ActivateScene(IList<GameObject> sceneRoots)
        {
            foreach (GameObject go in sceneRoots) go.activeSelfField = true;
            foreach (GameObject go in sceneRoots) if (go.activeInHierarchy) Activate(go);
        }

        /// <summary>Awake and OnEnable for each component of the newly active hierarchy, object by object.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c is Canvas) ((Canvas)c).FitScreen();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && mb.gameObject.activeInHierarchy && !live.Contains(mb))
            {
                live.Add(mb);
                if (!mb.started) mb.startPending = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                StopCoroutines(mb);
                DisableComponent(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DisableComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !live.Remove(mb)) return;
            Call(mb, "OnDisable");
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
            coroutines.RemoveAll(co => co.owner == mb);
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            if (Messages.Has(mb, message)) Messages.Send(mb, message, null);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        /// <summary>OnDisable and OnDestroy, then the object counts as null; a GameObject takes its children along.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParentInternal(null, true);
                roots.Remove(go.transform);
                go.destroyed = true;
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)comp);
                    DisableComponent(comp);
                }
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                invokes.RemoveAll(i => i.target == mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            Collider2D col = c as Collider2D;
            if (col != null) touching.RemoveWhere(p => p.Key == col || p.Value == col);
            c.destroyed = true;
        }

        /// <summary>One frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.realtimeSinceStartup += dt;
            Time.frameCount++;
            Physics2D.Step(touching);
            RunStarts();
            foreach (MonoBehaviour mb in live.ToArray())
                if (mb.started && live.Contains(mb)) Call(mb, "Update");
            foreach (PendingInvoke inv in invokes.ToArray())
            {
                if (inv.due > Time.time + 1e-6f || !invokes.Remove(inv)) continue;
                if (inv.target != null) Messages.Send(inv.target, inv.method, null);
            }
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready(false)) co.Step();
            foreach (MonoBehaviour mb in live.ToArray())
                if (mb.started && live.Contains(mb)) Call(mb, "LateUpdate");
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready(true)) co.Step();
            FlushDestroy();
            Input.EndFrame();
            if (sceneToLoad != null) LoadPendingScene();
        }

        /// <summary>Start for every behaviour enabled since, before its first Update.</summary>
        internal static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<MonoBehaviour> pending = live.Where(mb => mb.startPending).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (!mb.startPending || !live.Contains(mb)) continue;
                    mb.startPending = false;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        public static void FlushDestroy()
        {
            foreach (KeyValuePair<Object, float> pair in toDestroy.ToArray())
            {
                if (pair.Value > Time.time + 1e-6f) continue;
                toDestroy.Remove(pair);
                DestroyNow(pair.Key);
            }
        }

        /// <summary>The OS sends the app to the background (true) or brings it back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (GameObject go in AllGameObjects().ToList())
                if (go.activeInHierarchy) go.SendMessage("OnApplicationPause", paused);
        }

        /// <summary>The app is closed: OnApplicationQuit, then every object is torn down (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            foreach (GameObject go in AllGameObjects().ToList())
                if (go.activeInHierarchy) go.SendMessage("OnApplicationQuit");
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            Reset();
        }

        /// <summary>Forgets the scene and all pending work (a new process, as far as the engine goes).</summary>
        public static void Reset()
        {
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            live.Clear();
            toDestroy.Clear();
            touching.Clear();
            Input.ResetAll();
            Application.quitRequested = false;
        }

        static void LoadPendingScene()
        {
            string scene = sceneToLoad;
            sceneToLoad = null;
            foreach (Transform root in roots.ToArray())
                if (!root.gameObject.dontDestroy) DestroyNow(root.gameObject);
            if (sceneBuilder != null) sceneBuilder(scene);
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }
    }
}
