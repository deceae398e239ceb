// Stand-in for the Unity engine's object model: Object (with Unity's null rules), GameObject, Component,
// Behaviour and Transform, plus Instantiate (hierarchy clone with reference remapping), Destroy and the
// scene queries. Pose model: world position = parent.position + parent.lossyScale * localPosition and
// lossyScale = parent.lossyScale * localScale (component-wise); rotations compose but do not move children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool alive;
        string objName = "";

        // Components are alive only once AddComponent/Instantiate attached them; `new` leaves them dead.
        public Object() { alive = !(this is Component); }

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return objName; }
        internal virtual void SetName(string value) { objName = value; }
        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (!(other is null) && o is null) return false;
            return Same(this, o);
        }

        static bool Same(Object x, Object y)
        {
            if (x is null && y is null) return true;
            if (y is null) return !x.alive;
            if (x is null) return !y.alive;
            return ReferenceEquals(x, y);
        }
        public static bool operator ==(Object x, Object y) { return Same(x, y); }
        public static bool operator !=(Object x, Object y) { return !Same(x, y); }
        public static implicit operator bool(Object exists) { return !Same(exists, null); }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.alive = true;
            return copy;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        // With a parent only, the clone keeps its local pose; with a position and rotation they are world values.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // Deferred to the end of the frame (PlayerLoop.Step).
        public static void Destroy(Object obj)
        {
            if (obj is null || !obj.alive) return;
            World.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component) go = ((Component)target).gameObject;
            if (go is null) return;
            if (!(go.transform.parent is null)) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.dontDestroy = true;
        }

        // Scene objects only (no prefab assets), on active GameObjects, in creation order.
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in World.objects.ToArray())
            {
                if (!go.alive || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.components)
                    if (c.alive && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;
        internal bool dontDestroy;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            SetName(name);
            isAsset = World.assetBuild > 0;
            tr = new Transform();
            tr.go = this;
            tr.alive = true;
            components.Add(tr);
            if (isAsset) World.assets.Add(this); else World.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in its tag manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; !(t is null); t = t.parentT)
                    if (!t.go.activeSelfField) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            World.Activate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour) World.ActivateList(new List<MonoBehaviour> { (MonoBehaviour)c });
            return c;
        }
        internal void Attach(Component c)
        {
            c.go = this;
            c.alive = true;
            components.Add(c);
            if (c is MonoBehaviour && !isAsset) World.behaviours.Add((MonoBehaviour)c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }
        // Self first, then the children depth-first; only active objects unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive, false);
            return list.ToArray();
        }
        static bool Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (Component c in go.components)
                if (c is T) { list.Add((T)(object)c); if (firstOnly) return true; }
            foreach (Transform child in go.tr.children.ToArray())
                if (Collect(child.go, list, includeInactive, firstOnly) && firstOnly) return true;
            return false;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (alive && activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb is null || !mb.alive) continue;
                    MethodInfo m = Messages.Find(mb.GetType(), methodName, value != null);
                    if (m == null) continue;
                    received = true;
                    object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                    Messages.Invoke(mb, m, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // First active scene object with that name; a name with '/' is a path ("/a/b" from a root).
        public static GameObject Find(string name)
        {
            string first = name, rest = null;
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            int slash = name.IndexOf('/');
            if (slash >= 0) { first = name.Substring(0, slash); rest = name.Substring(slash + 1); }
            else first = name;
            foreach (GameObject go in World.objects.ToArray())
            {
                if (!go.alive || go.name != first) continue;
                if (rootOnly && !(go.tr.parentT is null)) continue;
                GameObject hit = go;
                if (rest != null)
                {
                    Transform t = go.tr.Find(rest);
                    hit = t is null ? null : t.go;
                }
                if (!(hit is null) && hit.activeInHierarchy) return hit;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in World.objects.ToArray())
                if (go.alive && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        internal override string GetName() { return go is null ? base.GetName() : go.name; }
        internal override void SetName(string value) { if (go is null) base.SetName(value); else go.name = value; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour && alive) World.ActivateList(new List<MonoBehaviour> { (MonoBehaviour)this });
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return parentT is null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT is null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT is null ? lr : parentT.rotation * lr; }
            set { lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 lossyScale { get { return parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// The point is scaled and offset but not rotated, so for a rotated transform the result
        /// differs from Unity's TransformPoint, which applies the rotation too.
        /// InverseTransformPoint likewise undoes only offset and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT)) return;
            for (Transform t = parent; !(t is null); t = t.parentT)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot parent a Transform under itself."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            AttachRaw(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parentT is null ? Vector3.one : parentT.lossyScale;
                ls = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            if (wasActive != go.activeInHierarchy) World.Activate(go);
        }
        internal void AttachRaw(Transform parent)
        {
            if (!(parentT is null)) parentT.children.Remove(this);
            parentT = parent;
            if (!(parent is null)) parent.children.Add(this);
        }

        // Relative path, one child name per segment, inactive children included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string seg in n.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.go.name == seg) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    // Instantiate: copies the hierarchy and every instance field of each component. A reference to an
    // object inside the original hierarchy becomes the matching copy; arrays and List<T> are new copies
    // (elements mapped); [Serializable] classes outside System are deep-copied; anything else is shared.
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || !original.alive) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src is null && original is Component) src = ((Component)original).gameObject;
            if (src is null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> originals = new List<Component>();
            GameObject root = CloneTree(src, map, originals);
            foreach (Component c in originals) CopyFields(c, map[c], map);
            root.name = src.name + "(Clone)";
            root.transform.AttachRaw(parent);
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            World.Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> originals)
        {
            GameObject g = new GameObject(src.name);
            g.layer = src.layer;
            g.tag = src.tag;
            g.activeSelfField = src.activeSelfField;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour) ((Behaviour)n).enabledField = ((Behaviour)c).enabledField;
                g.Attach(n);
                map[c] = n;
                originals.Add(c);
            }
            foreach (Transform child in src.transform.children)
                CloneTree(child.gameObject, map, originals).transform.AttachRaw(g.transform);
            return g;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        /// <summary>
        /// Every instance field is copied, private and [NonSerialized] fields included, whereas
        /// Unity's Instantiate copies only serialized fields. Multidimensional arrays and other
        /// collections such as dictionaries also carry over here, and Unity does not serialize
        /// those.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, MapValue(f.GetValue(src), map));
        }

        static object MapValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object done;
            if (v is Object) return map.TryGetValue(v, out done) ? done : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (map.TryGetValue(v, out done)) return done;
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                map[v] = copy;
                if (arr.Rank == 1)
                    for (int i = 0; i < arr.Length; i++) copy.SetValue(MapValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object e in (IList)v) copy.Add(MapValue(e, map));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
