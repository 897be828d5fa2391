// Stand-in of the Unity engine (UnityEngine): the player loop (Engine), scenes (Application), Time and Debug, for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The part of Unity's player that runs the frames: life cycle, coroutines, invokes, destroys, level loads.</summary>
    public static class Engine
    {
        internal sealed class Invocation
        {
            public readonly string Method; public float Due; public readonly float Rate;
            public Invocation(string method, float due, float rate) { Method = method; Due = due; Rate = rate; }
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Queue<(int level, bool additive, AsyncOperation op)> s_PendingLevels = new Queue<(int, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static float s_FixedAccumulator;

        /// <summary>Seconds that one frame lasts (the host runs a fixed step).</summary>
        public static float FrameTime = 1f / 30f;
        public static float FixedTime = 0.02f;
        /// <summary>Set by the host: creates the root objects of the level that is loaded (scenes are not written).</summary>
        public static Action<int> LevelLoader;
        public static int LevelCount = 1;
        /// <summary>Set by the host: the name of the level of that index (scenes are not written).</summary>
        public static Func<int, string> LevelName = i => "Level" + i;
        public static bool QuitRequested;
        /// <summary>The level loaded last and those loaded additively over it.</summary>
        public static readonly List<int> LoadedLevels = new List<int>();
        /// <summary>Exceptions thrown by the game's scripts; like Unity, the loop logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        public static void MarkAsAsset(GameObject go) { go.m_IsAsset = true; s_Objects.Remove(go); }
        public static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }

        /// <summary>Destroys every object and forgets all pending work: a fresh player (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_DestroyQueue.Clear(); s_PendingLevels.Clear(); Errors.Clear(); UnityPlayer.Clear();
            QuitRequested = false; s_FixedAccumulator = 0f;
            Random.Reseed(1); ParticleEmitter.Reseed(12345); Physics.Reset();
            Time.time = 0f; Time.deltaTime = 0f; Time.timeScale = 1f; Time.realtimeSinceStartup = 0f;
            Application.loadedLevel = 0;
            LoadedLevels.Clear();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.realtimeSinceStartup += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            UnityPlayer.Deliver();
            RunStarts();
            s_FixedAccumulator += frameDelta;
            // Nothing caps the number of fixed steps per frame, unlike Unity, which limits
            // catch-up by Time.maximumDeltaTime. For example, timeScale 10 with the 1/30 s frame
            // gives frameDelta 0.333 s, so 16 FixedUpdate steps run in one frame and the remainder
            // carries over.
            while (s_FixedAccumulator >= FixedTime && FixedTime > 0f)
            {
                s_FixedAccumulator -= FixedTime;
                // Time.time stays at the frame's time during FixedUpdate here. Unity returns
                // Time.fixedTime there, which advances in fixed steps.
                Time.deltaTime = FixedTime;
                CallAll("FixedUpdate");
                foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) ((Rigidbody)o).Step(FixedTime);
                Physics.Contacts();
            }
            Time.deltaTime = frameDelta;
            RunStarts();
            CallAll("Update");
            RunInvokes();
            RunCoroutines();
            RunStarts();
            CallAll("LateUpdate");
            // Animations are sampled after LateUpdate here, whereas Unity evaluates them before
            // LateUpdate. A script that overrides an animated Transform in LateUpdate keeps its
            // change in Unity but has it overwritten in this stub.
            foreach (Object o in Object.FindObjectsOfType(typeof(Animation))) if (((Animation)o).enabled) ((Animation)o).Step(Time.deltaTime);
            foreach (Object o in Object.FindObjectsOfType(typeof(ParticleEmitter))) ((ParticleEmitter)o).Step(Time.deltaTime);
            ProcessDestroyQueue();
            while (s_PendingLevels.Count > 0)
            {
                var (level, additive, op) = s_PendingLevels.Dequeue();
                if (!additive)
                {
                    foreach (GameObject go in s_Objects.ToArray())
                        if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroy) DestroyNow(go);
                    Application.loadedLevel = level;
                    LoadedLevels.Clear();
                }
                LoadedLevels.Add(level);
                // After a load, no OnLevelWasLoaded message goes to scripts, unlike Unity's level
                // loading; only the host's LevelLoader runs.
                LevelLoader?.Invoke(level);
                if (op != null) op.isDone = true;
            }
            Input.EndFrame();
        }

        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        /// <summary>The device paused or resumed the app: OnApplicationPause to every script.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Live(mb)) CallMessage(mb, "OnApplicationPause", paused);
        }

        internal static AsyncOperation LoadLevel(int level, bool additive)
        {
            var op = new AsyncOperation();
            s_PendingLevels.Enqueue((level, additive, op));
            return op;
        }

        // ---- life cycle ----
        static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && !mb.gameObject.m_IsAsset && mb.gameObject.activeInHierarchy; }
        static bool ActiveAndEnabled(MonoBehaviour mb) { return Live(mb) && mb.enabled; }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            s_Behaviours.Add(mb);
            if (!Live(mb)) return;
            Awake(mb);
            if (mb.enabled && Live(mb)) Enable(mb);
        }

        static void Awake(MonoBehaviour mb) { mb.m_Awoken = true; CallMessage(mb, "Awake", null); }
        static void Enable(MonoBehaviour mb) { mb.m_EnableCalled = true; CallMessage(mb, "OnEnable", null); }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            CallMessage(mb, "OnDisable", null);
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (!Live(mb)) return;
            if (!mb.m_Awoken) Awake(mb);
            if (mb.enabled && !mb.m_EnableCalled) Enable(mb);
            else if (!mb.enabled) Disable(mb);
        }

        internal static List<(MonoBehaviour, bool)> ActiveStates(GameObject root)
        {
            var list = new List<(MonoBehaviour, bool)>();
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true)) list.Add((mb, Live(mb)));
            return list;
        }

        internal static void ApplyActiveChange(List<(MonoBehaviour, bool)> before)
        {
            foreach (var (mb, was) in before)
            {
                if (mb.m_Destroyed) continue;
                bool now = Live(mb);
                if (now && !was)
                {
                    if (!mb.m_Awoken) Awake(mb);
                    if (mb.enabled && !mb.m_EnableCalled && Live(mb)) Enable(mb);
                }
                else if (was && !now)
                {
                    foreach (Coroutine c in mb.m_Coroutines) c.m_Done = true;
                    Disable(mb);
                }
            }
        }

        static void RunStarts()
        {
            while (true)
            {
                var pending = s_Behaviours.Where(mb => !mb.m_Started && mb.m_Awoken && ActiveAndEnabled(mb)).ToArray();
                if (pending.Length == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_Started || !ActiveAndEnabled(mb)) continue;
                    mb.m_Started = true;
                    CallMessage(mb, "Start", null);
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && ActiveAndEnabled(mb) && Methods(mb.GetType(), method).Length > 0) CallMessage(mb, method, null);
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!Live(mb) || mb.m_Invokes.Count == 0) continue;
                foreach (Invocation inv in mb.m_Invokes.ToArray())
                {
                    if (Time.time < inv.Due || mb.m_Destroyed) continue;
                    if (inv.Rate < 0f) mb.m_Invokes.Remove(inv);
                    else inv.Due = Math.Max(inv.Due + inv.Rate, Time.time + 1e-4f);
                    CallMessage(mb, inv.Method, null);
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            var c = new Coroutine(routine, name);
            mb.m_Coroutines.Add(c);
            Advance(c);
            c.m_StartFrame = Time.realtimeSinceStartup;
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); c.m_Done = true; return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Waiting = current;
                if (current is WaitForSeconds w) c.m_WakeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Coroutines.Count == 0) continue;
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (c.m_Done || !Live(mb) || c.m_StartFrame == Time.realtimeSinceStartup) continue;
                    object w = c.m_Waiting;
                    bool ready = w is WaitForSeconds ? Time.time >= c.m_WakeTime
                        : w is Coroutine other ? other.m_Done
                        : w is AsyncOperation op ? op.isDone
                        : true;
                    if (ready) Advance(c);
                }
                mb.m_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        // ---- messages ----
        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
                        && !list.Any(x => x.GetParameters().Length == m.GetParameters().Length)) list.Add(m);
            return s_Methods[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a method by name, as SendMessage does; returns its result.</summary>
        internal static object Call(MonoBehaviour mb, string name, object value, out bool found)
        {
            MethodInfo[] methods = Methods(mb.GetType(), name);
            found = methods.Length > 0;
            if (!found) return null;
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? methods[0];
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                object arg = value;
                if (arg != null && !p.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, p);
                args = new[] { arg };
            }
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            object result = Call(mb, name, value, out bool found);
            if (result is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, name);
            return found;
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.Name == name || x.FullName == name))
                .OrderBy(x => x.Namespace == "UnityEngine" ? 0 : 1).FirstOrDefault();
            if (t != null) s_Types[name] = t;
            return t;
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o) { if (!s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o); }
        internal static bool Destroying(Object o) { return s_DestroyQueue.Contains(o); }

        static void ProcessDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.m_Destroyed = true;
                go.transform.m_Destroyed = true;
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c) DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                foreach (Coroutine co in mb.m_Coroutines) co.m_Done = true;
                Disable(mb);
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            c.gameObject.m_Components.Remove(c);
        }

        // ---- instantiate ----
        internal static Object Clone(Object original)
        {
            if (original is GameObject go) return CloneRoot(go);
            if (original is Component comp)
            {
                GameObject copy = CloneRoot(comp.gameObject);
                return copy.m_Components[comp.gameObject.m_Components.IndexOf(comp)];
            }
            Object o = original.ShallowCopy();
            o.m_Destroyed = false;
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneRoot(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var added = new List<Component>();
            GameObject copy = CloneTree(original, null, map, added);
            copy.name = original.name + "(Clone)";
            foreach (Component c in added) Remap(c, map);
            foreach (Component c in added) OnComponentAdded(c);
            return copy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> added)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
            go.m_ActiveSelf = src.m_ActiveSelf;
            Transform t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            map[src] = go; map[src.transform] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)c.ShallowCopy();
                cc.m_GameObject = go;
                if (cc is MonoBehaviour mb)
                {
                    mb.m_Awoken = mb.m_Started = mb.m_EnableCalled = false;
                    mb.m_Coroutines = new List<Coroutine>();
                    mb.m_Invokes = new List<Invocation>();
                }
                go.m_Components.Add(cc);
                map[c] = cc;
                added.Add(cc);
            }
            foreach (Transform child in src.transform.m_Children.ToArray()) CloneTree(child.gameObject, t, map, added);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour) || type == typeof(Behaviour)) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array multi && multi.Rank > 1) f.SetValue(c, multi.Clone());
                    else if (v is Array arr && !f.FieldType.GetElementType().IsValueType)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is Array varr) f.SetValue(c, varr.Clone());
                    else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }

    public static class Application
    {
        public static int levelCount { get { return Engine.LevelCount; } }
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get { return Engine.LevelName(loadedLevel); } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void LoadLevel(int index) { Engine.LoadLevel(index, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadLevel(index, false); }
        public static void LoadLevelAdditive(int index) { Engine.LoadLevel(index, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.LoadLevel(index, true); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese = 6, English = 10, Finnish = 13, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34 }
}
