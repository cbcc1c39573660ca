// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and the hierarchy.
// A real object model: objects live in a scene list, components are found by type or name,
// Instantiate clones a hierarchy (fields that point inside it are pointed at the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        internal bool m_keep;
        string m_name;

        public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }

        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        protected virtual void OnDestroyObject() { m_destroyed = true; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { EngineLoop.Schedule(Time.time + t, () => Destroy(obj, 0f)); return; }
            // With no delay the object is torn down at once, unlike Unity, where Destroy waits
            // until after the current Update loop; code that reads the object later in the same
            // frame already sees it as null here.
            obj.OnDestroyObject();
        }
        public static void DestroyImmediate(Object obj) { Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Destroy(obj, 0f); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its root as kept, unlike Unity, which keeps only root objects
            // (or components on them) and gives just a warning for others.
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }

        public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A shallow copy, so reference fields are shared with the original, unlike Unity,
                // which copies the serialized fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject go = GameObject.CloneHierarchy(srcGo, parent);
            go.name = srcGo.name + "(Clone)";
            if (pos.HasValue) go.transform.position = pos.Value;
            if (rot.HasValue) go.transform.rotation = rot.Value;
            go.AwakeHierarchy();
            if (original is Component c) return go.GetComponent(c.GetType());
            return go;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            // The array is of the type asked for, so callers may cast it (as Light[]).
            Array typed(List<Object> l) { Array a = Array.CreateInstance(type, l.Count); for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i); return a; }
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return (Object[])typed(list);
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public partial class GameObject : Object
    {
        // Root objects of the scene and the templates (prefabs) that are not in it.
        static readonly List<GameObject> s_roots = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isTemplate;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_isTemplate = template;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!template) s_roots.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag, unlike Unity, which throws when a tag that is not defined
        /// is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf || m_isTemplate) return false;
                Transform p = m_transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) ActivationChanged(now);
        }

        internal void ActivationChanged(bool now)
        {
            if (!m_activeSelf) return;
            foreach (Component c in m_components.ToArray())
            {
                var b = c as Behaviour;
                if (b == null) continue;
                if (now) { b.EnsureAwake(); if (b.enabled) b.Call("OnEnable"); }
                else if (b.m_awoken && b.enabled) { b.Call("OnDisable"); (b as MonoBehaviour)?.StopAllCoroutines(); }
            }
            foreach (Transform c in m_transform.Children.ToArray()) c.gameObject.ActivationChanged(now);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (activeInHierarchy && c is Behaviour b) { b.EnsureAwake(); if (b.enabled) b.Call("OnEnable"); }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(EngineLoop.FindType(className)); }
        internal void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            foreach (var req in c.GetType().GetCustomAttributes<RequireComponent>(true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
        }
        internal void RemoveComponent(Component c) { m_components.Remove(c); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { foreach (Component c in m_components) if (!c.m_destroyed && c is T t) return t; return default(T); }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, c => { if (c is T t) list.Add(t); });
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, includeInactive, c => { if (type.IsInstanceOfType(c)) list.Add(c); });
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(false); return all.Length > 0 ? all[0] : default(T); }
        static void Collect(GameObject go, bool includeInactive, Action<Component> add)
        {
            if (!includeInactive && !go.m_activeSelf) return;
            foreach (Component c in go.m_components) if (!c.m_destroyed) add(c);
            foreach (Transform ch in go.m_transform.Children) Collect(ch.gameObject, includeInactive, add);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && mb.CallWithArg(methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, and no error is logged when nothing in the chain
            // receives the message, unlike Unity, which logs one under RequireReceiver.
            for (Transform t = m_transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        protected override void OnDestroyObject()
        {
            if (m_destroyed) return;
            foreach (Transform ch in m_transform.Children.ToArray()) Destroy(ch.gameObject);
            foreach (Component c in m_components.ToArray()) c.DestroyComponent();
            m_transform.SetParentRaw(null);
            s_roots.Remove(this);
            base.OnDestroyObject();
        }

        // The scene: every active root and its children (templates are not in it).
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_roots.ToArray())
                foreach (GameObject go in Walk(root)) yield return go;
        }
        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform ch in go.m_transform.Children.ToArray())
                foreach (GameObject g in Walk(ch.gameObject)) yield return g;
        }
        internal static void RootChanged(GameObject go, bool isRoot)
        {
            s_roots.Remove(go);
            if (isRoot && !go.m_isTemplate) s_roots.Add(go);
        }
        // Scene change: every root not kept by DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (GameObject root in s_roots.ToArray()) if (!root.m_keep) Destroy(root);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            string first = path.Split('/')[0];
            foreach (GameObject root in s_roots.ToArray())
            {
                if (!root.activeInHierarchy) continue;
                if (path.Contains('/'))
                {
                    if (root.name != first) continue;
                    Transform t = root.transform.Find(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    foreach (GameObject go in Walk(root)) if (go.name == name && go.activeInHierarchy) return go;
                }
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            // No collider is added, unlike Unity, whose primitives come with a matching collider
            // (a BoxCollider for a cube), so the rays of Physics pass through these objects.
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            return go;
        }

        // Copies this object and its children (components copied field by field); fields that point
        // inside the copied tree are pointed at their copies.
        internal static GameObject CloneHierarchy(GameObject src, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(src, map);
            foreach (var kv in map)
            {
                if (!(kv.Value is Component c) || c is Transform) continue;
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v != null && map.TryGetValue(v, out object nv)) f.SetValue(c, nv);
                    }
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            else RootChanged(copy, true);
            return copy;
        }
        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            go.m_isTemplate = false;
            go.layer = src.layer; go.tag = src.tag; go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            Transform st = src.transform, dt = go.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            map[st] = dt;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = c.CloneComponent();
                go.m_components.Add(nc);
                nc.m_gameObject = go;
                map[c] = nc;
            }
            foreach (Transform ch in st.Children)
            {
                GameObject cc = CopyTree(ch.gameObject, map);
                cc.transform.SetParentRaw(dt);
            }
            return go;
        }

        // Awake (and OnEnable) for a new tree: parents first.
        internal void AwakeHierarchy()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_components.ToArray())
                if (c is Behaviour b) { b.EnsureAwake(); if (b.enabled && !b.m_destroyed) b.Call("OnEnable"); }
            foreach (Transform ch in m_transform.Children.ToArray()) ch.gameObject.AwakeHierarchy();
        }
    }

    public partial class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject?.transform; } }
        public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
        public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        // A copy field by field; lists, arrays and dictionaries get their own copies, as the
        // engine's serialised copy has.
        internal virtual Component CloneComponent()
        {
            var copy = (Component)MemberwiseClone();
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(this);
                    if (v is Array a) f.SetValue(copy, a.Clone());
                    else if (v is IList || v is IDictionary)
                    {
                        Type vt = v.GetType();
                        if (vt.IsGenericType && vt.GetConstructor(new[] { vt }) is ConstructorInfo ctor) f.SetValue(copy, ctor.Invoke(new[] { v }));
                        else if (vt.IsGenericType && vt.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(vt.GetGenericArguments()[0]) }) is ConstructorInfo c2) f.SetValue(copy, c2.Invoke(new[] { v }));
                    }
                }
            return copy;
        }
        internal virtual void DestroyComponent() { base.OnDestroyObject(); }
        protected override void OnDestroyObject()
        {
            // Destroying a Transform destroys its whole object here, unlike Unity, which refuses
            // with an error and leaves the object in place.
            if (this is Transform) { Destroy(m_gameObject); return; }
            DestroyComponent();
            m_gameObject?.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        internal bool m_awoken;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null && m_gameObject.activeInHierarchy)
                {
                    EnsureAwake();
                    Call(value ? "OnEnable" : "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }

        internal void EnsureAwake()
        {
            if (m_awoken || m_destroyed) return;
            m_awoken = true;
            if (this is MonoBehaviour) EngineLoop.Register((MonoBehaviour)this);
            Call("Awake");
        }

        // Unity's messages: a method of that name with no parameters, public or not.
        internal bool Call(string method)
        {
            MethodInfo m = EngineLoop.FindMessage(GetType(), method, 0);
            if (m == null) return false;
            EngineLoop.Invoke(this, m, null);
            return true;
        }
        internal override void DestroyComponent()
        {
            if (m_awoken && m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy) Call("OnDisable");
            if (m_awoken) Call("OnDestroy");
            base.DestroyComponent();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
