// Stand-in for the Unity engine: the player loop. Host is the host program's side (frames, scenes,
// prefabs, reset), which Unity itself does not expose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int loading, frames;
        internal static int? pendingScene;

        /// <summary>The build index of the scene loaded last (-1 before any).</summary>
        public static int SceneIndex { get; private set; } = -1;

        /// <summary>Registers the code that builds the scene with this build index.</summary>
        public static void AddScene(int index, Action build) => scenes[index] = build;

        /// <summary>Keeps a GameObject out of the scene as a prefab to instantiate.</summary>
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            SyncTree(g);
            return g;
        }

        /// <summary>Destroys everything and sets time, input and random numbers back to their start.</summary>
        public static void Reset()
        {
            loading = 0;
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            objects.Clear(); scenes.Clear(); destroys.Clear(); coroutines.Clear();
            Physics2D.contacts.Clear();
            pendingScene = null; SceneIndex = -1;
            Time.time = Time.deltaTime = 0f; Time.timeScale = 1f;
            Input.axes.Clear(); Input.buttonsDown.Clear(); Input.touches.Clear();
            Application.isMobilePlatform = false;
            Random.InitState(0);
        }

        /// <summary>Builds objects as a scene load does: their Awake and OnEnable run once all are built.</summary>
        public static void Build(Action build)
        {
            loading++;
            try { build(); }
            finally { loading--; }
            foreach (GameObject g in objects.ToList()) Sync(g);
        }

        /// <summary>Loads the scene with this build index at once.</summary>
        public static void Load(int index)
        {
            pendingScene = null;
            foreach (GameObject g in objects.ToList())
                if (!Root(g).prefab && !Root(g).persistent) DestroyNow(g);
            SceneIndex = index;
            Build(scenes.TryGetValue(index, out Action build) ? build : () => { });
            foreach (GameObject g in objects.Where(g => g.activeInHierarchy).ToList()) Send(g, "OnLevelWasLoaded", index);
        }

        /// <summary>Runs one frame of dt seconds (scaled by Time.timeScale) in Unity's order.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            frames++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (Behaviour b in Live<Behaviour>())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Invoke(b, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)b, routine);
            }
            // Physics steps once per frame by the frame's delta here, unlike Unity, which steps it
            // in fixed increments of Time.fixedDeltaTime alongside FixedUpdate.
            Physics2D.Step(Time.deltaTime);
            Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.frame == frames || Time.time < c.wakeAt) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else Step(c);
            }
            foreach (Animator a in Live<Animator>()) if (a.isActiveAndEnabled) a.Tick(Time.deltaTime);
            Call("LateUpdate");
            Unity.Cinemachine.CinemachineCore.Tick();
            foreach (var d in destroys.ToList())
                if (d.time <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.buttonsDown.Clear();
            if (pendingScene is int next) Load(next);
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n, float dt = 1f / 60f)
        {
            for (int i = 0; i < n; i++) Frame(dt);
        }

        internal static GameObject Root(Object o)
        {
            Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
            while (t.parent is not null) t = t.parent;
            return t.gameObject;
        }

        internal static List<T> Live<T>() where T : Component =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Invoke(b, message);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        internal static object Invoke(Component target, string name, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Send(GameObject g, string message, object arg = null)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Invoke(b, message, arg);
        }

        // Awake, OnEnable and OnDisable follow the objects' active and enabled flags.
        internal static void Sync(GameObject g)
        {
            if (loading > 0) return;
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
            {
                bool live = g.activeInHierarchy && !b.destroyed;
                if (live && !b.awoken) { b.awoken = true; Invoke(b, "Awake"); }
                if (live && b.enabled && !b.onEnabled) { b.onEnabled = true; Invoke(b, "OnEnable"); }
                else if (!(live && b.enabled) && b.onEnabled) { b.onEnabled = false; Invoke(b, "OnDisable"); }
            }
            if (!g.activeInHierarchy) coroutines.RemoveAll(c => c.owner.gameObject == g);
        }

        internal static void SyncTree(GameObject g)
        {
            Sync(g);
            foreach (Transform child in g.transform.children.ToList()) SyncTree(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!(obj is null)) destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Sends OnDisable but never OnDestroy, unlike Unity, which sends OnDestroy to each
        /// behaviour that was awoken.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Invoke(b, "OnDisable"); }
                coroutines.RemoveAll(r => r.owner == c);
                return;
            }
            var g = (GameObject)obj;
            foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
            g.destroyed = true;
            Sync(g);
            foreach (Component k in g.components) k.destroyed = true;
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds scaled time, and a
        // nested IEnumerator runs to its end first.
        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!more) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.frame = frames;
                c.wakeAt = top.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
                return;
            }
            coroutines.Remove(c);
        }

        // Clones a hierarchy as Unity's serializer does: new components, serialized fields copied,
        // references inside the hierarchy pointed at the clone's parts.
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            loading++;
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            try
            {
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, typeof(Component), map);
                        Defaults(pair.Value, typeof(Component), 0);
                    }
                if (position is Vector3 p) copy.transform.position = p;
                if (rotation is Quaternion r) copy.transform.rotation = r;
            }
            finally { loading--; }
            SyncTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = g;
            map[source.transform] = g.transform;
            if (parent != null) g.transform.SetParent(parent.transform, false);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(k);
                map[c] = k;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, g, map);
            return g;
        }

        static readonly object Skip = new object();

        static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != stop && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Serialized(f)) continue;
                    object v = CopyValue(f.GetValue(from), map);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static bool Plain(Type t) => t.IsClass && !t.IsArray && t.IsSerializable && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        // As Unity's serializer leaves them: no serialized string, list or [Serializable] class is null.
        internal static void Defaults(object o, Type stop, int depth)
        {
            for (Type t = o.GetType(); t != stop && t != null && depth < 8; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Serialized(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (Plain(ft))
                    {
                        object inner = Activator.CreateInstance(ft, true);
                        Defaults(inner, typeof(object), depth + 1);
                        f.SetValue(o, inner);
                    }
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (!Plain(t)) return Skip;
            object inner = Activator.CreateInstance(t, true);
            CopyFields(v, inner, typeof(object), map);
            return inner;
        }
    }
}
