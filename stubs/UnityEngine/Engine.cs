// Stand-in for Unity's player loop. Engine is the public driver: the start program and the tests run frames with it
// (RunFrames, RunUntil, RunRealTime) and reset all engine state between tests (Reset). Each frame runs, in Unity's order:
// native messages, fixed step, Start, Update, coroutines, end of frame, destroys, scene load, screen turn.
// Settings (environment variables, read at Reset): UNITY_DATA_PATH (persistentDataPath, PlayerPrefs file),
// UNITY_SCREEN ("1080x2340"), UNITY_APP_VERSION ("1.0"), UNITY_PLATFORM ("Android"), UNITY_BACKEND (when set, every
// http(s) request goes to this address with its path kept), UNITY_PHOTO (the picture the device's photo picker answers
// with), UNITY_DEVICE_ID (overrides SystemInfo.deviceUniqueIdentifier).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        const int PhaseFixed = 1, PhaseUpdate = 2, PhaseEnd = 3;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Queue<(string target, string method, string arg)> nativeMessages = new Queue<(string, string, string)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int phase;
        static Scene? pendingScene;
        static bool quitSent;

        /// <summary>Every line written by Debug.Log/LogError/LogException since the last Reset.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Every address Application.OpenURL opened since the last Reset.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static string Backend { get; private set; }
        public static string PhotoFile { get; private set; }

        static Engine() => Reset();

        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); toDestroy.Clear(); nativeMessages.Clear();
            Logs.Clear(); OpenedURLs.Clear();
            pendingScene = null; QuitRequested = false; quitSent = false; phase = 0;
            Backend = Setting("UNITY_BACKEND", null)?.TrimEnd('/');
            PhotoFile = Setting("UNITY_PHOTO", null);
            Time.Reset();
            Screen.Reset(Setting("UNITY_SCREEN", "1080x2340"));
            Application.Reset(Setting("UNITY_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-data")),
                Setting("UNITY_APP_VERSION", "1.0"), Enum.Parse<RuntimePlatform>(Setting("UNITY_PLATFORM", "Android")));
            SystemInfo.Reset(Setting("UNITY_DEVICE_ID", null));
            PlayerPrefs.Load();
            SceneManager.active = new Scene("Start", 0);
            Input.touches = new Touch[0];
            AndroidDevice.Calls.Clear();
            Resources.cache.Clear();
            Random.InitState(Environment.TickCount);
        }
        static string Setting(string name, string fallback) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }

        // ---------- driver ----------
        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) { Frame(); WaitForNetwork(); } }
        /// <summary>Runs frames until the condition holds or maxSeconds of simulated (unscaled) time pass; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end || QuitRequested) return false;
                Frame(); WaitForNetwork();
            }
            return true;
        }
        public static void RunSeconds(float seconds) => RunUntil(() => false, seconds);
        /// <summary>Runs frames paced in real time, as a device does, until Application.Quit or the given seconds.</summary>
        public static void RunRealTime(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int frame = 1; !QuitRequested && clock.Elapsed.TotalSeconds < seconds; frame++)
            {
                Frame();
                var wait = TimeSpan.FromSeconds(frame * FrameTime) - clock.Elapsed;
                if (wait > TimeSpan.Zero) System.Threading.Thread.Sleep(wait);
            }
        }
        // Real time passes while a web request is pending, so simulated time never outruns the network.
        static void WaitForNetwork() => Networking.UnityWebRequest.WaitAny(TimeSpan.FromSeconds(FrameTime));

        /// <summary>A click on a button, as the event system delivers it: an exception in a listener is logged.</summary>
        public static void Click(Component button) => Guard(() => ((UI.Button)button).onClick.Invoke());
        public static void Click(GameObject button) => Click(button.GetComponent<UI.Button>());
        public static void PointerDown(GameObject target) =>
            Guard(() => { foreach (var h in target.GetComponents<EventSystems.IPointerDownHandler>()) h.OnPointerDown(new EventSystems.PointerEventData(null)); });
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;
        public static void ApplicationFocus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void ApplicationPause(bool pause) => Broadcast("OnApplicationPause", pause);
        static void Broadcast(string message, object arg) { foreach (var go in SceneObjects().ToList()) if (go.activeInHierarchy) Send(go, message, arg); }
        static void Guard(Action action) { try { action(); } catch (Exception e) { Debug.LogException(e); } }

        public static void Frame()
        {
            // Every frame passes the same FrameTime to Time.Advance, so simulated time moves 0.02
            // per frame however long the frame took. On a device, deltaTime follows the real frame
            // duration.
            Time.Advance(FrameTime);
            while (nativeMessages.Count > 0)
            {
                var (target, method, arg) = nativeMessages.Dequeue();
                var go = GameObject.Find(target);
                if (go != null) go.SendMessage(method, arg); else Debug.Log("SendMessage: object " + target + " not found");
            }
            // Only coroutines waiting on WaitForFixedUpdate run in this phase. Unlike Unity, no
            // FixedUpdate message is sent to behaviours, and there is exactly one fixed step per
            // frame rather than as many as the elapsed time calls for. A timeScale of 0 skips the
            // step, as in Unity.
            if (Time.timeScale > 0) { phase = PhaseFixed; ResumeCoroutines(); }
            phase = PhaseUpdate;
            foreach (var b in Behaviours().ToList())
                if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; CallStart(b); }
            // Only Update is sent here. LateUpdate is never called, unlike Unity, which sends it
            // to every enabled behaviour after Update and the coroutines resumed after it.
            foreach (var b in Behaviours().ToList())
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
            ResumeCoroutines();
            phase = PhaseEnd;
            ResumeCoroutines();
            phase = 0;
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
            if (pendingScene is Scene scene)
            {
                pendingScene = null;
                foreach (var go in objects.ToList()) if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
                SceneManager.active = scene;
                Debug.Log("Scene loaded: " + (scene.name.Length > 0 ? scene.name : "build index " + scene.buildIndex));
            }
            Screen.ApplyTurn();
            if (QuitRequested && !quitSent) { quitSent = true; Broadcast("OnApplicationQuit", null); }
        }

        // ---------- objects ----------
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed);
        static IEnumerable<Behaviour> Behaviours() => SceneObjects().SelectMany(o => o.components).OfType<Behaviour>();

        internal static void Register(GameObject go, bool wake)
        {
            foreach (var t in go.transform.Tree()) if (t.gameObject.isAsset) { t.gameObject.isAsset = false; objects.Add(t.gameObject); }
            if (wake && go.activeInHierarchy) ActivationChanged(go, false);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        /// <summary>Sends OnEnable (and a first Awake) or OnDisable through the part of the tree whose activity changed.</summary>
        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (go.isAsset) return;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            foreach (var t in go.transform.Tree(t => t == go.transform || t.gameObject.activeSelf).ToList())
                foreach (var c in t.gameObject.components.ToList())
                {
                    if (now) { if (!(c is Behaviour b) || !b.awoken) Wake(c); else if (b.enabled) Call(b, "OnEnable"); }
                    else if (c is Behaviour b && b.awoken)
                    {
                        if (b.enabled) Call(b, "OnDisable");
                        if (b is MonoBehaviour m) StopCoroutines(m, _ => true);
                    }
                }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            if (obj == null) return;
            toDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                bool was = go.activeInHierarchy;
                foreach (var t in go.transform.Tree().Reverse().ToList())
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c, was && t.gameObject.activeInHierarchy);
                foreach (var t in go.transform.Tree().ToList()) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                go.transform.DetachFromParent();
            }
            else if (obj is Transform) throw new InvalidOperationException("Can't destroy Transform component.");
            else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                if (b is MonoBehaviour m) StopCoroutines(m, _ => true);
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void LoadScene(Scene scene) => pendingScene = scene;
        internal static void PostNativeMessage(string target, string method, string arg) => nativeMessages.Enqueue((target, method, arg));

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(Behaviour) && t != typeof(object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                return methods[(type, name)] = m;
            }
        }

        internal static void Call(Behaviour target, string message, object arg = null, bool started = false)
        {
            var m = FindMethod(target.GetType(), message);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (started && result is IEnumerator routine) StartCoroutine((MonoBehaviour)target, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        static void CallStart(Behaviour b) => Call(b, "Start", null, true);

        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList()) Call(b, message, arg);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.stopped = true;
                if (!c.running) { c.done = true; coroutines.Remove(c); }
            }
        }

        static void Step(Coroutine c)
        {
            c.running = true;
            try
            {
                while (true)
                {
                    var top = c.stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                    if (c.stopped) { c.done = true; return; }
                    if (!moved) { c.stack.Pop(); if (c.stack.Count == 0) { c.done = true; return; } continue; }
                    var current = top.Current;
                    if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                    c.waitingOn = current;
                    c.yieldFrame = Time.frameCount;
                    c.yieldPhase = phase;
                    if (current is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                    return;
                }
            }
            finally
            {
                c.running = false;
                if (c.done) coroutines.Remove(c);
            }
        }

        static void ResumeCoroutines()
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && Ready(c)) Step(c);
        }

        static bool Ready(Coroutine c)
        {
            bool later = Time.frameCount > c.yieldFrame;
            switch (c.waitingOn)
            {
                case WaitForFixedUpdate _: return phase == PhaseFixed && later;
                case WaitForEndOfFrame _: return phase == PhaseEnd && (later || c.yieldPhase < PhaseEnd);
                default:
                    if (phase != PhaseUpdate || !later) return false;
                    switch (c.waitingOn)
                    {
                        case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-5f;
                        case AsyncOperation op: return op.isDone;
                        case CustomYieldInstruction y: return !y.keepWaiting;
                        case Coroutine other: return other.done;
                        default: return true;
                    }
            }
        }
    }
}
