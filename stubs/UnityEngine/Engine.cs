// Stand-in for Unity's engine (the player loop, scenes, time, logging), not the real thing: written for PipeGame's scripts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Stand-in only: what Unity's player does around the scripts. The host registers scenes, loads one and runs frames.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();      // scene objects, creation order
        internal static readonly List<Component> components = new();    // scene components, creation order
        internal static readonly List<Object> destroyQueue = new();
        static readonly List<Component> pendingMessages = new();
        static readonly Dictionary<string, Action> scenes = new();
        internal static int assetDepth, deferDepth;
        static bool inFrame;
        static string sceneToLoad;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Builds the scene with every message held back, then Awake on every new active component in
        /// creation order, then OnEnable: all scene objects exist before any Awake runs.</summary>
        public static void LoadScene(string name)
        {
            // An unregistered name throws ArgumentException here, unlike Unity, which logs an
            // error and loads nothing.
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            BeginDefer();
            try { build(); }
            finally { EndDefer(); }
        }

        /// <summary>Destroys every scene object at once (prefab assets stay).</summary>
        public static void DestroyScene()
        {
            destroyQueue.Clear();
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            Compact();
        }

        internal static void RequestSceneLoad(string name)
        {
            // Outside a frame, the old scene is destroyed and the new one built at once, before
            // the call returns. Unity's SceneManager.LoadScene never completes within the call.
            if (inFrame) { sceneToLoad = name; return; }
            DestroyScene();
            LoadScene(name);
        }

        /// <summary>One frame, which is one fixed step: Start (once), FixedUpdate, Update, LateUpdate on live, active,
        /// enabled behaviours; tweens; audio; Time; then destroyed objects end and the input frame ends.</summary>
        public static void Frame()
        {
            inFrame = true;
            try
            {
                var snapshot = new List<(Component c, Messages m)>();
                foreach (var c in components.ToArray())
                {
                    var m = MessagesOf(c.GetType());
                    if (m.anyUpdate) snapshot.Add((c, m));
                }
                foreach (var (c, m) in snapshot) if (Runnable(c)) EnsureStarted(c, m);
                // Each Frame runs FixedUpdate exactly once before Update. Unity may run
                // FixedUpdate zero or several times in one frame, depending on elapsed time.
                foreach (var phase in new Func<Messages, MethodInfo>[] { m => m.FixedUpdate, m => m.Update, m => m.LateUpdate })
                    foreach (var (c, m) in snapshot)
                        if (phase(m) != null && Runnable(c)) { EnsureStarted(c, m); Call(c, phase(m)); }
                float dt = Time.deltaTime;
                try { DG.Tweening.DOTween.StandInUpdate(dt); }
                catch (Exception e) { Debug.LogException(e); }
                AudioSource.Advance(dt);
                Time.Advance();
                while (destroyQueue.Count > 0)
                {
                    var queue = destroyQueue.ToArray();
                    destroyQueue.Clear();
                    foreach (var o in queue) DestroyNow(o);
                }
                Compact();
                Input.EndFrame();
            }
            finally { inFrame = false; }
            if (sceneToLoad != null)
            {
                var name = sceneToLoad;
                sceneToLoad = null;
                RequestSceneLoad(name);
            }
        }

        static void EnsureStarted(Component c, Messages m)
        {
            if (c.started) return;
            c.started = true;
            Call(c, m.Start);
        }

        static bool Runnable(Component c)
        {
            if (c.destroyed || c.pendingDestroy || !c.enabledState) return false;
            for (var t = c.transform; t != null; t = t.parent) if (t.gameObject.pendingDestroy) return false;
            return true;
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void BeginDefer() => deferDepth++;

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            while (pendingMessages.Count > 0)
            {
                var list = pendingMessages.ToArray();
                pendingMessages.Clear();
                foreach (var c in list) c.pending = false;
                foreach (var c in list)
                    if (!c.destroyed && !c.pendingDestroy && !c.awoken && c.gameObject.activeInHierarchy)
                    {
                        c.awoken = true;
                        Call(c, MessagesOf(c.GetType()).Awake);
                    }
                foreach (var c in list) Refresh(c);
            }
        }

        /// <summary>Brings a component's messages up to date with its state: Awake the first time its object is
        /// active, OnEnable/OnDisable when (active and enabled) changes.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.pendingDestroy || !c.isScene) return;
            if (deferDepth > 0)
            {
                if (!c.pending) { c.pending = true; pendingMessages.Add(c); }
                return;
            }
            var m = MessagesOf(c.GetType());
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.awoken) { c.awoken = true; Call(c, m.Awake); }
            bool want = active && c.awoken && !c.destroyed && (c is not Behaviour b || b._enabled);
            if (want != c.enabledState)
            {
                c.enabledState = want;
                Call(c, want ? m.OnEnable : m.OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (var child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            o.pendingDestroy = true;
            if (o is GameObject go)
            {
                foreach (var c in go.components.ToArray()) if (c is not Transform) DestroyComponent(c);
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.Detach();
                go.transform.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); o.pendingDestroy = false; return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var m = MessagesOf(c.GetType());
            if (c.enabledState) { c.enabledState = false; Call(c, m.OnDisable); }
            if (c.awoken) Call(c, m.OnDestroy);
            c.destroyed = true;
        }

        // ---- messages, found by reflection (private or public) as Unity does ----

        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
            public bool anyUpdate;
        }

        static readonly Dictionary<Type, Messages> messageCache = new();

        static Messages MessagesOf(Type type)
        {
            if (messageCache.TryGetValue(type, out var m)) return m;
            MethodInfo Find(string name)
            {
                for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    var mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi != null && !mi.IsGenericMethodDefinition) return mi;
                }
                return null;
            }
            m = new Messages
            {
                Awake = Find("Awake"), OnEnable = Find("OnEnable"), Start = Find("Start"), FixedUpdate = Find("FixedUpdate"),
                Update = Find("Update"), LateUpdate = Find("LateUpdate"), OnDisable = Find("OnDisable"), OnDestroy = Find("OnDestroy"),
            };
            m.anyUpdate = m.Start != null || m.FixedUpdate != null || m.Update != null || m.LateUpdate != null;
            return messageCache[type] = m;
        }

        static void Call(Component c, MethodInfo m)
        {
            if (m == null) return;
            try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        static double now;
        /// <summary>
        /// Time.time moves only by fixedDeltaTime at the end of each Frame, whatever the wall clock
        /// does. In Unity it follows real elapsed time.
        /// </summary>
        public static float time => (float)now;
        /// <summary>
        /// deltaTime is always fixedDeltaTime here. In Unity, outside FixedUpdate it is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static void Advance() => now += fixedDeltaTime;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, new StackTrace(1, true).ToString());
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type == LogType.Exception ? stackTrace : type + ": " + text);
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        static readonly CancellationTokenSource exit = new();

        /// <summary>
        /// isEditor is always false here, unlike Unity, which gives true when running inside the
        /// Editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// targetFrameRate is only stored. Frame does not pace itself by it, unlike Unity's player.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static CancellationToken exitCancellationToken => exit.Token;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        /// <summary>Cancels exitCancellationToken (its registrations run), flushes output and ends the process.</summary>
        public static void Quit(int exitCode = 0)
        {
            try { exit.Cancel(); }
            catch (Exception e) { Console.WriteLine(e); }
            Console.Out.Flush();
            Console.Error.Flush();
            // Environment.Exit ends the process straight away, so no OnApplicationQuit, OnDisable
            // or OnDestroy messages reach any script. Unity's Quit sends these before shutting
            // down.
            Environment.Exit(exitCode);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the scene's objects and runs the builder the host registered under that name
        /// (at the end of the frame when called during one).</summary>
        public static void LoadScene(string sceneName) => Engine.RequestSceneLoad(sceneName);
    }
}
