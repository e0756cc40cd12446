// Stand-in for UnityEngine (the engine is not rebuilt): Engine, the frame loop the host drives (not a Unity API), and the object bookkeeping behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building, levelPending;
        internal static int frame;
        static float fixedTime;

        public static Action<int> SceneLoader;
        public static bool QuitRequested { get; internal set; }

        public static void Reset(string dataFolder)
        {
            DestroyAll();
            QuitRequested = false;
            coroutines.Clear();
            pendingDestroy.Clear();
            levelPending = false;
            frame = 0;
            fixedTime = 0f;
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Application.dataPath = Directory.CreateDirectory(Path.Combine(dataFolder, "Data")).FullName;
            Application.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(dataFolder, "Data", "StreamingAssets")).FullName;
            Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(dataFolder, "Persistent")).FullName;
            Application.temporaryCachePath = Directory.CreateDirectory(Path.Combine(dataFolder, "Cache")).FullName;
        }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var m in behaviours.ToList())
                if (m.live && !m.started)
                {
                    m.started = true;
                    if (Send(m, "Start") is IEnumerator routine) StartCoroutine(m, routine);
                }
            // Catch-up is uncapped: one long step runs as many FixedUpdate calls as fit, where
            // Unity stops at its maximum allowed timestep.
            for (; fixedTime + Time.fixedDeltaTime <= Time.time; fixedTime += Time.fixedDeltaTime) Broadcast("FixedUpdate", true);
            Broadcast("Update", true);
            Resume(false);
            Broadcast("LateUpdate", true);
            Resume(true);
            var doomed = pendingDestroy.ToList();
            pendingDestroy.Clear();
            doomed.ForEach(DestroyNow);
            if (levelPending)
            {
                levelPending = false;
                DestroyAll();
                SceneLoader?.Invoke(Application.loadedLevel);
            }
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", false, paused); }
        public static void Focus(bool focused) { Broadcast("OnApplicationFocus", false, focused); }

        public static void Quit()
        {
            foreach (var m in behaviours.ToList())
                if (m.awoken && !m.destroyed) Send(m, "OnApplicationQuit");
            DestroyAll();
        }

        static void Broadcast(string message, bool startedOnly, params object[] args)
        {
            foreach (var m in behaviours.ToList())
                if (m.live && (m.started || !startedOnly)) Send(m, message, args);
        }

        internal static void LoadLevel() { levelPending = true; }

        internal static readonly object NoReceiver = new object();

        internal static object Send(MonoBehaviour m, string message, params object[] args)
        {
            var types = args.Select(a => a == null ? typeof(object) : a.GetType()).ToArray();
            var key = (m.GetType(), message + string.Concat(types.Select(t => "," + t)));
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = m.GetType(); t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                methods[key] = method;
            }
            if (method == null) return NoReceiver;
            try { return method.Invoke(m, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour m)
            {
                behaviours.Add(m);
                Sync(m);
            }
        }

        internal static void Sync(GameObject g)
        {
            if (building) return;
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Sync(m);
            foreach (var child in g.transform.children.ToList()) Sync(child.gameObject);
        }

        internal static void Sync(MonoBehaviour m)
        {
            if (building || m.destroyed) return;
            var g = m.gameObject;
            if (g.activeInHierarchy && !m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            if (!g.activeInHierarchy) StopCoroutines(m, null);
            bool live = m.enabled && g.activeInHierarchy && !m.destroyed;
            if (live == m.live) return;
            m.live = live;
            Send(m, live ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object obj)
        {
            if (obj) pendingDestroy.Add(obj);
        }

        static void DestroyAll()
        {
            foreach (var g in gameObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            gameObjects.Clear();
            behaviours.Clear();
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in g.components.Where(c => !(c is Transform)).Reverse().ToList()) DestroyNow(c);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                g.transform.destroyed = true;
                gameObjects.Remove(g);
            }
            else if (obj is Transform) return;
            else if (obj is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    if (m.live)
                    {
                        m.live = false;
                        Send(m, "OnDisable");
                    }
                    if (m.awoken) Send(m, "OnDestroy");
                    StopCoroutines(m, null);
                    behaviours.Remove(m);
                }
                c.go.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static Object Instantiate(Object original)
        {
            if (original is Component c)
            {
                var clone = (GameObject)Instantiate(c.gameObject);
                return clone.components[c.gameObject.components.IndexOf(c)];
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            building = true;
            GameObject root;
            try
            {
                root = Clone((GameObject)original, null, map);
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                    for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Every instance field, private or not, is copied, and only references
                            // to objects in the cloned tree are remapped, so a list field is
                            // shared by original and clone; Unity copies only serialized fields
                            // and gives the clone its own lists.
                            var value = f.GetValue(pair.Key);
                            if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                            f.SetValue(pair.Value, value);
                        }
            }
            finally { building = false; }
            root.name += "(Clone)";
            Sync(root);
            return root;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.parent = parent;
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            g.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, g.transform, map);
            return g;
        }

        internal static Object[] FindObjects(Type type)
        {
            var live = gameObjects.Where(g => g.activeInHierarchy);
            if (type == typeof(GameObject)) return live.ToArray();
            return live.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        internal static IEnumerable<Component> InChildren(GameObject g, Type type, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return Enumerable.Empty<Component>();
            return g.components.Where(type.IsInstanceOfType)
                .Concat(g.transform.children.ToList().SelectMany(t => InChildren(t.gameObject, type, includeInactive)));
        }

        internal static Component InParent(GameObject g, Type type)
        {
            for (var t = g.transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c) return c;
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner) && (which == null || which == c || which == c.routine)).ToList()) Finish(c);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.waitFor is Coroutine || (c.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && c.yieldFrame >= frame) continue;
                if (c.waitFor is WaitForSeconds && Time.time < c.resumeAt) continue;
                Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done) continue;
                c.waitFor = y;
                c.yieldFrame = frame;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            coroutines.Remove(c);
            foreach (var waiting in coroutines.Where(w => w.waitFor == c).ToList()) Advance(waiting);
        }
    }
}
