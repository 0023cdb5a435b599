// Stand-in for the Unity engine (headless): uGUI (graphics, selectables), the canvas,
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
    /// <summary>A root canvas covers the screen (its rect is the screen size), at the world origin.</summary>
    public sealed class Canvas : Behaviour
    {
        internal override void OnAttached()
        {
            if (transform.parent == null) ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }

    /// <summary>No on-screen keyboard here.</summary>
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    /// <summary>Listeners run in order; an exception goes to the caller.</summary>
    public abstract class UnityEventOf<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        protected readonly List<TDelegate> m_listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { if (call != null) m_listeners.Add(call); }
    }

    [Serializable] public class UnityEvent : UnityEventOf<UnityAction>
    {
        public void Invoke() { foreach (var l in m_listeners.ToArray()) l(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>>
    {
        public void Invoke(T0 a) { foreach (var l in m_listeners.ToArray()) l(a); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem;
    }
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float index;
        public int depth;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        /// <summary>
        /// Only the object is checked here. Unity's isValid also requires a non-null module, and
        /// the pointer module below raycasts with a null module.
        /// </summary>
        public bool isValid => !Object.IsNull(gameObject);
        public override string ToString() => isValid ? $"Name: {gameObject.name}" : "";
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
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
                s_all.RemoveAll(e => e.m_destroyed);
                if (Object.IsNull(s_current) || !s_current.gameObject.InScene)
                    s_current = s_all.FirstOrDefault(e => e.isActiveAndEnabled && e.gameObject.InScene) ?? s_all.FirstOrDefault(e => e.gameObject.InScene);
                return s_current;
            }
            set => s_current = value;
        }
        public bool alreadySelecting { get; private set; }
        public BaseInputModule currentInputModule => gameObject.m_components.OfType<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested selection is ignored silently here, whereas Unity logs an error when asked
            // to select while already selecting.
            if (alreadySelecting || m_selected == selected) return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.deselectHandler);
            m_selected = selected;
            ExecuteEvents.Execute(m_selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        internal static void Tick()
        {
            var es = current;
            if (Object.IsNull(es) || !es.isActiveAndEnabled) return;
            var m = es.currentInputModule;
            if (m == null) return;
            try { m.Process(); } catch (Exception e) { Stage.LogException(e); }
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem => gameObject.Existing(typeof(EventSystem)) as EventSystem ?? EventSystem.current;
        public abstract void Process();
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
            // Hits come from every Graphic under the scene roots, not from the event system's
            // enabled raycasters as in Unity, so a Graphic can be hit here with no Canvas or
            // GraphicRaycaster above it.
            GraphicRaycaster.RaycastGraphics(null, pos, results);
            var hit = FindFirstRaycast(results);
            data.pointerCurrentRaycast = hit;
            var over = hit.gameObject;
            if (over != st.hover)
            {
                // Exit goes to every ancestor of the old object and enter to every ancestor of the
                // new one, shared parents included. Unity stops both walks at the common parent,
                // so a shared parent gets neither event there.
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
                // clickCount is always 1 here, whereas Unity counts quick repeated clicks on the
                // same object.
                data.clickCount = 1;
                var down = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                data.pointerPress = down ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                data.rawPointerPress = over;
                // Here only a press on a handler changes the selection. Unity first clears the
                // selection when the select handler of the pressed object differs from the current
                // selection, so pressing empty space deselects in Unity but not here.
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
    }

    /// <summary>Mouse button 0 and touches press what the GraphicRaycaster finds under them.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process()
        {
            // Both run every frame here. Unity's StandaloneInputModule processes the mouse only
            // when no touch was handled.
            ProcessTouchEvents();
            ProcessMouseEvent();
        }
        /// <summary>
        /// Only the left button is read here, whereas Unity also sends events for the right and
        /// middle buttons.
        /// </summary>
        protected void ProcessMouseEvent() =>
            ProcessPointer(kMouseLeftId, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        protected bool ProcessTouchEvents()
        {
            foreach (var t in Input.touches)
                ProcessPointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            return Input.touchCount > 0;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Every active, enabled, raycast-target Graphic whose world rect holds the point, topmost first.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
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
            // Same as activeInHierarchy: the parent passed this check, and s_roots holds no prefab assets.
            if (go.m_destroyed || !go.m_activeSelf) return;
            if (go.Existing(typeof(CanvasGroup)) is CanvasGroup cg && cg.enabled && !cg.blocksRaycasts) return;
            foreach (var c in go.m_components)
                if (c is Graphic g && !g.m_destroyed && g.enabled && g.raycastTarget && go.m_transform.WorldRect.Contains(p))
                { hits.Add(g); break; }
            foreach (var ch in go.m_transform.m_children.ToArray()) Collect(ch.gameObject, p, hits);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        Sprite m_sprite;
        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
        public Sprite overrideSprite { get => m_override ?? m_sprite; set => m_override = value; }
        Sprite m_override;
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        float m_fill = 1f;
        public float fillAmount { get => m_fill; set => m_fill = Mathf.Clamp01(value); }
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
        public override void SetNativeSize()
        {
            if (!Object.IsNull(texture)) rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        /// <summary>Rough: half the font size per character of the longest line.</summary>
        public float preferredWidth => (m_text.Split('\n').Max(l => l.Length)) * fontSize * 0.5f;
    }

    public class Mask : UIBehaviour
    {
    }

    // ---- selectables ----

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        bool m_interactable = true;
        public bool interactable { get => m_interactable; set => m_interactable = value; }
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
            foreach (var t in m_toggles.ToArray()) if (t != toggle && t.isOn) t.Set(false, sendCallback);
        }
        public void RegisterToggle(Toggle toggle) { if (!m_toggles.Contains(toggle)) m_toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => m_toggles.Remove(toggle);
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_isOn;
        ToggleGroup m_group;
        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group
        {
            get => m_group;
            set { m_group?.UnregisterToggle(this); m_group = value; m_group?.RegisterToggle(this); if (m_isOn) m_group?.NotifyToggleOn(this); }
        }
        public bool isOn { get => m_isOn; set => Set(value, true); }
        internal void Set(bool value, bool notify)
        {
            if (m_isOn == value) return;
            if (!value && m_group != null && !m_group.allowSwitchOff && notify && m_group.m_toggles.Count(t => t.isOn) <= 1 && m_group.m_toggles.Contains(this) && isActiveAndEnabled) return;
            m_isOn = value;
            // The graphic is switched off here, whereas Unity keeps it enabled and fades its
            // alpha.
            if (graphic != null) graphic.enabled = value;
            if (value) m_group?.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// m_min has no setter here, so the lower bound stays 0, whereas Unity's Slider exposes
        /// minValue.
        /// </summary>
        float m_value, m_min, m_max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public float maxValue { get => m_max; set { m_max = value; Set(m_value, false); } }
        public float value { get => wholeNumbers ? Mathf.Round(m_value) : m_value; set => Set(value, true); }
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(m_min, m_max), Math.Max(m_min, m_max));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == m_value) return;
            m_value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    /// <summary>Text is mirrored to its text component (a child "Text", made if the scene lacks it).</summary>
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string m_text = "";
        Text m_textComponent;
        bool m_focused;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public int characterLimit { get; set; }
        public char asteriskChar { get; set; } = '*';
        public Graphic placeholder { get; set; }
        public int caretPosition { get; set; }
        public Text textComponent
        {
            get
            {
                // An unassigned textComponent is found here, or made as a child named Text.
                // Unity's getter returns only the assigned reference, which is null if none was
                // set.
                if (Object.IsNull(m_textComponent) && gameObject != null) m_textComponent = transform.Find("Text").GetComponent<Text>();
                return m_textComponent;
            }
            set => m_textComponent = value;
        }
        public string text { get => m_text; set => Set(value, true); }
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
        public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }

    /// <summary>Show/Hide draw no list.</summary>
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        RectTransform m_template;
        /// <summary>The list template: a child "Template" with an "Item" toggle, made if the scene lacks it.</summary>
        public RectTransform template
        {
            get
            {
                // An unassigned template is found here, or made along with a Viewport/Content/Item
                // toggle and then deactivated. Unity's getter returns only the assigned reference.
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
        /// <summary>
        /// Show and Hide do nothing here, whereas Unity's Dropdown builds and removes the option
        /// list from the template.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }
    public class TextMeshProUGUI : TMP_Text { }
}
