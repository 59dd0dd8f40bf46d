// Stand-in for the Unity engine: the player loop (lifecycle, frames, coroutines, Invoke, Destroy, scene loads).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frames. The Player stand-in registers the scene list here, boots scene 0 and calls
    /// Tick() about 60 times a second.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Keeps every scene object, pending Start, coroutine, timer and delayed destroy in static
        /// lists, and works through them once per Frame call in a fixed order. Objects made between
        /// BeginBuild and EndBuild are held back and woken together when the outermost build ends,
        /// and assets built that way get no lifecycle messages. Messages are found by name through
        /// reflection and cached per type, name and argument type. A failing message, timer or
        /// coroutine step is logged and the frame goes on. Reset clears all of this state so that
        /// Boot can start over.
        /// </summary>
        internal class BuildContext
        {
            public bool asAsset;
            public readonly List<GameObject> created = new List<GameObject>();
            public readonly List<Component> added = new List<Component>();
        }

        class Timer { public float at; public Action action; public MonoBehaviour owner; public string method; }

        public const float FrameSeconds = 1f / 60f;
        internal static BuildContext building;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> nextFrame = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Object> prefabCache = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static Stopwatch clock = Stopwatch.StartNew();
        static double lastFrameAt;

        /// <summary>The scene list: scene names in build order, with their builders.</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Resources prefabs by path, with their builders.</summary>
        public static readonly Dictionary<string, Func<Object>> Prefabs = new Dictionary<string, Func<Object>>();

        internal static float time, deltaTime, unscaledTime, unscaledDeltaTime, timeScale = 1f;
        internal static int frameCount;
        internal static float Realtime { get { return (float)clock.Elapsed.TotalSeconds; } }

        // ---------- registration and lookups ----------

        internal static void Register(GameObject go)
        {
            if (building != null)
            {
                building.created.Add(go);
                if (!building.asAsset) objects.Add(go);
                return;
            }
            go.live = true;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => go.live && !go.destroyed).ToList();
        }

        internal static IEnumerable<Component> LiveComponents(bool activeOnly)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (activeOnly && !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (!c.destroyed) yield return c;
                }
            }
        }

        public static IEnumerable<GameObject> Roots()
        {
            return LiveObjects().Where(go => go.transform.parent == null);
        }

        // ---------- building (scenes, prefabs, clones) ----------

        internal static BuildContext BeginBuild(bool asAsset)
        {
            var previous = building;
            building = new BuildContext { asAsset = asAsset };
            return previous;
        }

        /// <summary>Ends a build: fills serialized fields when asked, then wakes what was built.</summary>
        internal static void EndBuild(BuildContext previous, bool fill)
        {
            BuildContext ctx = building;
            if (fill)
            {
                int built = ctx.created.Count;
                for (int i = 0; i < built; i++)
                {
                    foreach (Component c in ctx.created[i].components.ToList()) SerializedFields.FillFields(c, 0);
                }
            }
            building = previous;
            if (ctx.asAsset) return;
            foreach (GameObject go in ctx.created)
            {
                go.live = true;
                if (previous != null && !previous.asAsset) previous.created.Add(go);
            }
            if (previous != null) { previous.added.AddRange(ctx.added); return; }
            foreach (GameObject go in ctx.created)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList()) Activate(c);
            }
            foreach (Component c in ctx.added)
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isAsset) return;
            if (building != null)
            {
                if (go.live) building.added.Add(c);
                return;
            }
            if (go.live && go.activeInHierarchy) Activate(c);
        }

        /// <summary>Adds a component to a placeholder, fills it, then wakes it.</summary>
        internal static Component AddFilled(GameObject go, Type type)
        {
            var previous = BeginBuild(go.isAsset);
            Component c = go.AddComponent(type);
            SerializedFields.FillFields(c, 1);
            EndBuild(previous, false);
            return c;
        }

        /// <summary>Scene list: gives a component's null serialized fields what an Inspector would hold, now, so they can be wired.</summary>
        public static T Fill<T>(T target) where T : Object
        {
            SerializedFields.FillFields(target, 0);
            return target;
        }

        /// <summary>Scene list: builds a prefab asset (outside the scene, no lifecycle) that serialized fields refer to; Instantiate clones it.</summary>
        public static T Asset<T>(Func<T> builder) where T : Object
        {
            var previous = BeginBuild(true);
            T asset = builder();
            EndBuild(previous, true);
            return asset;
        }

        public static Object LoadPrefab(string path)
        {
            Object cached;
            if (prefabCache.TryGetValue(path, out cached)) return cached;
            Func<Object> builder;
            if (!Prefabs.TryGetValue(path, out builder)) return null;
            Object asset = Asset(builder);
            prefabCache[path] = asset;
            return asset;
        }

        // ---------- lifecycle ----------

        internal static void Activate(Component c)
        {
            var b = c as Behaviour;
            if (b == null || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Message(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.m_Enabled && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Message(b, "OnEnable");
            }
            var mb = b as MonoBehaviour;
            if (mb != null && b.m_Enabled && !mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
        }

        static void Deactivate(Component c)
        {
            var b = c as Behaviour;
            if (b == null) return;
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Message(b, "OnDisable");
            }
            var mb = b as MonoBehaviour;
            if (mb != null) StopCoroutines(mb, co => true);
        }

        internal static void SetEnabledState(Behaviour b, bool value)
        {
            if (value) Activate(b);
            else if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Message(b, "OnDisable");
            }
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            Walk(root, go => list.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy)));
            return list;
        }

        internal static void ApplyActiveChanges(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var pair in before)
            {
                GameObject go = pair.Key;
                if (!go.live || go.destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == pair.Value) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (now) Activate(c); else Deactivate(c);
                }
            }
        }

        static void Walk(GameObject go, Action<GameObject> visit)
        {
            visit(go);
            foreach (Transform child in go.transform.children.ToList()) Walk(child.gameObject, visit);
        }

        // ---------- messages ----------

        internal static MethodInfo FindMessage(Type type, string name, object arg)
        {
            string key = type.FullName + "." + name + "/" + (arg == null ? "" : arg.GetType().FullName);
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))))
                    {
                        if (found == null || ps.Length == (arg == null ? 0 : 1)) found = m;
                    }
                }
                if (found != null) break;
            }
            messageCache[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void Message(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMessage(c.GetType(), name, arg);
            if (m == null) return;
            object result = Call(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            var routine = result as IEnumerator;
            // Any message that returns an IEnumerator is started as a coroutine here, Awake and
            // Update included; Unity runs only Start and a few other messages that way.
            if (routine != null && c is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(routine);
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- coroutines, invokes, timers ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, Root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.endOfFrame = y is WaitForEndOfFrame;
                co.resumeFrame = frameCount + 1;
                if (y is WaitForSeconds ws) co.resumeAt = time + ws.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            if (frameCount < co.resumeFrame) return false;
            object w = co.waitingOn;
            if (w is WaitForSeconds) return time >= co.resumeAt;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && match(c)).ToList()) Finish(co);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            // A method name that isn't found does nothing here, while Unity reports that the
            // invoke couldn't be called.
            After(delay, () => { if (!target.destroyed) Message(target, method); }, target, method);
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            timers.RemoveAll(t => t.owner == (object)target && t.method == method);
        }

        /// <summary>Runs an action after the given game seconds (the Animator's clip events use it); an Invoke names its owner and method.</summary>
        internal static void After(float seconds, Action action, MonoBehaviour owner = null, string method = null)
        {
            timers.Add(new Timer { at = time + seconds, action = action, owner = owner, method = method });
        }

        /// <summary>Runs an action on the main thread at the start of the next frame (thread-safe).</summary>
        public static void NextFrame(Action action) { nextFrame.Enqueue(action); }

        // ---------- destroy ----------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var all = new List<GameObject>();
                Walk(go, all.Add);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList()) if (g.live) Deactivate(c);
                }
                // Every OnDestroy runs before any component is gone, so each still finds its siblings.
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        if (g.live && c is Behaviour b && b.awoken && !c.destroyed) Message(c, "OnDestroy");
                    }
                }
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToList()) Forget(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component"); return; }
                if (comp.gameObject.live)
                {
                    Deactivate(comp);
                    if (comp is Behaviour b && b.awoken) Message(comp, "OnDestroy");
                }
                Forget(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            // An object that is neither a GameObject nor a component is only flagged as destroyed
            // here, and nothing it holds is released.
            obj.destroyed = true;
        }

        /// <summary>
        /// True when Destroy ends the behaviour or one of its parents at the end of this frame: as in Unity, where a
        /// tap's Destroy ends the frame that it runs in, such a behaviour never starts.
        /// </summary>
        static bool EndsThisFrame(MonoBehaviour mb)
        {
            return destroyQueue.Any(p => p.Value <= time && (p.Key == (Object)mb
                || p.Key is GameObject go && go.GetComponentsInChildren<MonoBehaviour>(true).Contains(mb)));
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, co => true);
            pendingStart.Remove(mb);
        }

        // ---------- scenes ----------

        internal static void RequestScene(string name) { pendingScene = name; }

        static void LoadSceneNow(string name)
        {
            int index = Scenes.FindIndex(s => s.Key == name);
            foreach (GameObject root in Roots().Where(r => !r.keepOnLoad).ToList()) DestroyNow(root);
            SceneManager.active = new Scene(name, index);
            var previous = BeginBuild(false);
            Guard(Scenes[index].Value);
            EndBuild(previous, true);
            SceneManager.RaiseLoaded(SceneManager.active);
        }

        /// <summary>Builds scene 0 as the device does at launch.</summary>
        public static void Boot()
        {
            LoadSceneNow(Scenes[0].Key);
        }

        // ---------- frames ----------

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, scene load.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = (float)Math.Min(now - lastFrameAt, 0.3333);
            lastFrameAt = now;
            deltaTime = unscaledDeltaTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            frameCount++;
            Input.BeginFrame();

            int queued = nextFrame.Count;
            Action action;
            for (int i = 0; i < queued && nextFrame.TryDequeue(out action); i++) Guard(action);

            while (pendingStart.Count > 0)
            {
                var starting = pendingStart.ToList();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in starting)
                {
                    if (mb.destroyed || mb.started || EndsThisFrame(mb)) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Message(mb, "Start");
                }
            }

            RunMessage("Update");

            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (Ready(co)) Step(co);
            }

            foreach (Timer t in timers.Where(t => t.at <= time).ToList())
            {
                timers.Remove(t);
                Guard(t.action);
            }

            RunMessage("LateUpdate");

            foreach (Coroutine co in coroutines.Where(c => c.endOfFrame).ToList())
            {
                if (co.done) continue;
                co.endOfFrame = false;
                if (co.owner.destroyed) { Finish(co); continue; }
                Step(co);
            }

            foreach (var pair in destroyQueue.Where(p => p.Value <= time).ToList())
            {
                destroyQueue.Remove(pair);
                DestroyNow(pair.Key);
            }

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        static void RunMessage(string name)
        {
            foreach (Component c in LiveComponents(true).ToList())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                if (FindMessage(mb.GetType(), name, null) != null) Message(mb, name);
            }
        }

        /// <summary>Runs one frame, then waits out the rest of its sixtieth of a second.</summary>
        public static void Tick()
        {
            double start = clock.Elapsed.TotalSeconds;
            Frame();
            double left = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
            if (left > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(left));
        }

        /// <summary>Sends OnApplicationFocus and OnApplicationPause to every live behaviour, as the device does.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (Component c in LiveComponents(true).ToList())
            {
                if (!(c is MonoBehaviour)) continue;
                Message(c, "OnApplicationPause", !focus);
                Message(c, "OnApplicationFocus", focus);
            }
        }

        /// <summary>Quits: OnApplicationQuit, then every object destroyed; the loop starts afresh.</summary>
        public static void Reset()
        {
            foreach (Component c in LiveComponents(true).ToList()) if (c is MonoBehaviour) Message(c, "OnApplicationQuit");
            // The scene goes before what was kept across loads, each latest first, so what was made on
            // the managers goes before them, its OnDestroy still seeing them.
            foreach (GameObject root in Roots().Reverse().OrderBy(r => r.keepOnLoad).ToList()) DestroyNow(root);
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            timers.Clear();
            destroyQueue.Clear();
            prefabCache.Clear();
            Action ignored;
            while (nextFrame.TryDequeue(out ignored)) { }
            pendingScene = null;
            building = null;
            SceneManager.ResetEvents();
            Input.Reset();
            PlayerPrefs.Reload();
            clock = Stopwatch.StartNew();
            lastFrameAt = 0;
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
