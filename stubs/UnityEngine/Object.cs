// Stand-in for Unity's object model: Object (null semantics, Destroy, Instantiate), Component, MonoBehaviour, GameObject, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal volatile bool destroyed;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) { if (!Dead(obj)) StandIn.ScheduleDestroy(obj, t); }
        // Scenes are never unloaded here, so every object already outlives a scene change.
        public static void DontDestroyOnLoad(Object target) { }
        // The code only copies whole objects (prefabs and scene objects).
        public static GameObject Instantiate(GameObject original) =>
            Dead(original) ? throw new ArgumentException("The Object you want to instantiate is null.") : Cloner.Copy(original);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        /// <summary>
        /// A plain field in this stub, so switching it calls neither OnEnable nor OnDisable, unlike
        /// Unity's enabled property, whose setter calls them.
        /// </summary>
        public bool enabled = true;   // a disabled behaviour gets no Update or LateUpdate
        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => StandIn.AddInvoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StandIn.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => StandIn.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => StandIn.CancelInvoke(this, methodName);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool template;       // a prefab asset: not in the scene, gets no messages
        internal bool self = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag is
        /// set that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            transform = new Transform();
            Attach(transform);
            if (!template) StandIn.Register(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (!template && c is MonoBehaviour mb) StandIn.behaviours.Add(mb);
        }

        internal bool ActiveChain => self && (transform.parent == null || transform.parent.go.ActiveChain);
        public bool activeInHierarchy => !template && !destroyed && ActiveChain;

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) StandIn.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) StandIn.Wake(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) return;
            foreach (var c in comps) if (c is T t) list.Add(t);
            foreach (var child in transform.children) child.go.Collect(list, includeInactive);
        }

        /// <summary>
        /// This stub sends to the behaviours of an inactive object as well, unlike Unity, whose
        /// SendMessage sends nothing to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToList()) found |= StandIn.Call(mb, methodName, value, true);
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform par;
        internal Transform() { }
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => par; set => SetParent(value, true); }
        internal void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par) || ReferenceEquals(p, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != go.activeInHierarchy) StandIn.ActiveChanged(go, !was);
        }
        internal void Unlink() { par?.children.Remove(this); par = null; }
        internal void Link(Transform p) { par = p; p.children.Add(this); }
        static float Div(float a, float b) => Math.Abs(b) < 1e-9f ? a : a / b;

        internal Vector3 lossyScale => par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);
        internal Quaternion rotation
        {
            get => par == null ? localRotation : par.rotation * localRotation;
            set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 position
        {
            get => par == null ? localPosition : par.position + par.rotation * Vector3.Scale(par.lossyScale, localPosition);
            set
            {
                if (par == null) { localPosition = value; return; }
                var v = Quaternion.Inverse(par.rotation) * (value - par.position);
                var s = par.lossyScale;
                localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
    }

    // Instantiate: copies a hierarchy and its components' fields, pointing references inside it at the copies.
    static class Cloner
    {
        class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour) };

        public static GameObject Copy(GameObject src)
        {
            var map = new Dictionary<object, object>(new RefEq());
            var pairs = new List<(Component from, Component to)>();
            var made = new List<GameObject>();
            var root = Node(src, null, map, pairs, made);
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                // Every instance field is copied here, private ones included, unless it is
                // [NonSerialized] or a delegate. Unity copies only serialized fields (public or
                // [SerializeField]) and leaves the rest at their initial values. Plain objects
                // other than arrays and List<T> are shared by reference here (see Remap), whereas
                // Unity gives the clone its own copy of [Serializable] ones.
                for (var t = from.GetType(); !engineBases.Contains(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(to, Remap(f.GetValue(from), map));
            }
            foreach (var g in made)
            {
                g.template = false;
                StandIn.Register(g);
                foreach (var mb in g.comps.OfType<MonoBehaviour>()) StandIn.behaviours.Add(mb);
            }
            if (root.activeInHierarchy) StandIn.ActiveChanged(root, true);
            return root;
        }

        static GameObject Node(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> made)
        {
            var d = new GameObject(s.name, true) { tag = s.tag, layer = s.layer, self = s.self };
            made.Add(d);
            var st = s.transform;
            d.transform.localPosition = st.localPosition;
            d.transform.localRotation = st.localRotation;
            d.transform.localScale = st.localScale;
            if (parent != null) d.transform.Link(parent);
            map[s] = d;
            map[st] = d.transform;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.children) Node(child.go, d.transform, map, pairs, made);
            return d;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object && map.TryGetValue(v, out var m)) return m;
            if (v is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(Remap(item, map));
                return list;
            }
            return v;
        }
    }
}
