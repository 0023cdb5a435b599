// Stand-in for the Unity engine (headless): objects, the scene tree, components and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class UnityException : Exception
    {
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
        public static T Instantiate<T>(T original) where T : Object => (T)Stage.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Stage.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Stage.Clone(original, null, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Stage.QueueDestroy(obj, Time.s_time + Math.Max(0f, t));
        }
        public static void DestroyImmediate(Object obj) => Stage.DestroyNow(obj);

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Stage.AllComponents().FirstOrDefault(type.IsInstanceOfType);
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
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every GameObject made here gets a RectTransform. In Unity a new GameObject gets a
            // plain Transform, and only UI components add a RectTransform.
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

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            Stage.RefreshTree(this);
        }

        // ---- components ----
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// If no component of the type is found, this stub may add one of the type that
        /// Stage.AutoType returns and give that back. Unity's GetComponent returns null and never
        /// adds a component.
        /// </summary>
        public Component GetComponent(Type type)
        {
            var c = Existing(type);
            if (c != null) return c;
            var concrete = Stage.AutoType(type);
            return concrete != null ? AddComponent(concrete) : null;
        }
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
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        /// <summary>
        /// If no descendant holds the type, this falls back to GetComponent, which may add a
        /// component. Unity's GetComponentInChildren returns null when nothing matches.
        /// </summary>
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

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: cannot add '{type.Name}' to '{name}'");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAttached();
            Stage.Refresh(c, activeInHierarchy);
            return c;
        }
        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) Stage.s_behaviours.Add(mb);
        }

        // ---- messages ----
        public void SendMessage(string methodName)
        {
            foreach (var mb in m_components.OfType<MonoBehaviour>().ToArray())
                if (!mb.m_destroyed) Stage.Call(mb, methodName);
        }

        // ---- statics ----
        /// <summary>Finds an object (active or not) by name or "a/b" path; creates it when the scene has none.</summary>
        public static GameObject Find(string name) => Stage.FindOrCreate(name);
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public override string name { get => m_gameObject?.name ?? ""; set { if (m_gameObject != null) m_gameObject.name = value; } }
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
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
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

        public Coroutine StartCoroutine(IEnumerator routine) => Stage.StartCoroutine(this, routine, null);
        public void StopCoroutine(Coroutine routine) => Stage.Stop(routine);
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in m_coroutines.ToArray()) if (c.m_routine == routine) Stage.Stop(c);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in m_coroutines.ToArray()) Stage.Stop(c);
        }

        public void Invoke(string methodName, float time) => Stage.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Stage.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Stage.s_invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Stage.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName);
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

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;

        /// <summary>
        /// Unity throws for any index at or past childCount, not just for negative ones. This stub
        /// instead makes the missing children and returns the one asked for.
        /// </summary>
        public Transform GetChild(int index)
        {
            if (index < 0) throw new UnityException("Transform child out of bounds");
            // The scene would have held the child: make the missing ones.
            while (m_children.Count <= index)
                new GameObject("Child " + m_children.Count, false).m_transform.AttachTo(this);
            return m_children[index];
        }
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        /// <summary>Finds a child by name or "a/b" path, active or not; creates the missing part of the path.</summary>
        public Transform Find(string n) => Stage.FindChild(this, n, true);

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

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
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

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        /// <summary>
        /// Unity's Translate with one argument works in Space.Self. It moves the world position by
        /// t turned by the object's rotation. This stub adds t to localPosition, which is in the
        /// parent's space, so the parent's scale applies and the object's own rotation does not.
        /// </summary>
        public void Translate(Vector3 t) => localPosition += t;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
    }

    /// <summary>UI transform: anchors are treated as centred; rect is centred on the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_sizeDelta = new Vector2(100, 100);
        internal RectTransform() { }

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Here offsetMin and offsetMax are stored on their own and never change anchoredPosition
        /// or sizeDelta. In Unity they are derived from those values and setting them changes them.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect => new Rect(-pivot.x * m_sizeDelta.x, -pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);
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
