// Stand-in for the Unity engine (headless): objects, the scene tree, components and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum Space { World, Self }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public class Object
    {
        static int s_nextId;
        int m_id = Interlocked.Increment(ref s_nextId);
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get => m_name; set => m_name = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal Object ShallowCopy()
        {
            var o = (Object)MemberwiseClone();
            o.m_id = Interlocked.Increment(ref s_nextId);
            return o;
        }
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }
        public override int GetHashCode() => m_id;

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Stage.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Stage.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Stage.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Stage.Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Stage.Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Stage.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Stage.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Stage.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Stage.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Stage.Clone(original, parent, false, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Stage.QueueDestroy(obj, Time.s_time + Math.Max(0f, t));
        }
        public static void DestroyImmediate(Object obj) => Stage.DestroyNow(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Stage.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) { }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Stage.AllComponents().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => Stage.AllComponents().OfType<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>();
        public static Object[] FindObjectsOfType(Type type) => Stage.AllComponents().Where(type.IsInstanceOfType).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    /// <summary>A scene object. Its transform is always a RectTransform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal RectTransform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_asset;   // root of a loaded prefab (not in the scene; its scripts never run)

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (inScene) Stage.s_roots.Add(m_transform);
            else m_asset = true;
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                var p = m_transform.m_parent;
                return p == null ? !m_asset : p.m_gameObject.activeInHierarchy;
            }
        }
        internal bool InScene
        {
            get { Transform t = m_transform; while (t.m_parent != null) t = t.m_parent; return !t.m_gameObject.m_asset && !m_destroyed; }
        }
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            Stage.RefreshTree(this);
        }
        [Obsolete] public bool active { get => activeSelf; set => SetActive(value); }
        public bool CompareTag(string t) => tag == t;

        // ---- components ----
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var c = Existing(type);
            if (c != null) return c;
            var concrete = Stage.AutoType(type);
            return concrete != null ? AddComponent(concrete) : null;
        }
        public Component GetComponent(string type) => m_components.FirstOrDefault(c => c.GetType().Name == type);
        internal Component Existing(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)Existing(typeof(T));
            return component != null;
        }
        public bool TryGetComponent(Type type, out Component component) { component = Existing(type); return component != null; }
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in Stage.Descendants(this, includeInactive))
            {
                var c = g.Existing(type);
                if (c != null) return c;
            }
            return GetComponent(type);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Stage.Descendants(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Stage.Descendants(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                var c = t.m_gameObject.Existing(type);
                if (c != null) return c;
            }
            return GetComponent(type);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = m_transform; t != null; t = t.m_parent) list.AddRange(t.m_gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_destroyed) throw new MissingReferenceException($"The object of type 'GameObject' has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: cannot add '{type.Name}' to '{name}'");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && Existing(req) == null && Stage.AutoType(req) is Type rt) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAttached();
            if (!(c is MonoBehaviour)) c.SetActiveState(activeInHierarchy);
            if (c is MonoBehaviour mb) Stage.Activate(mb, activeInHierarchy);
            return c;
        }
        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) Stage.s_behaviours.Add(mb);
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver, false);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver, true);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => SendMessage(methodName, value, options, true);
        void SendMessage(string methodName, object value, SendMessageOptions options, bool hasArg)
        {
            foreach (var mb in m_components.OfType<MonoBehaviour>().ToArray())
                if (!mb.m_destroyed) Stage.Call(mb, methodName, hasArg, value);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            foreach (var g in Stage.Descendants(this, true).ToArray()) g.SendMessage(methodName, value, options, value != null);
        }

        // ---- statics ----
        /// <summary>Finds an object (active or not) by name or "a/b" path; creates it when the scene has none.</summary>
        public static GameObject Find(string name) => Stage.FindOrCreate(name);
        public static GameObject FindWithTag(string tag) => Stage.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Stage.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public override string name { get => m_gameObject?.name ?? ""; set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.tag == t;
        internal virtual void OnAttached() { }
        internal virtual void OnCloned(Component source) { }
        // Engine components hear when their object becomes active / inactive in the hierarchy.
        internal bool m_activeState;
        internal void SetActiveState(bool active)
        {
            if (active == m_activeState) return;
            m_activeState = active;
            OnActiveChanged(active);
        }
        internal virtual void OnActiveChanged(bool active) { }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null) => m_gameObject.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && m_gameObject != null) Stage.Activate(mb, m_gameObject.activeInHierarchy);
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_method;
        internal object m_wait;          // what the routine yielded last
        internal double m_until;         // for timed waits
        internal int m_stepFrame = -1;   // frame of the last step
        internal Coroutine m_child;      // nested IEnumerator run as a child
        internal bool m_done;
        internal Coroutine() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_running, m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Stage.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Stage.FindMethod(GetType(), methodName, value != null ? 1 : 0);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = m.Invoke(this, value != null ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Stage.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Stage.Stop(routine);
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in m_coroutines.ToArray()) if (c.m_routine == routine) Stage.Stop(c);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in m_coroutines.ToArray()) if (c.m_method == methodName) Stage.Stop(c);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in m_coroutines.ToArray()) Stage.Stop(c);
        }

        public void Invoke(string methodName, float time) => Stage.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Stage.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Stage.s_invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Stage.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking() => Stage.s_invokes.Any(i => i.owner == this);
        public bool IsInvoking(string methodName) => Stage.s_invokes.Any(i => i.owner == this && i.method == methodName);
    }

    /// <summary>Transform with a real parent/child tree. Rotation is tracked but not applied to positions.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }
        public bool hasChanged { get; set; }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0) throw new UnityException("Transform child out of bounds");
            // The scene would have held the child: make the missing ones.
            while (m_children.Count <= index)
                new GameObject("Child " + m_children.Count, false).m_transform.AttachTo(this);
            return m_children[index];
        }
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

        /// <summary>Finds a child by name or "a/b" path, active or not; creates the missing part of the path.</summary>
        public Transform Find(string n) => Stage.FindChild(this, n, true);
        [Obsolete] public Transform FindChild(string n) => Find(n);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool wasActive = m_gameObject.activeInHierarchy;
            bool asset = root.m_gameObject.m_asset;
            Detach();
            if (p is null || p.m_destroyed)
            {
                m_gameObject.m_asset = asset;
                if (!asset) Stage.s_roots.Add(this);
            }
            else AttachToParent(p);
            if (worldPositionStays)
            {
                position = wp;
                Vector3 ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                rotation = wr;
            }
            if (wasActive != m_gameObject.activeInHierarchy) Stage.RefreshTree(m_gameObject);
        }
        internal void AttachTo(Transform p) { Detach(); AttachToParent(p); }
        void AttachToParent(Transform p) { m_parent = p; p.m_children.Add(this); m_gameObject.m_asset = false; }
        internal void Detach()
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Stage.s_roots.Remove(this);
            m_parent = null;
        }
        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        List<Transform> Siblings => m_parent != null ? m_parent.m_children : Stage.s_roots;
        public int GetSiblingIndex() => Math.Max(0, Siblings.IndexOf(this));
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; if (!s.Remove(this)) return;
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null); }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition);
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                Vector3 d = value - m_parent.position, s = m_parent.lossyScale;
                m_localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Norm(value); }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = Norm(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value);
        }
        static Quaternion Norm(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle) => localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Rotate(axis, angle);
        public void Translate(Vector3 t) => localPosition += t;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Translate(Vector3 t, Space relativeTo) => Translate(t);
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
    }

    /// <summary>UI transform: anchors are treated as centred; rect is centred on the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }
        internal Vector2 m_sizeDelta = new Vector2(100, 100);
        internal RectTransform() { }

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
        public Vector3 anchoredPosition3D { get => m_localPosition; set => m_localPosition = value; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect => new Rect(-pivot.x * m_sizeDelta.x, -pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_sizeDelta.x = size; else m_sizeDelta.y = size;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) =>
            SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        public void ForceUpdateRectTransforms() { }
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
        /// <summary>The rectangle in world units (rotation ignored).</summary>
        internal Rect WorldRect
        {
            get
            {
                Rect r = rect; Vector3 p = position, s = lossyScale;
                float x0 = p.x + r.xMin * s.x, x1 = p.x + r.xMax * s.x, y0 = p.y + r.yMin * s.y, y1 = p.y + r.yMax * s.y;
                return Rect.MinMaxRect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
            }
        }
    }
}
