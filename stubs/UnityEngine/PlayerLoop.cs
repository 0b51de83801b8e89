// Stand-in for the Unity engine's player loop, Time and Debug, written for this project. PlayerLoopStandIn is the
// stand-in's own entry point: the host and the tests drive frames with it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class PlayerLoopStandIn
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly object NextFrame = new object();
        internal static bool endOfFrame; // true while end-of-frame waits resume, after the frame's destroys
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Per-frame hooks of other stand-ins (tweens, device inbox); run after the scripts' Update.</summary>
        public static event Action OnFrame;
        static PlayerLoopStandIn() { OnFrame += DeviceStandIn.OnFrame; } // the device's input frame and SMS inbox (Runtime/Device.cs)

        /// <summary>Queues work from any thread to run on the loop's thread at the start of the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        internal static void Schedule(float delay, Action action) => scheduled.Add((Time.time + delay, action));

        /// <summary>Makes a blank object (one that fills in missing children and engine components on demand).</summary>
        public static Transform NewBlank(string name, Transform parent)
        {
            var g = new GameObject(name) { isBlank = true };
            if (parent != null) g.transform.SetParent(parent, false);
            return g.transform;
        }

        /// <summary>Makes a prefab: an object outside the scene whose scripts run only in its clones.</summary>
        public static GameObject NewPrefab(string name) => GameObject.CreateAsset(name);

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            while (posted.TryDequeue(out Action a)) Run(a);
            foreach (var s in scheduled.Where(s => s.at <= Time.time).ToList()) { scheduled.Remove(s); Run(s.action); }

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && Live(mb) && mb.enabled) { mb.started = true; mb.CallMessage("Start"); }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && Live(mb) && mb.enabled) mb.CallMessage("Update");
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.destroyed) mb.RunInvokes();
            foreach (MonoBehaviour mb in behaviours)
                if (Live(mb)) mb.StepCoroutines();
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && Live(mb) && mb.enabled) mb.CallMessage("LateUpdate");
            Run(() => OnFrame?.Invoke());
            foreach (Object o in pendingDestroy.ToList()) o.DestroyNow();
            pendingDestroy.Clear();
            endOfFrame = true;
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (Live(mb)) mb.StepCoroutines(true);
            endOfFrame = false;
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.gameObject.activeInHierarchy;
        static void Run(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToList())
                if (root.activeInHierarchy) list.AddRange(root.GetComponentsInChildren<MonoBehaviour>(false));
            return list;
        }

        /// <summary>Sends an application message (OnApplicationQuit, OnApplicationPause, OnApplicationFocus) to every active script.</summary>
        public static void SendApplicationMessage(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) mb.CallMessage(message, arg, arg != null);
        }

        /// <summary>Runs frames of the engine clock for the given seconds.</summary>
        public static void RunFor(float seconds, float frame = 1 / 30f)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !QuitRequested) Tick(frame);
        }

        /// <summary>Runs frames until the condition holds; false if the engine clock passed the timeout first.
        /// While waiting for other threads, real time passes too, so that sockets and HTTP can answer.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float frame = 1 / 30f)
        {
            float end = Time.time + timeoutSeconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return false;
                Tick(frame);
                if (posted.IsEmpty) System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Destroys every object and resets the clock (tests start each scene afresh).</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToList()) g.DestroyNow();
            roots.Clear(); pendingDestroy.Clear(); scheduled.Clear();
            while (posted.TryDequeue(out _)) { }
            QuitRequested = false;
        }
    }

    public static class Debug
    {
        public static bool Enabled = true; // tests turn the printing off
        public static readonly List<string> Exceptions = new List<string>();
        public static void Log(object message) { if (Enabled) Console.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) { if (Enabled) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) { if (Enabled) Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        /// <summary>Exceptions are printed and kept, so tests can tell that nothing threw.</summary>
        public static void LogException(Exception e)
        {
            lock (Exceptions) Exceptions.Add(e.ToString());
            Console.WriteLine("Exception: " + e);
        }
    }
}
