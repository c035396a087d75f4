// Stands in for the Unity engine: the player loop (lifecycle messages, coroutines, invokes, destroys, triggers, scenes,
// cloning) and EngineHost, the host's handle to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Name;
            public double Due;
            public float Rate;
            public bool Dead;
        }

        private const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> _invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double due)> _destroys = new List<(Object, double)>();
        internal static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
        internal static bool _building;
        internal static int _width = 1080, _height = 1920;
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Assembly, MethodInfo[]> _initializers = new Dictionary<Assembly, MethodInfo[]>();
        private static string _persistentDataPath;

        public static string PersistentDataPath
        {
            get
            {
                var path = _persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Identifier);
                Directory.CreateDirectory(path);
                return path;
            }
            set => _persistentDataPath = value;
        }

        public static string Identifier { get; set; } = "com.example.game";

        public static bool ShowingSplashScreen { get; set; }

        public static Func<string, byte[], string> WebServer { get; set; }

        public static bool Echo { get; set; } = true;

        public static List<string> Log { get; } = new List<string>();

        public static List<string> OpenedUrls { get; } = new List<string>();

        public static List<string> Labels { get; } = new List<string>();

        public static IEnumerable<GameObject> Objects => _objects.Where(InScene).ToArray();

        public static void Reset()
        {
            foreach (var g in _objects)
            {
                g._destroyed = true;
                g._components.ForEach(c => c._destroyed = true);
            }
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _operations.Clear();
            _scenes.Clear();
            _resources.Clear();
            _touching.Clear();
            _building = false;
            Time._time = Time._realtime = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input._held = Input._down = Input._up = false;
            Input._mousePosition = Vector3.zero;
            Input._keys.Clear();
            Input.multiTouchEnabled = true;
            Application.targetFrameRate = -1;
            ShowingSplashScreen = false;
            // A fixed seed here, where Unity seeds differently on each run.
            Random.InitState(0);
            SetScreen(1080, 1920);
            Social.Active = null;
            lock (Log)
            {
                Log.Clear();
            }
            OpenedUrls.Clear();
            Labels.Clear();
            RunInitializers();
        }

        public static void SetScreen(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public static void RegisterScene(string name, Action builder) => _scenes[name] = builder;

        /// <summary>
        /// The old scene is destroyed and the new one is built, awoken and enabled within this
        /// call; Unity's SceneManager.LoadScene completes on the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out var builder))
            {
                throw new ArgumentException("No scene registered as " + name);
            }
            foreach (var g in _objects.ToArray())
            {
                if (g.transform._parent is null && InScene(g) && !g._dontDestroy)
                {
                    DestroyNow(g);
                }
            }
            _building = true;
            try
            {
                builder();
            }
            finally
            {
                _building = false;
            }
            var made = _objects.FindAll(g => g._pending);
            made.ForEach(g => g._pending = false);
            made.ForEach(g => Sync(g, false));
        }

        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var g = new GameObject(name) { _prefab = true };
            foreach (var t in components)
            {
                g.AddComponent(t);
            }
            return g;
        }

        public static void RegisterResource(string path, Object asset) => _resources[path] = asset;

        /// <summary>
        /// Unlike Unity, no FixedUpdate or LateUpdate is sent, and OnGUI is sent once per frame
        /// where Unity sends it for each GUI event.
        /// </summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time._time += Time.deltaTime;
            Time._realtime += dt;
            foreach (var op in _operations)
            {
                // Loading progress jumps to 0.9 within one frame; in Unity it climbs as the scene
                // loads.
                op.progress = Math.Max(op.progress, 0.9f);
            }
            var behaviours = _objects.ToArray().SelectMany(g => g._components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours)
            {
                if (b._onEnabled && !b._started)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in behaviours)
            {
                if (b._onEnabled && b._started)
                {
                    Send(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines();
            // Trigger messages arrive here after Update and coroutines, where Unity's physics step
            // sends them before Update.
            CheckTriggers();
            Labels.Clear();
            foreach (var b in behaviours)
            {
                if (b._onEnabled && b._started)
                {
                    Send(b, "OnGUI");
                }
            }
            for (int i = 0; i < _destroys.Count; i++)
            {
                if (_destroys[i].due <= Time._time)
                {
                    var o = _destroys[i].obj;
                    _destroys.RemoveAt(i--);
                    DestroyNow(o);
                }
            }
            foreach (var op in _operations.ToArray())
            {
                if (op.allowSceneActivation && op._frame < Time.frameCount)
                {
                    _operations.Remove(op);
                    LoadScene(op._scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            _objects.RemoveAll(g => g._destroyed);
            Input._down = Input._up = false;
            Input._keys.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 60f - 0.001f); i > 0; i--)
            {
                Frame();
            }
        }

        public static void MouseDown(Vector2 pos)
        {
            Input._mousePosition = pos;
            Input._held = Input._down = true;
        }

        public static void MouseMove(Vector2 pos) => Input._mousePosition = pos;

        public static void MouseUp()
        {
            Input._held = false;
            Input._up = true;
        }

        public static void PressKey(KeyCode key) => Input._keys.Add(key);

        public static void Focus(bool focused) => SendAll("OnApplicationFocus", focused);

        public static void Quit()
        {
            SendAll("OnApplicationQuit");
            foreach (var g in _objects.ToArray())
            {
                if (g.transform._parent is null && InScene(g))
                {
                    DestroyNow(g);
                }
            }
        }

        public static GameObject Find(string name) => _objects.Find(g => g.name == name && InScene(g) && g.activeInHierarchy);

        internal static GameObject Root(GameObject g) => g.transform.root.gameObject;

        internal static bool InScene(GameObject g) => !g._destroyed && !Root(g)._prefab;

        private static bool Live(GameObject g) => !g._dying && !g._pending && InScene(g) && g.activeInHierarchy;

        internal static void Sync(GameObject g, bool deep)
        {
            foreach (var c in g._components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b._destroyed)
                {
                    continue;
                }
                bool live = Live(g);
                if (live && !b._awoken)
                {
                    b._awoken = true;
                    Send(b, "Awake");
                    live = Live(g);
                }
                bool on = live && b._enabled && !b._destroyed;
                if (on && !b._onEnabled)
                {
                    b._onEnabled = true;
                    Send(b, "OnEnable");
                }
                else if (!on && b._onEnabled)
                {
                    b._onEnabled = false;
                    Send(b, "OnDisable");
                }
                if (!live)
                {
                    StopCoroutines(b, null);
                }
            }
            if (deep)
            {
                foreach (var t in g.transform._children.ToArray())
                {
                    Sync(t.gameObject, true);
                }
            }
        }

        private static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            g.transform._children.ForEach(t => Collect(t.gameObject, all));
        }

        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here; Unity logs an error instead.
            if (Object.Dead(o) || o is Transform)
            {
                return;
            }
            if (o is GameObject g)
            {
                if (g._dying)
                {
                    return;
                }
                var all = new List<GameObject>();
                Collect(g, all);
                all.ForEach(x => x._dying = true);
                Sync(g, true);
                foreach (var b in all.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToArray())
                {
                    if (b._awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                foreach (var x in all)
                {
                    x._destroyed = true;
                    x._components.ForEach(c => c._destroyed = true);
                }
                g.transform._parent?._children.Remove(g.transform);
            }
            else if (o is MonoBehaviour b)
            {
                if (b._onEnabled)
                {
                    b._onEnabled = false;
                    Send(b, "OnDisable");
                }
                if (b._awoken)
                {
                    Send(b, "OnDestroy");
                }
                StopCoroutines(b, null);
                b._destroyed = true;
                b.gameObject._components.Remove(b);
            }
            else
            {
                o._destroyed = true;
                (o as Component)?.gameObject._components.Remove((Component)o);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (!_methods.TryGetValue(key, out var found))
            {
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(kAll).FirstOrDefault(m => !m.IsStatic && m.Name == name && m.GetParameters().Length == args);
                }
                _methods[key] = found;
            }
            return found;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                // An IEnumerator returned by a message such as Start is dropped here, so its body
                // never runs; Unity starts such a Start as a coroutine.
                m.Invoke(c, args);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        private static void LogException(Exception e) => Debug.Log((e is TargetInvocationException t ? t.InnerException : e).ToString());

        private static void SendAll(string name, params object[] args)
        {
            foreach (var g in _objects.ToArray())
            {
                if (Live(g))
                {
                    foreach (var b in g._components.OfType<MonoBehaviour>().ToArray())
                    {
                        Send(b, name, args);
                    }
                }
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!Live(owner.gameObject))
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner, _routine = routine, _name = name };
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name) =>
            _coroutines.ForEach(c => c._done |= ReferenceEquals(c._owner, owner) && (name == null || c._name == name));

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c._routine.MoveNext())
                {
                    c._done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c._done = true;
                LogException(e);
                return;
            }
            var wait = c._routine.Current;
            c._frame = Time.frameCount;
            if (wait is IEnumerator nested)
            {
                wait = Start(c._owner, nested, null);
            }
            if (wait is WaitForSeconds w)
            {
                c._until = Time._time + w._seconds;
            }
            c._wait = wait;
        }

        private static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case Coroutine n:
                    return n._done;
                case AsyncOperation op:
                    return op.isDone;
                case WaitUntil u:
                    return c._frame < Time.frameCount && u._predicate();
                case WaitForSeconds _:
                    return c._frame < Time.frameCount && Time._time >= c._until;
                default:
                    return c._frame < Time.frameCount;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var c in _coroutines.ToArray())
            {
                try
                {
                    if (!c._done && Ready(c))
                    {
                        Step(c);
                    }
                }
                catch (Exception e)
                {
                    c._done = true;
                    LogException(e);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        private static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                i.Dead |= i.Owner._destroyed;
                if (i.Dead || Time._time < i.Due)
                {
                    continue;
                }
                i.Dead = i.Rate <= 0f;
                i.Due += i.Rate;
                if (FindMethod(i.Owner.GetType(), i.Name, 0) == null)
                {
                    Debug.Log("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Name + " couldn't be called.");
                }
                Send(i.Owner, i.Name);
            }
            _invokes.RemoveAll(i => i.Dead);
        }

        /// <summary>
        /// Any two enabled colliders on different live objects count here; Unity also needs a
        /// Rigidbody2D and isTrigger. Only OnTriggerEnter2D is sent, never Stay or Exit.
        /// </summary>
        private static void CheckTriggers()
        {
            var colliders = _objects.Where(Live).SelectMany(g => g._components.OfType<Collider2D>()).Where(c => c.enabled).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    if (colliders[i].gameObject != colliders[j].gameObject && Overlap(colliders[i], colliders[j]))
                    {
                        touching.Add(pair);
                        if (!_touching.Contains(pair))
                        {
                            entered.Add(pair);
                        }
                    }
                }
            }
            _touching = touching;
            foreach (var (a, b) in entered)
            {
                foreach (var m in a.GetComponents<MonoBehaviour>())
                {
                    Send(m, "OnTriggerEnter2D", b);
                }
                foreach (var m in b.GetComponents<MonoBehaviour>())
                {
                    Send(m, "OnTriggerEnter2D", a);
                }
            }
        }

        /// <summary>
        /// Boxes here are axis-aligned around the transform position and ignore rotation, unlike
        /// Unity's shapes.
        /// </summary>
        private static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            return Math.Abs(pa.x - pb.x) * 2 < a.size.x * Math.Abs(sa.x) + b.size.x * Math.Abs(sb.x)
                && Math.Abs(pa.y - pb.y) * 2 < a.size.y * Math.Abs(sa.y) + b.size.y * Math.Abs(sb.y);
        }

        internal static Camera MainCamera()
        {
            foreach (var g in _objects)
            {
                if (g.tag == "MainCamera" && InScene(g) && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled)
                {
                    return c;
                }
            }
            return null;
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            var g = original as GameObject ?? (original as Component)?.gameObject;
            if (g is null)
            {
                return original.Copy();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(g, parent, map);
            root.name = g.name + "(Clone)";
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform._rotation = rotation.Value;
            }
            // Every instance field is copied, private and unserialized ones too, where Unity's
            // Instantiate copies only serialized fields and leaves the rest as the constructor
            // sets them.
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    var copy = (Component)pair.Value;
                    copy._enabled = c._enabled;
                    CopyFields(c, copy, typeof(Component), map);
                }
            }
            Sync(root, true);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, _activeSelf = src._activeSelf };
            Transform st = src.transform, t = g.transform;
            if (st is RectTransform sr)
            {
                g.MakeRect();
                ((RectTransform)g.transform).sizeDelta = sr.sizeDelta;
                t = g.transform;
            }
            map[src] = g;
            map[st] = t;
            t._localPosition = st._localPosition;
            t._localScale = st._localScale;
            t._rotation = st._rotation;
            t._parent = parent;
            parent?._children.Add(t);
            foreach (var c in src._components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st._children)
            {
                CloneTree(child.gameObject, t, map);
            }
            return g;
        }

        private static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != stop && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(kAll))
                {
                    if (!f.IsStatic && !f.IsLiteral)
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null || v is Delegate)
            {
                return null;
            }
            var type = v.GetType();
            if (v is Object || type.IsValueType || v is string || map.ContainsKey(v))
            {
                return map.TryGetValue(v, out var mapped) ? mapped : v;
            }
            object copy;
            // Runtime listeners are carried over here, retargeted to the clone; Unity's
            // Instantiate keeps only persistent listeners.
            if (v is Events.UnityEvent e)
            {
                var ev = (Events.UnityEvent)Activator.CreateInstance(type, true);
                foreach (var d in e._calls)
                {
                    ev._calls.Add(d.Target is Object o && map.TryGetValue(o, out var target)
                        ? (Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), target, d.Method)
                        : d);
                }
                return map[v] = ev;
            }
            if (v is Array a)
            {
                var arr = (Array)a.Clone();
                map[v] = arr;
                for (int i = 0; i < arr.Length; i++)
                {
                    arr.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return arr;
            }
            if (v is IList list && type.IsGenericType)
            {
                var l = (IList)(map[v] = Activator.CreateInstance(type));
                foreach (var x in list)
                {
                    l.Add(CopyValue(x, map));
                }
                return l;
            }
            if (v is IDictionary dict && type.IsGenericType)
            {
                var d = (IDictionary)(map[v] = Activator.CreateInstance(type));
                foreach (DictionaryEntry x in dict)
                {
                    d.Add(CopyValue(x.Key, map), CopyValue(x.Value, map));
                }
                return d;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace?.StartsWith("System") == true)
            {
                return v;
            }
            copy = map[v] = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, null, map);
            return copy;
        }

        /// <summary>
        /// Each [RuntimeInitializeOnLoadMethod] runs again on every Reset, where Unity runs each
        /// once per load.
        /// </summary>
        private static void RunInitializers()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine));
            while (queue.Count > 0)
            {
                foreach (var n in queue.Dequeue().GetReferencedAssemblies())
                {
                    try
                    {
                        if (seen.Add(n.Name) && Assembly.Load(n) is Assembly a && UsesEngine(a))
                        {
                            queue.Enqueue(a);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_initializers.TryGetValue(a, out var methods))
                {
                    _initializers[a] = methods = UsesEngine(a) ? FindInitializers(a) : Array.Empty<MethodInfo>();
                }
                foreach (var m in methods)
                {
                    m.Invoke(null, null);
                }
            }
        }

        private static bool UsesEngine(Assembly a) => a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine");

        private static MethodInfo[] FindInitializers(Assembly a)
        {
            Type[] types;
            try
            {
                types = a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetMethods(kAll))
                .Where(m => m.IsStatic && m.GetParameters().Length == 0 && m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                .ToArray();
        }
    }
}
