// Not Unity API: the small host entry that stands in for the Unity player (Unity cannot be had here). It runs the frame loop
// (Awake/OnEnable/Start/FixedUpdate/Update/coroutines/LateUpdate/destruction), loads registered scene builders, holds the
// registered resources, and lets the host set the input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Drives the simulated world one frame per Step: it advances Time, loads a requested scene,
    /// runs queued Start calls, then runs as many FixedUpdate steps as the accumulated time allows,
    /// then Update, LateUpdate and each coroutine phase, and last destroys what was queued.
    /// GameObjects register in a live list, and asset objects are skipped. While Defer runs,
    /// objects also wait in a pending list and get Awake and OnEnable only when the outermost Defer
    /// ends. Reset empties every list and calls the hooks that other stubs add with OnReset.
    /// </summary>
    public static class Host
    {
        internal static int assetDepth, deferDepth;
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object o, float at)> timedDestroys = new List<(Object o, float at)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static string pendingScene;
        static float fixedAcc;

        /// <summary>Seconds one frame lasts.</summary>
        public static float frameTime = 1f / 30f;
        public static string activeScene { get; private set; } = "";
        public static bool quitRequested { get; internal set; }
        /// <summary>Every Debug.Log/print line and logged error; the default prints them.</summary>
        public static Action<string> onLog = Console.WriteLine;
        public static event Action<string> sceneLoaded;
        public static int errorCount;
        internal static event Action fixedStep, lateStep;
        internal static void OnFixedStep(Action a) => fixedStep += a;
        internal static void OnLateStep(Action a) => lateStep += a;

        // ---- building ----
        /// <summary>Builds a prefab or other asset: objects made inside are not in the scene and get no messages.</summary>
        public static T Asset<T>(Func<T> build) { assetDepth++; try { return build(); } finally { assetDepth--; } }
        /// <summary>Builds objects whose Awake/OnEnable wait until the whole build is done, as a scene's objects do.</summary>
        public static void Defer(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    var p = pending.ToArray(); pending.Clear();
                    foreach (var go in p) if (go && go.activeInHierarchy) Activate(go);
                }
            }
        }
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void AddResource(string path, Object obj) => resources[path] = obj;
        public static T Find<T>(string name) where T : Component
            => LiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        // ---- the frame loop ----
        public static void LoadScene(string name) { pendingScene = name; LoadPendingScene(); }
        internal static void RequestScene(string name) => pendingScene = name;

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            var name = pendingScene; pendingScene = null;
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var go in live.ToArray()) if (go && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            destroyQueue.Clear();
            activeScene = name;
            Defer(build);
            sceneLoaded?.Invoke(name);
        }

        public static void Step()
        {
            // Time.deltaTime is always frameTime here, and fixedDeltaTime during fixed steps,
            // unlike Unity, where it follows how long each real frame took.
            Time.frameCount++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            LoadPendingScene();
            RunStarts();
            fixedAcc += frameTime;
            // If fixedDeltaTime is 0.02, a frameTime of 1/30 gives 1, 2, 2 fixed steps over each
            // three frames. Unlike Unity's maximumDeltaTime, nothing caps how many steps one frame
            // may run.
            while (fixedAcc >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                fixedStep?.Invoke();
                Coroutines.Run(Coroutines.Phase.Fixed);
            }
            Time.deltaTime = frameTime;
            RunStarts();
            Each("Update");
            Coroutines.Run(Coroutines.Phase.Update);
            Each("LateUpdate");
            lateStep?.Invoke();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            foreach (var d in timedDestroys.ToArray()) if (Time.time >= d.at) { timedDestroys.Remove(d); QueueDestroy(d.o); }
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
        }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        public static void RunSeconds(float s) => RunFrames(Mathf.CeilToInt(s / frameTime));
        /// <summary>Runs frames until the condition holds or the seconds pass; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> cond, float maxSeconds = 30f)
        {
            for (float t = 0; t < maxSeconds; t += frameTime) { if (cond()) return true; Step(); }
            return cond();
        }

        /// <summary>Forgets the whole world, for a test's fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in live.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
            live.Clear(); pending.Clear(); startQueue.Clear(); destroyQueue.Clear(); timedDestroys.Clear(); scenes.Clear(); resources.Clear();
            Coroutines.all.Clear();
            pendingScene = null; activeScene = ""; fixedAcc = 0; errorCount = 0; quitRequested = false; sceneLoaded = null;
            Time.time = 0; Time.frameCount = 0; Time.deltaTime = frameTime;
            Input.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            Application.platform = RuntimePlatform.LinuxPlayer;
            resetHooks?.Invoke();
        }
        internal static event Action resetHooks;
        internal static void OnReset(Action a) => resetHooks += a;

        static void Each(string message)
        {
            foreach (var go in live.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy) Messages.Call(mb, message);
            }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var q = startQueue.ToArray(); startQueue.Clear();
                foreach (var b in q)
                {
                    if (!b || b.started || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    if (Messages.Call(b, "Start") is System.Collections.IEnumerator e && b is MonoBehaviour mb && mb) mb.StartCoroutine(e);
                }
            }
        }

        // ---- object lifetime ----
        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            live.Add(go);
            if (deferDepth > 0) pending.Add(go);
        }
        internal static IEnumerable<GameObject> LiveObjects() { foreach (var go in live.ToArray()) if (go && !go.isAsset) yield return go; }

        internal static void OnComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isAsset) return;
            if (deferDepth > 0) { if (!pending.Contains(go)) pending.Add(go); return; }
            if (go.activeInHierarchy) ActivateComponent(c);
        }

        internal static void Activate(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            if (deferDepth > 0) { if (!pending.Contains(go)) pending.Add(go); return; }
            foreach (var c in go.components.ToArray()) { if (!go.activeInHierarchy) return; ActivateComponent(c); }
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Activate(ch.gameObject);
        }

        static void ActivateComponent(Component c)
        {
            if (!c) return;
            if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour) Messages.Call(c, "Awake"); }
            if (c && c is Behaviour b && b.enabled && !b.enableFired && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.enableFired = true;
            if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
            if (!b.started) startQueue.Add(b);
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.enableFired) return;
            b.enableFired = false;
            if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void QueueDestroy(Object o, float at) => timedDestroys.Add((o, at));

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Kill(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c.awoken && c is MonoBehaviour && !c.destroyed) Messages.Call(c, "OnDestroy");
            foreach (var ch in go.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            live.Remove(go);
        }
    }
}
