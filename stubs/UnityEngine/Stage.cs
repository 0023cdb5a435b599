// Stand-in for the Unity engine (headless): the scene tree (root list), lookup, cloning, script calls,
// coroutines, invokes and destruction. Internal machinery for Core.cs and Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Stage
    {
        internal static readonly Assembly Engine = typeof(Object).Assembly;
        internal static readonly List<Transform> s_roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        internal static readonly List<(Object obj, double time)> s_destroyQueue = new List<(Object, double)>();

        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner; public string method; public double time; public float rate; public int frame;
        }

        // ------------------------------------------------------------------ traversal
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in s_roots.ToArray())
                foreach (var g in Descendants(r.m_gameObject, true)) yield return g;
        }
        internal static IEnumerable<Component> AllComponents() =>
            AllObjects().SelectMany(g => g.m_components.Where(c => !c.m_destroyed).ToArray());

        /// <summary>Self and descendants, depth-first; without includeInactive, inactive subtrees are skipped.</summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (go.m_destroyed) yield break;
            if (!includeInactive && !ActiveInTree(go)) yield break;
            yield return go;
            foreach (var c in go.m_transform.m_children.ToArray())
                foreach (var g in Descendants(c.m_gameObject, includeInactive)) yield return g;
        }
        // Like activeInHierarchy, but true inside a loaded prefab as well.
        static bool ActiveInTree(GameObject go)
        {
            for (Transform t = go.m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
            return true;
        }

        // ------------------------------------------------------------------ find (and make what the scene held)
        internal static GameObject FindOrCreate(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            bool rooted = name.StartsWith("/");
            if (parts.Length == 1)
            {
                var all = rooted ? s_roots.Select(r => r.m_gameObject).Where(g => !g.m_destroyed).ToList() : AllObjects().ToList();
                var hit = all.FirstOrDefault(g => g.name == name.Trim('/') && g.activeInHierarchy)
                       ?? all.FirstOrDefault(g => g.name == name.Trim('/'));
                return hit ?? Created(new GameObject(parts[0]));
            }
            string rest = string.Join("/", parts.Skip(1));
            var firsts = s_roots.Select(r => r.m_gameObject).Where(g => g.name == parts[0] && !g.m_destroyed).ToList();
            if (!rooted) firsts.AddRange(AllObjects().Where(g => g.name == parts[0] && !firsts.Contains(g)));
            foreach (var f in firsts)
            {
                var t = FindChild(f.m_transform, rest, false);
                if (t != null) return t.m_gameObject;
            }
            var start = firsts.FirstOrDefault() ?? Created(new GameObject(parts[0]));
            return FindChild(start.m_transform, rest, true).m_gameObject;
        }

        internal static Transform FindChild(Transform t, string path, bool create)
        {
            if (path == null) return null;
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return t;
            var found = Resolve(t, parts, 0);
            if (found != null || !create) return found;
            var cur = t;
            foreach (var p in parts)
            {
                var next = cur.m_children.FirstOrDefault(c => c.m_gameObject.name == p && !c.m_destroyed);
                if (next == null)
                {
                    var go = new GameObject(p, false);
                    go.m_transform.AttachTo(cur);
                    Created(go);
                    next = go.m_transform;
                }
                cur = next;
            }
            return cur;
        }
        static Transform Resolve(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            if (parts[i] == "..") return t.m_parent == null ? null : Resolve(t.m_parent, parts, i + 1);
            foreach (var c in t.m_children)
                if (!c.m_destroyed && c.m_gameObject.name == parts[i])
                {
                    var r = Resolve(c, parts, i + 1);
                    if (r != null) return r;
                }
            return null;
        }
        // An object the scene would have held: a "Canvas" is a canvas.
        static GameObject Created(GameObject go)
        {
            if (go.name == "Canvas" && go.m_transform.m_parent == null) go.AddComponent<Canvas>();
            return go;
        }

        // Which component GetComponent adds when absent: engine component types only.
        static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>
        {
            { typeof(Collider2D), typeof(BoxCollider2D) },
            { typeof(UI.Graphic), typeof(UI.Image) },
            { typeof(UI.Selectable), typeof(UI.Button) },
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(EventSystems.BaseRaycaster), typeof(UI.GraphicRaycaster) },
        };
        /// <summary>
        /// This gives the component type to add when one is absent, whereas Unity's GetComponent
        /// returns null and adds nothing. Script types outside the engine assembly get null here.
        /// </summary>
        internal static Type AutoType(Type t)
        {
            if (t.Assembly != Engine || !typeof(Component).IsAssignableFrom(t)) return null;
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (typeof(Transform).IsAssignableFrom(t)) return typeof(RectTransform);
            if (t.IsAbstract || t.IsInterface) return s_concrete.TryGetValue(t, out var c) ? c : null;
            return t;
        }

        // ------------------------------------------------------------------ lifecycle
        internal static void RefreshTree(GameObject go)
        {
            if (go.m_destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.m_components.ToArray())
                if (!c.m_destroyed) Refresh(c, active);
            foreach (var child in go.m_transform.m_children.ToArray()) RefreshTree(child.m_gameObject);
        }

        internal static void Refresh(Component c, bool goActive)
        {
            if (c is MonoBehaviour mb) Activate(mb, goActive);
            else c.SetActiveState(goActive);
        }

        internal static void Activate(MonoBehaviour mb, bool goActive)
        {
            if (mb.m_destroyed) return;
            if (goActive && !mb.m_awoken)
            {
                mb.m_awoken = true;
                FillFields(mb);
                Call(mb, "Awake");
                if (mb.m_destroyed) return;
                goActive = mb.m_gameObject.activeInHierarchy;
            }
            bool run = goActive && mb.m_enabled && mb.m_awoken;
            if (run && !mb.m_running) { mb.m_running = true; Call(mb, "OnEnable"); }
            else if (!run && mb.m_running) { mb.m_running = false; Call(mb, "OnDisable"); }
            if (!mb.m_gameObject.activeInHierarchy) foreach (var c in mb.m_coroutines.ToArray()) Stop(c);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t.Assembly != Engine; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.ContainsGenericParameters);
            s_methods[key] = m;
            return m;
        }

        /// <summary>Calls a script message by name (private or public); exceptions are printed, not thrown.</summary>
        internal static bool Call(MonoBehaviour mb, string name, bool hasArg = false, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0);
            object[] args = hasArg ? new[] { arg } : null;
            if (m == null && hasArg) { m = FindMethod(mb.GetType(), name, 0); args = null; }
            if (m == null && !hasArg)
            {
                m = FindMethod(mb.GetType(), name, 1);
                if (m != null)
                {
                    var p = m.GetParameters()[0];
                    args = new[] { p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null };
                }
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e) StartCoroutine(mb, e, name);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { LogException(ex); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string where = "";
            var frame = new System.Diagnostics.StackTrace(e, false).GetFrame(0)?.GetMethod();
            if (frame != null)
            {
                var dt = frame.DeclaringType; string method = frame.Name;
                if (dt != null && dt.Name.StartsWith("<") && dt.DeclaringType != null)
                {   // iterator / lambda class: show the script method it came from
                    int end = dt.Name.IndexOf('>');
                    method = end > 1 ? dt.Name.Substring(1, end - 1) : method;
                    dt = dt.DeclaringType;
                }
                where = $" (at {dt?.FullName}.{method})";
            }
            Console.Error.WriteLine($"Exception: {e.GetType().Name}: {e.Message.Replace('\n', ' ')}{where}");
        }

        // Null public / [SerializeField] fields of a script are filled the way the scene would have:
        // GameObject and engine component fields get a child named after the field.
        static void FillFields(MonoBehaviour mb)
        {
            for (var t = mb.GetType(); t != null && t.Assembly != Engine; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var ft = f.FieldType;
                    try
                    {
                        if (ft.IsArray)
                        {
                            if (f.GetValue(mb) == null) f.SetValue(mb, Array.CreateInstance(ft.GetElementType(), 0));
                            continue;
                        }
                        bool isGo = ft == typeof(GameObject);
                        Type comp = isGo ? null : AutoType(ft);
                        if (!isGo && comp == null) continue;
                        if (!ReferenceEquals(f.GetValue(mb), null)) continue;
                        var child = FindChild(mb.transform, f.Name, true);
                        f.SetValue(mb, isGo ? (object)child.m_gameObject : child.m_gameObject.GetComponent(ft));
                    }
                    catch (Exception e) { LogException(e); }
                }
        }
        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        // ------------------------------------------------------------------ coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = mb, m_routine = routine, m_method = method };
            mb.m_coroutines.Add(c);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_stepFrame = Time.frameCount;
            c.m_child = null;
            c.m_wait = null;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (c.m_done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_routine.Current;
            c.m_wait = y;
            switch (y)
            {
                case WaitForSeconds w: c.m_until = Time.s_time + w.m_Seconds; break;
                case CustomYieldInstruction _: break;
                case IEnumerator e:
                    var child = new Coroutine { m_owner = c.m_owner, m_routine = e };
                    c.m_owner.m_coroutines.Add(child);
                    s_coroutines.Add(child);
                    c.m_child = child;
                    Step(child);
                    break;
            }
        }
        static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_owner?.m_coroutines.Remove(c);
        }
        internal static void Stop(Coroutine c)
        {
            if (c == null || c.m_done) return;
            Finish(c);
            if (c.m_child != null) Stop(c.m_child);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_wait)
            {
                case null: return true;
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.s_time + 1e-6 >= c.m_until;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; } catch (Exception e) { LogException(e); Stop(c); return false; }
                case IEnumerator _: return c.m_child == null || c.m_child.m_done;
                case Coroutine co: return co.m_done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done || c.m_owner == null || c.m_owner.m_destroyed) { c.m_done = true; continue; }
                if (endOfFrame) { if (c.m_wait is WaitForEndOfFrame) Step(c); }
                else if (c.m_stepFrame != Time.frameCount && Ready(c)) Step(c);
            }
        }

        // ------------------------------------------------------------------ invokes
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate) =>
            s_invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.s_time + Math.Max(0f, time), rate = rate, frame = Time.frameCount });

        internal static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (e.owner.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.frame == Time.frameCount || Time.s_time + 1e-6 < e.time) continue;
                if (e.rate < 0) s_invokes.Remove(e);
                else { e.time += Math.Max(e.rate, 1e-4f); e.frame = Time.frameCount; }
                if (!Call(e.owner, e.method)) Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
            }
        }

        // ------------------------------------------------------------------ per-frame script messages
        internal static void RunStarts()
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.GetType().Assembly != Engine && mb.m_running && !mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
        }
        internal static void RunMessage(string name)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_running && mb.m_started && mb.GetType().Assembly != Engine) Call(mb, name);
        }
        internal static void Broadcast(string name, bool onlyRunning, bool hasArg, object arg)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_awoken && (!onlyRunning || mb.m_running)) Call(mb, name, hasArg, arg);
        }

        // ------------------------------------------------------------------ destruction
        internal static void QueueDestroy(Object obj, double time) => s_destroyQueue.Add((obj, time));

        internal static void ProcessDestroys()
        {
            foreach (var d in s_destroyQueue.ToArray())
                if (d.time <= Time.s_time + 1e-6) { s_destroyQueue.Remove(d); DestroyNow(d.obj); }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var all = Descendants(go, true).ToList();
                    foreach (var g in all)
                        foreach (var mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                            if (mb.m_running) { mb.m_running = false; Call(mb, "OnDisable"); }
                    foreach (var g in all)
                        foreach (var c in g.m_components.ToArray()) RemoveComponent(c, false);
                    foreach (var g in all) g.m_destroyed = true;
                    go.m_transform.Detach();
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    RemoveComponent(c, true);
                    c.m_gameObject?.m_components.Remove(c);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }
        static void RemoveComponent(Component c, bool disable)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (disable && mb.m_running) { mb.m_running = false; Call(mb, "OnDisable"); }
                if (mb.m_awoken) Call(mb, "OnDestroy");
                foreach (var co in mb.m_coroutines.ToArray()) Stop(co);
                s_invokes.RemoveAll(i => i.owner == mb);
            }
            else c.SetActiveState(false);
            c.m_destroyed = true;
        }

        // ------------------------------------------------------------------ instantiate
        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(RefEq.Instance);
            var clone = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            clone.name = src.name + "(Clone)";
            var t = clone.m_transform;
            if (parent is null || parent.m_destroyed) { clone.m_asset = false; s_roots.Add(t); }
            else t.AttachTo(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot ?? Quaternion.identity; }
            RefreshTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            RectTransform s = src.m_transform, d = go.m_transform;
            map[s] = d;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            d.m_sizeDelta = s.m_sizeDelta; d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.pivot = s.pivot;
            d.offsetMin = s.offsetMin; d.offsetMax = s.offsetMax;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                n.OnAttached();
                map[c] = n;
            }
            foreach (var child in s.m_children.ToArray())
                if (!child.m_destroyed) CloneTree(child.m_gameObject, map).m_transform.AttachTo(d);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == Engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    object v = f.GetValue(src);
                    if (v is Events.UnityEventBase || v is Delegate && !engine) continue;
                    f.SetValue(dst, CopyValue(v, map));
                }
            }
            dst.OnCloned(src);
        }
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case Array a:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var re)) na.SetValue(re, i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                    return nl;
                // Any other reference, such as a [Serializable] class instance, is shared here by
                // the original and the clone. Unity's Instantiate gives the clone its own copies
                // of serialized class instances.
                default: return v;
            }
        }

        sealed class RefEq : IEqualityComparer<object>
        {
            public static readonly RefEq Instance = new RefEq();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
