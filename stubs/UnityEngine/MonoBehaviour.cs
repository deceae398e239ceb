// Stand-in for the Unity engine's MonoBehaviour, its messages (found by reflection, cached per type),
// coroutines, Invoke, Time and the player loop that the host drives one frame at a time (PlayerLoop.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, dying;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            World.coroutines.Add(co);
            co.Run();
            return co;
        }

        // Runs the named method (private allowed) after `time` seconds of scaled time; disabling or
        // deactivating does not cancel it, destroying does.
        public void Invoke(string methodName, float time)
        {
            World.invokes.Add(new World.PendingInvoke { owner = this, method = methodName, due = World.time + Math.Max(0f, time) });
        }
        public void CancelInvoke(string methodName) { World.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Understands yield null (next frame), WaitForSeconds (scaled time), a Coroutine (waits for it),
    // an IEnumerator (runs it nested), an AsyncOperation (until isDone); anything else waits one frame.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        int yieldFrame;
        double resumeTime;
        Coroutine waitingFor, parent;
        AsyncOperation waitOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
        internal MonoBehaviour Owner { get { return owner; } }

        internal bool Ready()
        {
            if (done || Time.frameCount <= yieldFrame) return false;
            if (waitingFor != null && !waitingFor.done) return false;
            if (waitOp != null && !waitOp.isDone) return false;
            return World.time >= resumeTime;
        }

        internal void Run()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (done) return;
                if (!more) { Finish(); return; }
                object y = routine.Current;
                waitingFor = null; waitOp = null; resumeTime = 0;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds) { resumeTime = World.time + ((WaitForSeconds)y).seconds; return; }
                if (y is IEnumerator && !(y is Coroutine))
                {
                    Coroutine inner = new Coroutine(owner, (IEnumerator)y);
                    World.coroutines.Add(inner);
                    inner.Run();
                    y = inner;
                }
                if (y is Coroutine)
                {
                    Coroutine c = (Coroutine)y;
                    if (c.done) continue;
                    c.parent = this;
                    waitingFor = c;
                    return;
                }
                if (y is AsyncOperation)
                {
                    if (((AsyncOperation)y).isDone) continue;
                    waitOp = (AsyncOperation)y;
                }
                return;
            }
        }

        void Finish()
        {
            done = true;
            Coroutine p = parent;
            parent = null;
            if (p != null && !p.done && p.waitingFor == this) { p.waitingFor = null; p.Run(); }
        }
        internal void Stop() { done = true; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static float fixedTime;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = fixedTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class PlayerLoop
    {
        public static int frameCount { get { return Time.frameCount; } }

        // One frame: Start, FixedUpdate (0.02 steps of scaled time), Update, Invokes, coroutines,
        // LateUpdate, OnGUI, then scene switch and end-of-frame Destroy.
        public static void Step(float dt)
        {
            World.inStep = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = dt;
                // deltaTime here is dt times timeScale with no upper bound, where Unity clamps
                // Time.deltaTime to Time.maximumDeltaTime. A step of 1 second at timeScale 1 gives
                // a deltaTime of 1 here.
                Time.deltaTime = dt * Time.timeScale;
                World.time += Time.deltaTime;
                World.unscaledTime += dt;
                Time.time = (float)World.time;
                Time.timeSinceLevelLoad += Time.deltaTime;
                Input.BeginFrame();
                foreach (AsyncOperation op in World.asyncOps)
                    if (op.startFrame < Time.frameCount && op.progress < 0.9f) op.progress = 0.9f;

                foreach (MonoBehaviour mb in World.behaviours.ToArray())
                {
                    if (!mb.alive || !mb.onEnabled || mb.started) continue;
                    mb.started = true;
                    Messages.Send(mb, Msg.Start);
                }

                float frameDelta = Time.deltaTime;
                World.fixedAccum += frameDelta;
                // This catch-up loop has no cap, so each FixedUpdate that fits in the frame runs:
                // a 1 second frame gives 50 calls at 0.02. Unity limits the fixed steps per frame
                // through Time.maximumDeltaTime.
                while (World.fixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
                {
                    World.fixedAccum -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Time.time = Time.fixedTime;
                    SendAll(Msg.FixedUpdate);
                }
                Time.deltaTime = frameDelta;
                Time.time = (float)World.time;

                SendAll(Msg.Update);
                World.RunInvokes();
                foreach (Coroutine co in World.coroutines.ToArray())
                {
                    if (co.done) continue;
                    if (!co.Owner.alive) { co.Stop(); continue; }
                    if (co.Ready()) co.Run();
                }
                World.coroutines.RemoveAll(c => c.done);
                SendAll(Msg.LateUpdate);
                // OnGUI runs once per frame here with no event phases, whereas Unity calls it
                // several times per frame, once for each GUI event such as layout, repaint and
                // input.
                SendAll(Msg.OnGUI);

                foreach (AsyncOperation op in World.asyncOps.ToArray())
                {
                    if (op.progress < 0.9f || !op.allowSceneActivation) continue;
                    World.asyncOps.Remove(op);
                    World.LoadSceneNow(op.level);
                    op.progress = 1f;
                    op.isDone = true;
                }
                if (World.pendingLevel != null)
                {
                    string level = World.pendingLevel;
                    World.pendingLevel = null;
                    World.LoadSceneNow(level);
                }
                while (World.pendingDestroy.Count > 0)
                {
                    Object[] batch = World.pendingDestroy.ToArray();
                    World.pendingDestroy.Clear();
                    foreach (Object o in batch) World.DestroyNow(o);
                }
                PlayerPrefs.Flush();
            }
            finally
            {
                World.inStep = false;
                Input.EndFrame();
            }
        }

        static void SendAll(Msg msg)
        {
            foreach (MonoBehaviour mb in World.behaviours.ToArray())
                if (mb.alive && mb.onEnabled && mb.started) Messages.Send(mb, msg);
        }

        // A fresh world: every object dead, registrations, time, input and the PlayerPrefs cache dropped.
        public static void ResetWorld()
        {
            PlayerPrefs.Flush();
            PlayerPrefs.Drop();
            foreach (GameObject go in World.objects) World.Kill(go);
            foreach (GameObject go in World.assets) World.Kill(go);
            World.objects.Clear();
            World.assets.Clear();
            World.behaviours.Clear();
            World.coroutines.Clear();
            World.invokes.Clear();
            World.pendingDestroy.Clear();
            World.asyncOps.Clear();
            World.pendingLevel = null;
            World.suspend = 0;
            World.assetBuild = 0;
            World.time = World.unscaledTime = World.fixedAccum = 0;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Resources.Reset();
            Random.Reset();
        }
    }

    internal enum Msg { Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy, OnGUI, Count }

    internal static class Messages
    {
        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Send(MonoBehaviour mb, Msg msg)
        {
            MethodInfo[] methods;
            Type type = mb.GetType();
            if (!cache.TryGetValue(type, out methods))
            {
                methods = new MethodInfo[(int)Msg.Count];
                for (int i = 0; i < methods.Length; i++)
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && methods[i] == null; t = t.BaseType)
                        methods[i] = t.GetMethod(((Msg)i).ToString(), Flags, null, Type.EmptyTypes, null);
                cache[type] = methods;
            }
            MethodInfo m = methods[(int)msg];
            if (m == null) return;
            object result = Invoke(mb, m, null);
            if (msg == Msg.Start && result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
        }

        // A method by name for SendMessage/Invoke: prefers one parameter when an argument is given.
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null) none = m;
                    if (n == 1 && one == null) one = m;
                }
            return withArg ? (one ?? none) : (none ?? one);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
    }

    internal static class World
    {
        internal class PendingInvoke { internal MonoBehaviour owner; internal string method; internal double due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        internal static string pendingLevel;
        internal static int suspend, assetBuild;
        internal static bool inStep;
        internal static double time, unscaledTime, fixedAccum;

        internal static void Activate(GameObject root)
        {
            if (suspend > 0 || root.isAsset || !root.alive) return;
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(root, list);
            ActivateList(list);
        }

        internal static void ActivateAll()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.alive && go.transform.parent is null) CollectBehaviours(go, list);
            ActivateList(list);
        }

        static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components)
                if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            foreach (Transform child in go.transform.children) CollectBehaviours(child.gameObject, list);
        }

        // All pending Awakes first, then OnEnable/OnDisable for each behaviour whose state changed.
        internal static void ActivateList(List<MonoBehaviour> list)
        {
            if (suspend > 0) return;
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.alive || mb.awoken || mb.dying || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) continue;
                mb.awoken = true;
                Messages.Send(mb, Msg.Awake);
            }
            foreach (MonoBehaviour mb in list) Refresh(mb);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset) return;
            bool goActive = mb.gameObject.activeInHierarchy;
            bool should = mb.alive && mb.awoken && !mb.dying && mb.enabledField && goActive;
            if (should && !mb.onEnabled) { mb.onEnabled = true; Messages.Send(mb, Msg.OnEnable); }
            else if (!should && mb.onEnabled) { mb.onEnabled = false; Messages.Send(mb, Msg.OnDisable); }
            if (!goActive || mb.dying) StopCoroutines(mb);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.Owner, mb)) co.Stop();
        }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (!inv.owner.alive) { invokes.Remove(inv); continue; }
                if (time < inv.due) continue;
                invokes.Remove(inv);
                MethodInfo m = Messages.Find(inv.owner.GetType(), inv.method, false);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Messages.Invoke(inv.owner, m, null);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || !obj.alive) return;
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj.alive = false;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<MonoBehaviour> mbs = new List<MonoBehaviour>();
            CollectBehaviours(root, mbs);
            foreach (MonoBehaviour mb in mbs) { mb.dying = true; Refresh(mb); }
            foreach (MonoBehaviour mb in mbs) if (mb.awoken && mb.alive) Messages.Send(mb, Msg.OnDestroy);
            Transform parent = root.transform.parent;
            if (!(parent is null)) parent.children.Remove(root.transform);
            Kill(root);
            objects.RemoveAll(g => !g.alive);
            assets.RemoveAll(g => !g.alive);
            behaviours.RemoveAll(b => !b.alive);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!(mb is null))
            {
                mb.dying = true;
                Refresh(mb);
                if (mb.awoken) Messages.Send(mb, Msg.OnDestroy);
                invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
                behaviours.Remove(mb);
            }
            c.alive = false;
            c.gameObject.components.Remove(c);
        }

        internal static void Kill(GameObject go)
        {
            go.alive = false;
            foreach (Component c in go.components)
            {
                c.alive = false;
                if (c is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)c);
                    invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
        }

        // Unloads the scene objects not kept by DontDestroyOnLoad and runs the scene's builder; Awake and
        // OnEnable wait until the builder returns.
        internal static void LoadSceneNow(string level)
        {
            Action build = Application.SceneBuilder(level);
            if (build == null) { Debug.LogError("Scene '" + level + "' couldn't be loaded: it is not registered."); return; }
            foreach (GameObject go in objects.ToArray())
                if (go.alive && go.transform.parent is null && !go.dontDestroy) DestroyNow(go);
            Application.loadedLevelName = level;
            Time.timeSinceLevelLoad = 0;
            suspend++;
            try { build(); }
            finally { suspend--; }
            ActivateAll();
        }
    }
}
