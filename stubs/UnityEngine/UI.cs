// Stand-in for the Unity engine: UI components as state holders (nothing is drawn), CanvasGroup, Canvas, event system.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperRight = 2, MiddleLeft = 3, MiddleRight = 5, LowerLeft = 6, LowerRight = 8 }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public sealed class Canvas : Behaviour
    {
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        // The input module's part: a touch (or the left mouse button when no finger touches) that begins presses the
        // topmost raycast target under it; when it ends, the pressed object gets the release, and a click if the
        // pointer is still over it.
        readonly Dictionary<int, GameObject> m_Pressed = new Dictionary<int, GameObject>();
        /// <summary>
        /// Only press, release and click are sent. Unity's input module also sends enter, exit,
        /// drag, scroll and selection events.
        /// </summary>
        void Update()
        {
            foreach (Touch t in Input.touches)
                Pointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            if (Input.touchCount == 0) Pointer(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }

        void Pointer(int id, Vector2 position, bool down, bool up)
        {
            var data = new PointerEventData(this);
            if (down)
            {
                GameObject hit = Raycast(position);
                m_Pressed[id] = Handler<IPointerDownHandler>(hit) ?? Handler<IPointerClickHandler>(hit);
                Send<IPointerDownHandler>(m_Pressed[id], h => h.OnPointerDown(data));
            }
            if (up && m_Pressed.TryGetValue(id, out GameObject pressed))
            {
                m_Pressed.Remove(id);
                Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                if (pressed != null && Handler<IPointerClickHandler>(Raycast(position)) == pressed) Send<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
        }

        // The first object from go up its parents with an enabled handler of the event.
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) call(h);
        }

        // The last graphic drawn under the point (children after parents, later siblings on top) whose canvas groups let rays through.
        static GameObject Raycast(Vector2 point)
        {
            // Roots are walked in the order Headless holds them, so a later root wins on overlap.
            // Unity sorts hits by canvas sorting order and depth instead.
            GameObject top = null;
            foreach (GameObject go in Headless.s_Objects.ToArray())
                if (go.transform.parent == null) Walk(go.transform, point, ref top);
            return top;
        }

        static void Walk(Transform t, Vector2 point, ref GameObject top)
        {
            if (!t.gameObject.activeInHierarchy) return;
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            // A group's ignoreParentGroups is not honoured for raycasts here. In Unity, such a
            // group stops the parent groups from blocking rays.
            if (group != null && group.enabled && !group.blocksRaycasts) return;
            UI.Graphic g = t.GetComponent<UI.Graphic>();
            if (g != null && g.enabled && g.raycastTarget && Contains(g.rectTransform, point)) top = t.gameObject;
            foreach (Transform child in t) Walk(child, point, ref top);
        }

        // Screen pixels: the root canvas covers the screen around its centre.
        static bool Contains(RectTransform r, Vector2 point)
        {
            Canvas canvas = r != null ? r.GetComponentInParent<Canvas>() : null;
            if (canvas == null) return false;
            var c = new Vector3[4];
            r.GetWorldCorners(c);
            Vector2 a = canvas.rootCanvas.transform.InverseTransformPoint(c[0]), b = canvas.rootCanvas.transform.InverseTransformPoint(c[2]);
            Vector2 p = point - new Vector2(Screen.width, Screen.height) / 2;
            return p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    // Calls set in the inspector for the pointer events that reach its object.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data) { foreach (Entry e in triggers) if (e.eventID == id) e.callback.Invoke(data); }
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        // What a tap does: the click fires only when the button is active and interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveToggles().All(t => t == this) && IsActive()) return;
            m_IsOn = value;
            // A toggle joins its group only here, when it is turned on. Unity registers a toggle
            // with its group when the toggle is enabled. So a toggle serialized as on is not
            // switched off by its group until it has been set on once.
            if (value) { m_Group?.Register(this); m_Group?.NotifyToggleOn(this); }
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// The pointer button is not checked here. Unity's toggle, like the button above, reacts
        /// only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        public void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false; }
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t != null && t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] int m_NumberOfSteps;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float value
        {
            get { float v = m_Value; if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1); return v; }
            set => Set(value, true);
        }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(value);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Password = 7 }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_CharacterLimit;
        public Text textComponent;
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }
        void Set(string value, bool notify)
        {
            value = value ?? string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', value.Length) : value;
            if (notify) onValueChanged.Invoke(m_Text);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_Normalized = new Vector2(0, 1);

        public float horizontalNormalizedPosition { get => m_Normalized.x; set => Set(new Vector2(value, m_Normalized.y)); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => Set(new Vector2(m_Normalized.x, value)); }

        /// <summary>
        /// Stores the position as given, with no content to move. Unity derives the position from
        /// the content and viewport bounds, so reading it back there need not return what was set.
        /// </summary>
        void Set(Vector2 v)
        {
            if (m_Normalized == v) return;
            m_Normalized = v;
            if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(v.x);
            if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(v.y);
            onValueChanged.Invoke(v);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight = -1;
    }
}
