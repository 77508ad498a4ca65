// Stand-in for Unity's player loop, the part of the engine that the host (stubs/Player) and the
// tests drive: one frame at a time in simulated time, until Application.Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static bool quitRequested;
        internal static int exitCode;

        public static bool QuitRequested => quitRequested;
        public static int ExitCode => exitCode;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Unregister(GameObject go) => objects.Remove(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.ToList();

        /// <summary>Runs one frame: pending Starts, Updates, coroutine steps, deferred destroys.</summary>
        public static void Frame()
        {
            Time.Advance();
            var behaviours = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours)
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            // Only Start and Update run in this loop. Unity also calls FixedUpdate before Update
            // and LateUpdate after it each frame, and neither is ever called here.
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var c in coroutines.ToList()) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            InputSystem.InputState.EndFrame();
        }

        /// <summary>Runs frames until Application.Quit (or maxFrames); gives Quit's exit code.</summary>
        public static int RunUntilQuit(int maxFrames = int.MaxValue)
        {
            for (int i = 0; i < maxFrames && !quitRequested; i++) Frame();
            return exitCode;
        }

        /// <summary>Clears the scene, cached assets, settings read from disk and time, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            Resources.cache.Clear();
            ScriptableObject.assets.Clear();
            PlayerPrefs.values = null;
            Application.ClearEvents();
            InputSystem.InputState.Reset();
            quitRequested = false;
            exitCode = 0;
            Time.Reset();
        }

        internal static void DeferDestroy(Object o)
        {
            if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Propagate(go, false);
                    foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToList()) DestroyComponent(c, false);
                    go.transform.parent?.children.Remove(go.transform);
                    go.OnDestroyed();
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                default:
                    o.OnDestroyed();
                    break;
            }
        }

        static void DestroyComponent(Component c, bool detach)
        {
            if (!c) return;
            if (c is Behaviour b)
            {
                if (detach) b.Disable();
                StopCoroutines(b as MonoBehaviour);
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.OnDestroyed();
            if (detach) c.gameObject.components.Remove(c);
        }

        /// <summary>The object went active (or inactive) in the hierarchy: OnEnable / OnDisable below it.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            if (!go.activeSelf && active) return;
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (!b) continue;
                if (active) b.Activate();
                else
                {
                    b.Disable();
                    StopCoroutines(b as MonoBehaviour);
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
        }

        /// <summary>Calls a life-cycle method by name, as Unity does; an exception is logged and the frame goes on.</summary>
        internal static object Call(Behaviour b, string method)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = info;
            }
            if (info == null) return null;
            try
            {
                return info.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null) return;
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner))) c.done = true;
        }

        static void Step(Coroutine c)
        {
            if (c.done || c.steppedFrame == Time.frameCount) return;
            if (c.wait is WaitForSeconds && Time.time < c.until) return;
            if (c.wait is WaitForSecondsRealtime && Time.unscaledTime < c.until) return;
            if (c.wait is Coroutine inner && !inner.done) return;
            c.steppedFrame = Time.frameCount;
            c.wait = null;
            try
            {
                while (c.stack.Count > 0)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested:
                            c.stack.Push(nested);
                            continue;
                        case WaitForSeconds w:
                            c.until = Time.time + w.seconds;
                            break;
                        case WaitForSecondsRealtime w:
                            c.until = Time.unscaledTime + w.seconds;
                            break;
                    }
                    // Any other yielded value, including null and WaitForEndOfFrame, makes the
                    // coroutine resume on the next frame. Unity resumes a coroutine that yielded
                    // WaitForEndOfFrame later in the same frame.
                    c.wait = top.Current;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.done = true;
        }
    }
}
