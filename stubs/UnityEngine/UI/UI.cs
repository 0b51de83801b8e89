// Stand-in for the Unity engine's UI components (UnityEngine.UI), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Color m_Color = Color.white;
        Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        // As Unity: without a material of its own, a graphic shows the shared default UI material.
        public virtual Material material { get => m_Material ?? (defaultMaterial ??= new Material()); set => m_Material = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        // As Unity's Press: an inactive or non-interactable button ignores the submit.
        public virtual void OnSubmit(BaseEventData eventData) { if (isActiveAndEnabled && interactable) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_MinValue, m_MaxValue = 1, m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }
        void Set(float input)
        {
            // Unlike Unity's Slider, whose wholeNumbers setting can round the clamped value, this
            // stub never rounds. With minValue 0 and maxValue 1, an input of 1.7 is stored as 1
            // and raises onValueChanged once.
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_Value;
        ScrollEvent m_OnValueChanged = new ScrollEvent();
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; m_OnValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// A plain stored number in this stub. In Unity the value is worked out from the content
        /// and viewport bounds, and setting it scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        string m_Text = "";
        bool m_AllowInput;
        Graphic m_Placeholder;
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        public ContentType contentType { get; set; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        // The missing scene's input fields have a placeholder child; a blank one gets it when first asked for.
        public Graphic placeholder
        {
            get { if (m_Placeholder == null && go != null && go.isBlank) m_Placeholder = transform.Find("Placeholder").GetComponent<Text>(); return m_Placeholder; }
            set => m_Placeholder = value;
        }

        /// <summary>As Unity (single line): tabs, new lines and the characters that the content type does not allow are
        /// dropped, then onValueChanged runs.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                string result = "";
                foreach (char c in value ?? "") if (c != '\0' && c != '\n' && c != '\t' && Valid(result, c)) result += c;
                m_Text = result;
                m_OnValueChanged.Invoke(result);
            }
        }

        bool Valid(string text, char c)
        {
            bool digit = c >= '0' && c <= '9', sign = c == '-' && text.Length == 0;
            switch (contentType)
            {
                case ContentType.IntegerNumber: case ContentType.Pin: return digit || sign;
                case ContentType.DecimalNumber: return digit || sign || c == '.' && !text.Contains('.');
                case ContentType.Alphanumeric: return digit || c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
                // Name and EmailAddress fall through to here and keep every character. Unity's
                // Name validation changes letter case, and its EmailAddress validation drops
                // characters that an address cannot hold.
                default: return true;
            }
        }

        // Selecting starts editing; deselecting ends it and raises onEndEdit, as Unity does.
        public override void OnSelect(BaseEventData eventData) { if (isActiveAndEnabled && interactable) m_AllowInput = true; }
        public override void OnDeselect(BaseEventData eventData)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (interactable) m_OnEndEdit.Invoke(m_Text);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        Text m_CaptionText;
        int m_Value;
        List<OptionData> m_Options = new List<OptionData>();
        DropdownEvent m_OnValueChanged = new DropdownEvent();
        public List<OptionData> options => m_Options;
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        // The missing scene's dropdowns have a label child; a blank one gets it when first asked for.
        public Text captionText
        {
            get { if (m_CaptionText == null && go != null && go.isBlank) m_CaptionText = transform.Find("Label").GetComponent<Text>(); return m_CaptionText; }
        }
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }
        public void AddOptions(List<string> texts) { m_Options.AddRange(texts.Select(t => new OptionData(t))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    /// <summary>
    /// Empty in this stub. Unity's layout groups size and place their child objects, but here
    /// children keep whatever pose the code gives them.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour { }
    public class HorizontalLayoutGroup : LayoutGroup { }
}
