// Stand-in for the Unity engine: objects, components, the hierarchy, behaviours and coroutines.
// Only what the app's scripts and the player stand-in use; the player drives it through PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other == null ? destroyed : ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CloneHierarchy(source, map);
            foreach (var pair in map) GameObject.CopyFields(pair.Key, pair.Value, map);
            copy.transform.parent = null;
            PlayerLoop.AwakeAll(copy);
            return (T)map[original];
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o is Component c ? c.gameObject : o as GameObject;
            // Unity logs a warning when given an object that is not a root, but here such an
            // object is silently ignored.
            if (go != null && go.transform.parent == null) go.persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        static int nextId = 1;

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool persistent;
        [NonSerialized] internal bool prefab;
        [NonSerialized] public readonly int id;
        [NonSerialized] private bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            id = nextId++;
            // Unity gives a new GameObject a plain Transform, but here every object gets a
            // RectTransform, so GetComponent<RectTransform>() is never null.
            var rt = new RectTransform();
            rt.go = this;
            components.Add(rt);
            live.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value && !prefab && PlayerLoop.building == 0) PlayerLoop.AwakeAll(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !prefab && PlayerLoop.building == 0 && activeInHierarchy) PlayerLoop.Awake(mb);
            return c;
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : class { return components.OfType<T>().ToArray(); }

        /// <summary>Depth first, this object first whatever its state, then the active children.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool root, bool includeInactive) where T : class
        {
            if (!root && !includeInactive && !active) return;
            list.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(list, false, includeInactive);
        }

        public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Active objects in depth-first order, the roots in the order they were made.</summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var root in live.Where(g => g.transform.parent == null && !g.prefab).ToList())
                foreach (var g in root.Walk()) yield return g;
        }

        internal IEnumerable<GameObject> Walk()
        {
            if (destroyed || !active) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Walk()) yield return g;
        }

        /// <summary>
        /// Unity throws for a tag that is not defined in its tag list, but here any string is
        /// accepted, and an unmatched tag gives null here and an empty array below.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return ActiveObjects().FirstOrDefault(g => g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return ActiveObjects().Where(g => g.tag == tag).ToArray(); }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyTree();
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            live.Remove(this);
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.go = copy;
                copy.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.parent = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        /// <summary>Copies serialized state (public fields and the UI state), remapping references inside the copy; listeners are not copied.</summary>
        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject) return;
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    object v = f.GetValue(from);
                    if (v is Events.UnityEventBase) continue;
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Object[] arr && v.GetType().GetElementType().IsSubclassOf(typeof(Object)))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr[i] != null && map.TryGetValue(arr[i], out var m)) na.SetValue(m, i);
                        v = na;
                    }
                    // Only Object references and arrays of Objects are remapped, so lists, other
                    // arrays and plain class instances are shared with the copy, whereas Unity
                    // deep-copies serialized collections and classes. Private fields are copied
                    // even without SerializeField, which Unity would skip.
                    f.SetValue(to, v);
                }
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : class { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() where T : class { return go.GetComponentInParent<T>(); }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parent_;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parent_; } internal set { parent_ = value; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent)
        {
            if (parent_ != null) parent_.children.Remove(this);
            // Unity's SetParent by default keeps the world position by changing localPosition, but
            // this keeps localPosition, so the world position moves with the new parent.
            parent_ = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Insert(0, this);
        }

        public Vector3 position
        {
            // Unity applies each parent's rotation and scale, but here the result is a plain sum
            // of localPosition up the chain. For example, a child at (1,0,0) under a parent at
            // (2,0,0) with localScale 2 is at (3,0,0) here, where Unity gives (4,0,0).
            get { return parent_ == null ? localPosition : parent_.position + localPosition; }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors and pivot, but here it is just the
            // x and y of localPosition. offsetMin and offsetMax are plain fields that never affect
            // position.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction { internal virtual bool KeepWaiting { get { return false; } } }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until = float.MaxValue;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
        internal override bool KeepWaiting { get { return Time.time < until; } }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool KeepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool KeepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone { get { return done; } }
        internal override bool KeepWaiting { get { return !done; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal MonoBehaviour owner;
        internal bool Done { get { return stack.Count == 0; } }
        internal override bool KeepWaiting { get { return !Done; } }

        static bool Waits(object y)
        {
            if (y is YieldInstruction yi) return yi.KeepWaiting;
            if (y is WWW w) return !w.isDone;
            return false;
        }

        /// <summary>Runs the routine until its next yield that is not ready.</summary>
        internal void Step(bool first)
        {
            if (!first && Waits(waiting)) return;
            while (stack.Count > 0)
            {
                var e = stack.Peek();
                if (!e.MoveNext()) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
                waiting = y;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            c.Step(true);
            if (!c.Done) PlayerLoop.coroutines.Add(c);
            return c;
        }
    }

    /// <summary>
    /// The host's side of the stand-in, used by the player: scene building, frames, pending web requests.
    /// </summary>
    public static class PlayerLoop
    {
        internal static int building;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<System.Threading.Tasks.Task> pending = new List<System.Threading.Tasks.Task>();
        internal static int? sceneToLoad;
        internal static int activeScene = -1;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>Makes the objects of a scene, given its build index.</summary>
        public static Action<int> SceneBuilder;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Marks an object the player made as a template: kept out of the scene, it never runs.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var g in go.WalkAll()) g.prefab = true;
            return go;
        }

        /// <summary>The root objects of the scene and the kept ones, in the order they were made.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            return GameObject.live.Where(g => g.transform.parent == null && !g.prefab).ToList();
        }

        static IEnumerable<GameObject> WalkAll(this GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children) foreach (var g in c.gameObject.WalkAll()) yield return g;
        }

        /// <summary>Forgets every object, routine and setting: a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.live.ToList()) g.destroyed = true;
            GameObject.live.Clear();
            coroutines.Clear();
            WaitForRequests();
            sceneToLoad = null;
            activeScene = -1;
            QuitRequested = false;
            Time.time = 0;
            Input.Clear();
            PlayerPrefs.loadedPath = null;
        }

        public static void LoadScene(int index)
        {
            foreach (var root in GameObject.live.Where(g => g.transform.parent == null && !g.prefab && !g.persistent).ToList())
                root.DestroyTree();
            coroutines.RemoveAll(c => c.owner == null);
            activeScene = index;
            building++;
            try { SceneBuilder(index); }
            finally { building--; }
            foreach (var root in GameObject.live.Where(g => g.transform.parent == null && !g.prefab).ToList())
                AwakeAll(root);
        }

        internal static void AwakeAll(GameObject go)
        {
            foreach (var g in go.Walk().ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.awoken && !g.destroyed && g.activeInHierarchy) Awake(mb);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }

        static void Call(MonoBehaviour mb, string message)
        {
            Type t = mb.GetType();
            if (!messages.TryGetValue(t, out var table)) messages[t] = table = new Dictionary<string, MethodInfo>();
            if (!table.TryGetValue(message, out var m))
            {
                for (Type s = t; s != null && m == null; s = s.BaseType)
                    m = s.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                table[message] = m;
            }
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy; }

        public static void WaitForRequests()
        {
            System.Threading.Tasks.Task[] tasks;
            lock (pending) { tasks = pending.ToArray(); pending.Clear(); }
            try { System.Threading.Tasks.Task.WaitAll(tasks); } catch (AggregateException) { }
        }

        /// <summary>One frame: Start where due, Update, coroutines, then a requested scene load.</summary>
        public static void Frame()
        {
            WaitForRequests();
            Time.time += Time.deltaTime;
            // Only Awake, Start and Update are ever sent. Unity's OnEnable, OnDisable, LateUpdate,
            // FixedUpdate and OnDestroy never run here, either on SetActive or on scene loads.
            var behaviours = GameObject.ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in behaviours)
                if (Runs(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours)
                if (Runs(mb) && mb.started) Call(mb, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                try { c.Step(false); }
                catch (Exception e) { Debug.LogException(e); c.stack.Clear(); }
                if (c.Done) coroutines.Remove(c);
            }
            Input.Clear();
            if (sceneToLoad.HasValue)
            {
                int index = sceneToLoad.Value;
                sceneToLoad = null;
                LoadScene(index);
            }
        }
    }
}
