// Stand-in for UnityEngine.UI (uGUI): Graphic, Image, Text, the Selectables (Button, Toggle with ToggleGroup,
// Slider, Dropdown, InputField) with their value events and Unity's interactable gating (the control's own flag
// and every parent CanvasGroup), ScrollRect and the layout groups' values. Nothing is drawn: a graphic keeps its
// colour, sprite, text and the alpha of its CanvasRenderer.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal Material m_Material;
        [SerializeField] internal bool m_RaycastTarget = true;
        Coroutine alphaFade, colorFade;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        /// <summary>
        /// This does nothing here, while in Unity it marks the graphic's mesh for rebuild at the
        /// next canvas update, and Unity's color setter calls it on a change.
        /// </summary>
        public virtual void SetVerticesDirty() { }

        /// <summary>Tweens the CanvasRenderer's alpha; on an inactive object the end value is set at once, as in Unity.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (alphaFade != null) StopCoroutine(alphaFade);
            CanvasRenderer r = canvasRenderer;
            float from = r.GetAlpha();
            alphaFade = Tween(duration, t => r.SetAlpha(Mathf.Lerp(from, alpha, t)));
        }

        /// <summary>Tweens the CanvasRenderer's colour, kept here as the colour multiplier's alpha-free part.</summary>
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (colorFade != null) StopCoroutine(colorFade);
            Color from = renderColor;
            colorFade = Tween(duration, t =>
            {
                Color c = Color.Lerp(from, target, t);
                renderColor = useAlpha ? c : new Color(c.r, c.g, c.b, from.a);
            });
        }

        /// <summary>The tint CrossFadeColor applies on top of color.</summary>
        public Color renderColor = Color.white;

        Coroutine Tween(float duration, Action<float> apply)
        {
            if (duration <= 0f || !gameObject.activeInHierarchy) { apply(1f); return null; }
            return StartCoroutine(Run(duration, apply));
        }

        static IEnumerator Run(float duration, Action<float> apply)
        {
            // The ignoreTimeScale argument is ignored and each step uses the scaled
            // Time.deltaTime, whereas Unity steps with unscaled time when it is true.
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                apply(elapsed / duration);
                yield return null;
            }
            apply(1f);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] internal Sprite m_Sprite;
        public Type type;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>The rect takes the sprite's size in pixels.</summary>
        public void SetNativeSize()
        {
            // Unity divides the sprite size by the image's pixels-per-unit ratio and first sets
            // anchorMax to anchorMin, while here the rect takes the raw pixel size and the anchors
            // stay as they are.
            if (m_Sprite != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    [Serializable]
    public struct ColorBlock
    {
        /// <summary>
        /// Only the normal colour exists here, while Unity's block also holds highlighted, pressed
        /// and disabled colours, a multiplier and a fade duration, and no transition here uses any
        /// colour.
        /// </summary>
        public Color normalColor;

        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] internal bool m_Interactable = true;
        [SerializeField] internal ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] internal Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        /// <summary>Its own flag and every CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // This walk does not stop at a CanvasGroup that has ignoreParentGroups set, as Unity's
            // does.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
                if (other != toggle) other.isOn = false;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] internal bool m_IsOn;
        [SerializeField] internal ToggleGroup m_Group;
        [SerializeField] internal ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
            }
        }

        void Awake() { group = m_Group; }

        /// <summary>A toggle in a group stays on when it is the group's one on toggle.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group != null && !m_Group.toggles.Exists(t => t != this && t.m_IsOn) && m_Group.toggles.Contains(this))
                    return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Toggle reacts only to the left button, but here any pointer button flips it.
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] internal float m_MinValue;
        [SerializeField] internal float m_MaxValue = 1f;
        [SerializeField] internal float m_Value;
        [SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>
        /// Setting a bound only stores it here, while Unity also re-clamps the current value and
        /// raises onValueChanged if the value moves.
        /// </summary>
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] internal List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] internal int m_Value;
        [SerializeField] internal DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = m_Options.Count > 0 ? Mathf.Clamp(value, 0, m_Options.Count - 1) : 0;
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] internal string m_Text = "";
        [SerializeField] internal OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] internal SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>
        /// Nothing here ever invokes onEndEdit, while Unity raises it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] internal RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
    }
}
