// Stand-in for Unity (UnityEngine): the engine's loop, which Unity itself hides. The host and the
// tests drive it: scene builders and assets are registered here, and each Frame runs the scripts'
// Awake, Start, Update and coroutines as Unity does, with a fixed step of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 60f;
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static bool buildingAsset, building;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static List<Action> nextFrame = new List<Action>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static string pendingScene;

        public static bool Touch;
        public static string SceneName { get; private set; }
        public static readonly List<string> Logs = new List<string>();
        public static event Action<string> OnLog;
        public static string PrefsPath;

        /// <summary>Names the PlayerPrefs file: loads it now, and PlayerPrefs.Save writes it.</summary>
        public static void UsePrefsFile(string path) { PrefsPath = path; PlayerPrefs.Load(path); }

        public static IEnumerable<GameObject> Live { get { return live.Where(g => !g.destroyed); } }

        public static void Log(string line)
        {
            Logs.Add(line);
            if (OnLog != null) OnLog(line);
        }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Builds a prefab or other asset that Resources.Load finds under path; it never runs.</summary>
        public static T AddAsset<T>(string path, Func<T> build) where T : Object
        {
            buildingAsset = true;
            try
            {
                T asset = build();
                assets[path] = asset;
                return asset;
            }
            finally { buildingAsset = false; }
        }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        internal static void NextFrame(Action action) { nextFrame.Add(action); }
        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Destroys every object and restarts the clock; assets and scene builders stay.</summary>
        public static void Reset()
        {
            foreach (GameObject g in live.ToArray()) Kill(g);
            live.Clear(); routines.Clear(); doomed.Clear(); nextFrame.Clear(); keysDown.Clear(); Logs.Clear();
            pendingScene = null; SceneName = null; Touch = false;
            Time.timeScale = 1; Time.time = 0; Time.realtimeSinceStartup = 0; Time.deltaTime = 0;
            Application.Quitted = false; Application.OpenedUrls.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            if (pendingScene != null) LoadPending();
            List<Action> actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action a in actions) a();

            // deltaTime is always the fixed step times timeScale, while Unity's varies with real
            // frame time.
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Step;

            List<MonoBehaviour> running = Live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in running)
            {
                if (b.started || b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            foreach (MonoBehaviour b in running)
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (Routine r in routines.ToArray()) r.Step();
            routines.RemoveAll(r => r.handle.done);

            keysDown.Clear();
            foreach (KeyValuePair<Object, float> d in doomed.ToArray())
            {
                if (d.Value > Time.time) continue;
                doomed.Remove(d);
                // A Transform given to Destroy is silently skipped, where Unity reports an error;
                // other components leave their object's list.
                if (d.Key is GameObject g) Kill(g);
                else if (d.Key is Component c && !(c is Transform)) { c.gameObject.components.Remove(c); c.destroyed = true; }
            }
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in Live.ToArray())
                if (g.transform.parent == null && !g.keep) Kill(g);
            SceneName = name;
            Log("scene " + name);
            building = true;
            List<GameObject> before = live.ToList();
            try { scenes[name](); }
            finally { building = false; }
            foreach (GameObject g in live.Except(before).ToList())
                if (g.transform.parent == null) AwakeTree(g);
        }

        internal static object Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, Any, null, Type.EmptyTypes, null);
            if (m == null) return null;
            // Unlike Unity, which logs an exception thrown by a script message and carries on, the
            // exception leaves Frame or the caller here, unwrapped from the reflection call.
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        internal static void Awake(Component c)
        {
            if (building || !(c is MonoBehaviour b) || b.awoken || c.gameObject.isAsset) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (building || g.isAsset || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray()) Awake(c);
            foreach (Transform child in g.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj == null) return;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>
        /// No OnDisable or OnDestroy is called on the scripts, unlike Unity; objects are only
        /// flagged and dropped.
        /// </summary>
        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            if (g.transform.parentTr != null) g.transform.parentTr.children.Remove(g.transform);
            live.Remove(g);
        }

        /// <summary>Clones a whole hierarchy with its components and their serialized field values;
        /// references inside the original point at the clone's own objects.</summary>
        internal static Object Clone(Object original, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject root;
            try
            {
                root = CloneTree(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                if (position.HasValue) root.transform.position = position.Value;
            }
            finally { building = wasBuilding; }
            AwakeTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            if (parent != null) { copy.transform.parentTr = parent; parent.children.Add(copy.transform); }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Private fields of the game's own scripts are skipped, so unlike Unity a
                    // private field marked SerializeField keeps its default in the clone.
                    if (!f.IsPublic && !engineType) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            // Lists and arrays of plain values come back as the same instance, so clone and
            // original share them, whereas Unity's serializer gives the clone its own copy.
            return value;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(body);
            r.Advance();
            if (!r.handle.done) routines.Add(r);
            return r.handle;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public readonly Coroutine handle = new Coroutine();
            object waitFor;
            float until;

            public void Step()
            {
                if (handle.done) return;
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { handle.done = true; return; }
                if (waitFor is WaitForSeconds && Time.time < until) return;
                if (waitFor is WWW w && !w.isDone) return;
                if (waitFor is Coroutine c && !c.done) return;
                Advance();
            }

            public void Advance()
            {
                while (stack.Count > 0)
                {
                    bool more;
                    try { more = stack.Peek().MoveNext(); }
                    catch (Exception) { handle.done = true; throw; }
                    if (!more) { stack.Pop(); continue; }
                    waitFor = stack.Peek().Current;
                    if (waitFor is WaitForSeconds s) until = Time.time + s.seconds;
                    if (waitFor is IEnumerator nested) { stack.Push(nested); continue; }
                    return;
                }
                handle.done = true;
            }
        }
    }
}
