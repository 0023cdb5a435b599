// Stand-in for the Unity engine (headless): uGUI (graphics, selectables, layout values), the canvas,
// UnityEvents, the event system (pointer events from the mouse / touches to what is under them) and TMPro.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    /// <summary>A root canvas covers the screen (its rect is the screen size), at the world origin.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Camera worldCamera { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParentExisting<Canvas>() == null;
        public Canvas rootCanvas
        {
            get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) if (t.gameObject.Existing(typeof(Canvas)) is Canvas p) c = p; return c; }
        }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public static void ForceUpdateCanvases() { }
        internal override void OnAttached()
        {
            if (transform.parent == null) ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    /// <summary>No on-screen keyboard here.</summary>
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        public static bool isSupported => false;
        public static bool visible => false;
        public string text { get; set; } = "";
        public bool active { get; set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false) => new TouchScreenKeyboard { text = text ?? "" };
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        float m_alpha = 1f;
        public Color color { get; set; } = Color.white;
        public void SetAlpha(float alpha) => m_alpha = alpha;
        public float GetAlpha() => m_alpha;
        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public bool cull { get; set; }
        public void Clear() { }
    }

    internal static class TransformExt
    {
        internal static T GetComponentInParentExisting<T>(this Transform t) where T : Component
        {
            for (; t != null; t = t.parent) if (t.gameObject.Existing(typeof(T)) is T c) return c;
            return null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
        public int GetPersistentEventCount() => 0;
        public string GetPersistentMethodName(int index) => "";
        public Object GetPersistentTarget(int index) => null;
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
    }

    /// <summary>Listeners run in order; an exception goes to the caller.</summary>
    public abstract class UnityEventOf<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        protected readonly List<TDelegate> m_listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { if (call != null) m_listeners.Add(call); }
        public void RemoveListener(TDelegate call) { int i = m_listeners.LastIndexOf(call); if (i >= 0) m_listeners.RemoveAt(i); }
        public override void RemoveAllListeners() => m_listeners.Clear();
        /// <summary>Stand-in only: how many runtime listeners there are.</summary>
        public int listenerCount => m_listeners.Count;
    }

    [Serializable] public class UnityEvent : UnityEventOf<UnityAction>
    {
        public void Invoke() { foreach (var l in m_listeners.ToArray()) l(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>>
    {
        public void Invoke(T0 a) { foreach (var l in m_listeners.ToArray()) l(a); }
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventOf<UnityAction<T0, T1>>
    {
        public void Invoke(T0 a, T1 b) { foreach (var l in m_listeners.ToArray()) l(a, b); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventOf<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 a, T1 b, T2 c) { foreach (var l in m_listeners.ToArray()) l(a, b, c); }
    }
}

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem;
        public BaseInputModule currentInputModule => eventSystem?.currentInputModule;
        public GameObject selectedObject { get => eventSystem?.currentSelectedGameObject; set => eventSystem?.SetSelectedGameObject(value); }
    }
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; internal set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public GameObject enterEventCamera => null;
        public Camera pressEventCamera => null;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
        public bool IsScrolling() => scrollDelta.sqrMagnitude > 0f;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;
        public bool isValid => !Object.IsNull(gameObject);
        public void Clear() => this = default;
        public override string ToString() => isValid ? $"Name: {gameObject.name}" : "";
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => m_destroyed;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler => (h, d) => h.OnCancel(d);
        public static EventFunction<IMoveHandler> moveHandler => (h, d) => h.OnMove((AxisEventData)d);
        public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);

        static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler =>
            go.m_components.Where(c => !c.m_destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).OfType<T>();
        /// <summary>Calls the handlers of that kind on the object itself; true if there were any.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (Object.IsNull(target)) return false;
            var hs = Handlers<T>(target).ToList();
            foreach (var h in hs)
            {
                try { functor(h, eventData); } catch (Exception e) { Stage.LogException(e); }
            }
            return hs.Count > 0;
        }
        /// <summary>The first object from target up its parents with a handler of that kind.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = Object.IsNull(root) ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => !Object.IsNull(go) && Handlers<T>(go).Any();
    }

    /// <summary>The current event system lets its input module process the mouse (and touches) each frame.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        static readonly List<EventSystem> s_all = new List<EventSystem>();
        GameObject m_selected;
        internal override void OnAttached() => s_all.Add(this);
        public static EventSystem current
        {
            get
            {
                if (!Object.IsNull(s_current)) return s_current;
                s_all.RemoveAll(e => e.m_destroyed);
                s_current = s_all.FirstOrDefault(e => e.isActiveAndEnabled && e.gameObject.InScene) ?? s_all.FirstOrDefault(e => e.gameObject.InScene);
                return s_current;
            }
            set => s_current = value;
        }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject => m_selected;
        public bool alreadySelecting { get; private set; }
        public BaseInputModule currentInputModule => gameObject.m_components.OfType<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
        public bool isFocused => Application.isFocused;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || m_selected == selected) return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.deselectHandler);
            m_selected = selected;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            var l = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, l);
            return l.Count > 0;
        }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GraphicRaycaster.RaycastGraphics(null, eventData.position, raycastResults);
        }
        public void UpdateModules() { }

        internal static void Tick()
        {
            s_all.RemoveAll(e => e.m_destroyed);
            var es = s_current;
            if (Object.IsNull(es) || !es.gameObject.InScene) es = s_current = s_all.FirstOrDefault(e => e.isActiveAndEnabled && e.gameObject.InScene);
            if (Object.IsNull(es) || !es.isActiveAndEnabled) return;
            var m = es.currentInputModule;
            if (m == null) return;
            try { m.Process(); } catch (Exception e) { Stage.LogException(e); }
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera => null;
        public virtual int sortOrderPriority => 0;
        public virtual int renderOrderPriority => 0;
    }
    public class PhysicsRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
    public class Physics2DRaycaster : PhysicsRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var w = Camera.main.ScreenToWorldPoint(eventData.position);
            foreach (var h in Physics2D.RaycastAll(w, Vector2.zero))
                resultAppendList.Add(new RaycastResult { gameObject = h.collider.gameObject, module = this, worldPosition = w, screenPosition = eventData.position });
        }
    }

    public abstract class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition => Input.mousePosition;
        public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
        public virtual bool GetMouseButtonUp(int button) => Input.GetMouseButtonUp(button);
        public virtual bool GetMouseButton(int button) => Input.GetMouseButton(button);
        public virtual int touchCount => Input.touchCount;
        public virtual Touch GetTouch(int index) => Input.GetTouch(index);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem => gameObject.Existing(typeof(EventSystem)) as EventSystem ?? EventSystem.current;
        public abstract void Process();
        public virtual bool IsModuleSupported() => true;
        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) => eventSystem?.IsPointerOverGameObject(pointerId) ?? false;
        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates) => candidates.FirstOrDefault(r => r.isValid);
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        readonly Dictionary<int, (PointerEventData data, GameObject hover)> m_pointers = new Dictionary<int, (PointerEventData, GameObject)>();

        // Press / release / enter / exit for one pointer at a screen position.
        protected void ProcessPointer(int id, Vector2 pos, bool pressed, bool released)
        {
            if (!m_pointers.TryGetValue(id, out var st)) st = (new PointerEventData(eventSystem) { pointerId = id }, null);
            var data = st.data;
            data.Reset();
            data.delta = pos - data.position;
            data.position = pos;
            var results = new List<RaycastResult>();
            GraphicRaycaster.RaycastGraphics(null, pos, results);
            var hit = FindFirstRaycast(results);
            data.pointerCurrentRaycast = hit;
            var over = hit.gameObject;
            if (over != st.hover)
            {
                if (!Object.IsNull(st.hover))
                    for (var t = st.hover.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                data.pointerEnter = over;
                if (!Object.IsNull(over))
                    for (var t = over.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            }
            if (pressed)
            {
                data.pressPosition = pos;
                data.pointerPressRaycast = hit;
                data.eligibleForClick = true;
                data.clickTime = Time.time;
                data.clickCount = 1;
                var down = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                data.pointerPress = down ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                data.rawPointerPress = over;
                if (!Object.IsNull(data.pointerPress)) eventSystem?.SetSelectedGameObject(data.pointerPress, data);
            }
            if (released)
            {
                var press = data.pointerPress;
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
                var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (!Object.IsNull(press) && press == clickTarget && data.eligibleForClick)
                    ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            m_pointers[id] = (data, over);
        }
        protected void ClearSelection() => eventSystem?.SetSelectedGameObject(null);
    }

    /// <summary>Mouse button 0 and touches press what the GraphicRaycaster finds under them.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        public string horizontalAxis { get; set; } = "Horizontal";
        public string verticalAxis { get; set; } = "Vertical";
        public string submitButton { get; set; } = "Submit";
        public string cancelButton { get; set; } = "Cancel";
        public float inputActionsPerSecond { get; set; } = 10f;
        public float repeatDelay { get; set; } = 0.5f;
        public bool forceModuleActive { get; set; }
        public override void Process()
        {
            ProcessTouchEvents();
            ProcessMouseEvent();
        }
        protected void ProcessMouseEvent() => ProcessMouseEvent(0);
        protected void ProcessMouseEvent(int id) =>
            ProcessPointer(kMouseLeftId, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        protected bool ProcessTouchEvents()
        {
            foreach (var t in Input.touches)
                ProcessPointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            return Input.touchCount > 0;
        }
        protected bool SendSubmitEventToSelectedObject() => false;
        protected bool SendMoveEventToSelectedObject() => false;
        protected bool SendUpdateEventToSelectedObject() => false;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Every active, enabled, raycast-target Graphic whose world rect holds the point, topmost first.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) =>
            RaycastGraphics(this, eventData.position, resultAppendList);

        internal static void RaycastGraphics(BaseRaycaster module, Vector2 screen, List<RaycastResult> results)
        {
            var p = new Vector2(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f);   // canvas at the world origin
            var hits = new List<Graphic>();
            foreach (var r in Stage.s_roots.ToArray()) Collect(r.gameObject, p, hits);
            hits.Reverse();
            int i = 0;
            foreach (var g in hits)
                results.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = module, index = i++, depth = hits.Count - i,
                    screenPosition = screen, worldPosition = new Vector3(p.x, p.y, 0),
                });
        }
        static void Collect(GameObject go, Vector2 p, List<Graphic> hits)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            if (go.Existing(typeof(CanvasGroup)) is CanvasGroup cg && cg.enabled && !cg.blocksRaycasts) return;
            foreach (var c in go.m_components)
                if (c is Graphic g && !g.m_destroyed && g.enabled && g.raycastTarget && ((RectTransform)go.transform).WorldRect.Contains(p))
                { hits.Add(g); break; }
            foreach (var ch in go.m_transform.m_children.ToArray()) Collect(ch.gameObject, p, hits);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        internal float m_crossAlpha = 1f;
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public virtual Material materialForRendering => material;
        public Material defaultMaterial => null;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => transform.GetComponentInParentExisting<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
        public int depth => transform.GetSiblingIndex();
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        /// <summary>Applied at once (no tween).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => m_crossAlpha = alpha;
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => raycastTarget;
    }
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
        public bool isMaskingGraphic { get; set; }
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin360 { Bottom, Right, Top, Left }
        Sprite m_sprite;
        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
        public Sprite overrideSprite { get => m_override ?? m_sprite; set => m_override = value; }
        Sprite m_override;
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        float m_fill = 1f;
        public float fillAmount { get => m_fill; set => m_fill = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public bool useSpriteMesh { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public float alphaHitTestMinimumThreshold { get; set; }
        public bool hasBorder => false;
        public override Texture mainTexture => m_sprite?.texture;
        public float preferredWidth => m_sprite != null ? m_sprite.rect.width : 0f;
        public float preferredHeight => m_sprite != null ? m_sprite.rect.height : 0f;
        /// <summary>sizeDelta becomes the sprite's size.</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (!Object.IsNull(s)) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
        public override void SetNativeSize()
        {
            if (!Object.IsNull(texture)) rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool alignByGeometry { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>Rough: half the font size per character of the longest line.</summary>
        public float preferredWidth => (m_text.Split('\n').Max(l => l.Length)) * fontSize * 0.5f;
        public float preferredHeight => m_text.Split('\n').Length * fontSize * lineSpacing * 1.2f;
        public float pixelsPerUnit => 1f;
        public int cachedTextGenerator => 0;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public bool useGraphicAlpha { get; set; } = true;
    }
    public class Outline : Shadow { }
    public class PositionAsUV1 : MonoBehaviour { }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public Graphic graphic => gameObject.Existing(typeof(Graphic)) as Graphic;
    }
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding { get; set; }
        public Vector2Int softness { get; set; }
    }

    // ---- selectables ----
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f,
        };
    }
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }
    [Serializable]
    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
        public bool wrapAround { get; set; }
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool m_interactable = true;
        public bool interactable { get => m_interactable; set => m_interactable = value; }
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Animator animator => GetComponent<Animator>();
        public static Selectable[] allSelectablesArray => Stage.AllComponents().OfType<Selectable>().Where(s => s.isActiveAndEnabled).ToArray();
        public static int allSelectableCount => allSelectablesArray.Length;
        /// <summary>Interactable, and no CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.Existing(typeof(CanvasGroup)) is CanvasGroup cg && cg.enabled)
                {
                    if (!cg.interactable) return false;
                    if (cg.ignoreParentGroups) break;
                }
            return true;
        }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnMove(AxisEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual Selectable FindSelectableOnUp() => navigation.selectOnUp;
        public virtual Selectable FindSelectableOnDown() => navigation.selectOnDown;
        public virtual Selectable FindSelectableOnLeft() => navigation.selectOnLeft;
        public virtual Selectable FindSelectableOnRight() => navigation.selectOnRight;
        public Selectable FindSelectable(Vector3 dir) => null;
    }

    /// <summary>onClick runs on a pointer click (mouse / touch via the event system) or a submit.</summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_onClick; set => m_onClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_toggles.ToArray()) if (t != toggle && t.isOn) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public void RegisterToggle(Toggle toggle) { if (!m_toggles.Contains(toggle)) m_toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => m_toggles.Remove(toggle);
        public bool AnyTogglesOn() => m_toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_toggles.Where(t => t.isOn);
        public Toggle GetFirstActiveToggle() => m_toggles.FirstOrDefault(t => t.isOn);
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            foreach (var t in m_toggles.ToArray()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public void EnsureValidState() { }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_isOn;
        ToggleGroup m_group;
        public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group
        {
            get => m_group;
            set { m_group?.UnregisterToggle(this); m_group = value; m_group?.RegisterToggle(this); if (m_isOn) m_group?.NotifyToggleOn(this); }
        }
        public bool isOn { get => m_isOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_isOn == value) return;
            if (!value && m_group != null && !m_group.allowSwitchOff && notify && m_group.m_toggles.Count(t => t.isOn) <= 1 && m_group.m_toggles.Contains(this) && isActiveAndEnabled) return;
            m_isOn = value;
            if (graphic != null) graphic.enabled = value;
            if (value) m_group?.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_value, m_min, m_max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public bool wholeNumbers { get; set; }
        public float minValue { get => m_min; set { m_min = value; Set(m_value, false); } }
        public float maxValue { get => m_max; set { m_max = value; Set(m_value, false); } }
        public float value { get => wholeNumbers ? Mathf.Round(m_value) : m_value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_min, m_max) ? 0 : Mathf.InverseLerp(m_min, m_max, value);
            set => this.value = Mathf.Lerp(m_min, m_max, value);
        }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(m_min, m_max), Math.Max(m_min, m_max));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == m_value) return;
            m_value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        public float value { get => m_value; set { float v = Mathf.Clamp01(value); if (v == m_value) return; m_value = v; onValueChanged.Invoke(v); } }
        public void SetValueWithoutNotify(float input) => m_value = Mathf.Clamp01(input);
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 m_normalized = new Vector2(0, 1);
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 normalizedPosition
        {
            get => m_normalized;
            set { if (value == m_normalized) return; m_normalized = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get => m_normalized.x; set => normalizedPosition = new Vector2(value, m_normalized.y); }
        public float verticalNormalizedPosition { get => m_normalized.y; set => normalizedPosition = new Vector2(m_normalized.x, value); }
        public void StopMovement() => velocity = Vector2.zero;
        public void Rebuild(CanvasUpdate executing) { }
    }

    /// <summary>Text is mirrored to its text component (a child "Text", made if the scene lacks it).</summary>
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        string m_text = "";
        Text m_textComponent;
        bool m_focused;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public LineType lineType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;
        public Graphic placeholder { get; set; }
        public Color caretColor { get; set; } = Color.black;
        public Color selectionColor { get; set; } = Color.blue;
        public float caretBlinkRate { get; set; } = 0.85f;
        public int caretWidth { get; set; } = 1;
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public bool isFocused => m_focused;
        public bool wasCanceled => false;
        public Text textComponent
        {
            get
            {
                if (Object.IsNull(m_textComponent) && gameObject != null) m_textComponent = transform.Find("Text").GetComponent<Text>();
                return m_textComponent;
            }
            set => m_textComponent = value;
        }
        public string text { get => m_text; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);
        void Set(string value, bool notify)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (value == m_text) { Mirror(); return; }
            m_text = value;
            caretPosition = Math.Min(caretPosition, value.Length);
            Mirror();
            if (notify) onValueChanged.Invoke(value);
        }
        void Mirror()
        {
            var tc = textComponent;
            if (tc != null) tc.text = contentType == ContentType.Password || inputType == InputType.Password ? new string(asteriskChar, m_text.Length) : m_text;
            if (placeholder != null) placeholder.enabled = m_text.Length == 0;
        }
        public void ActivateInputField() { m_focused = true; Select(); }
        public void DeactivateInputField() { if (!m_focused) return; m_focused = false; onEndEdit.Invoke(m_text); }
        public void MoveTextEnd(bool shift) => caretPosition = m_text.Length;
        public void MoveTextStart(bool shift) => caretPosition = 0;
        public void ForceLabelUpdate() => Mirror();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }

    /// <summary>Options, value and caption; Show/Hide only record whether the list is open.</summary>
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        [Serializable] public class OptionDataList { public List<OptionData> options { get; set; } = new List<OptionData>(); }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        List<OptionData> m_options = new List<OptionData>();
        int m_value;
        RectTransform m_template;
        bool m_shown;
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        public Text itemText { get; set; }
        public Image itemImage { get; set; }
        public float alphaFadeSpeed { get; set; } = 0.15f;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => m_options; set { m_options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        /// <summary>The list template: a child "Template" with an "Item" toggle, made if the scene lacks it.</summary>
        public RectTransform template
        {
            get
            {
                if (Object.IsNull(m_template) && gameObject != null)
                {
                    bool made = transform.m_children.All(c => c.name != "Template");
                    m_template = (RectTransform)transform.Find("Template");
                    if (made) { m_template.Find("Viewport/Content/Item").GetComponent<Toggle>(); m_template.gameObject.SetActive(false); }
                }
                return m_template;
            }
            set => m_template = value;
        }
        /// <summary>Stand-in only: whether Show() opened the list.</summary>
        public bool isShown => m_shown;
        public int value { get => m_value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool notify)
        {
            v = m_options.Count == 0 ? 0 : Mathf.Clamp(v, 0, m_options.Count - 1);
            if (v == m_value) return;
            m_value = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }
        public void RefreshShownValue()
        {
            var o = m_value < m_options.Count ? m_options[m_value] : null;
            if (captionText != null) captionText.text = o?.text ?? "";
            if (captionImage != null) captionImage.sprite = o?.image;
        }
        public void AddOptions(List<OptionData> opts) { m_options.AddRange(opts); RefreshShownValue(); }
        public void AddOptions(List<string> opts) { m_options.AddRange(opts.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> opts) { m_options.AddRange(opts.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { m_options.Clear(); m_value = 0; RefreshShownValue(); }
        public void Show() { if (IsActive() && IsInteractable()) m_shown = true; }
        public void Hide() => m_shown = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }

    // ---- layout (values only; children are not moved) ----
    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public float preferredWidth => 0f;
        public float preferredHeight => 0f;
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
        public int layoutPriority { get; set; } = 1;
    }
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) => rect.sizeDelta.x;
        public static float GetPreferredHeight(RectTransform rect) => rect.sizeDelta.y;
    }
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Justified = 520, Midline = 4610, Baseline = 2050,
        CenterGeoAligned = 34, MidlineLeft = 4609, MidlineRight = 4612,
    }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public enum TextWrappingModes { NoWrap, Normal, PreserveWhitespace, PreserveWhitespaceNoWrap }

    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_SpriteAsset : UnityEngine.Object { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public float lineSpacing { get; set; }
        public float paragraphSpacing { get; set; }
        public Vector4 margin { get; set; }
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
        public float outlineWidth { get; set; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public int pageToDisplay { get; set; } = 1;
        public bool isTextOverflowing => false;
        public bool autoSizeTextContainer { get; set; }
        public float preferredWidth => (m_text.Split('\n').Max(l => l.Length)) * fontSize * 0.5f;
        public float preferredHeight => m_text.Split('\n').Length * fontSize * 1.2f;
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(string t) => new Vector2(t.Length * fontSize * 0.5f, fontSize * 1.2f);
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string format, float arg0) => text = Format(format, arg0);
        public void SetText(string format, float arg0, float arg1) => text = Format(format, arg0, arg1);
        public void SetText(string format, float arg0, float arg1, float arg2) => text = Format(format, arg0, arg1, arg2);
        public void SetText(System.Text.StringBuilder sb) => text = sb.ToString();
        // TMP's {0:2} means two decimals.
        static string Format(string format, params float[] args)
        {
            string s = format;
            for (int i = 0; i < args.Length; i++)
            {
                s = System.Text.RegularExpressions.Regex.Replace(s, "\\{" + i + ":(\\d+)\\}",
                    m => args[i].ToString("F" + m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
                s = s.Replace("{" + i + "}", args[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return s;
        }
        public string GetParsedText() => System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]*>", "");
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false) { }
        public void UpdateMeshPadding() { }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        string m_text = "";
        TMP_Text m_textComponent;
        bool m_focused;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public int characterLimit { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool readOnly { get; set; }
        public Graphic placeholder { get; set; }
        public int caretPosition { get; set; }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public bool isFocused => m_focused;
        public float pointSize { get; set; } = 36f;
        public TMP_Text textComponent
        {
            get
            {
                if (UnityEngine.Object.IsNull(m_textComponent) && gameObject != null) m_textComponent = transform.Find("Text Area/Text").GetComponent<TextMeshProUGUI>();
                return m_textComponent;
            }
            set => m_textComponent = value;
        }
        public string text { get => m_text; set => Set(value, true); }
        public void SetTextWithoutNotify(string input) => Set(input, false);
        void Set(string value, bool notify)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            bool changed = value != m_text;
            m_text = value;
            var tc = textComponent;
            if (tc != null) tc.text = contentType == ContentType.Password ? new string(asteriskChar, value.Length) : value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
            if (changed && notify) onValueChanged.Invoke(value);
        }
        public void ActivateInputField() { m_focused = true; Select(); }
        public void DeactivateInputField(bool clearSelection = false) { if (!m_focused) return; m_focused = false; onEndEdit.Invoke(m_text); }
        public void MoveTextEnd(bool shift) => caretPosition = m_text.Length;
        public void MoveTextStart(bool shift) => caretPosition = 0;
        public void ForceLabelUpdate() => Set(m_text, false);
        public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }
}
