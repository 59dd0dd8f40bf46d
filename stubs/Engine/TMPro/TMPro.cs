// Stand-in for TextMesh Pro: text and input components holding their values and raising their events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Keeps text and input values in plain fields and raises input events straight from the
    /// setters, with no font layout or rendering.
    /// </summary>
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Center = 514, Left = 513, Right = 516 }

    public struct TMP_LinkInfo
    {
        public string linkId;
        public string GetLinkID() { return linkId; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public float fontSize = 36f;
        public TextAlignmentOptions alignment;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
        /// <summary>
        /// This is estimated from length, not measured from laid-out glyphs as in TextMesh Pro: 10
        /// characters at size 36 give 180.
        /// </summary>
        public float preferredWidth { get { return m_text.Length * fontSize * 0.5f; } }
        public float preferredHeight { get { return fontSize * 1.2f; } }

        /// <summary>
        /// Each read gives a new empty info here, so linkInfo is always empty; TextMesh Pro fills
        /// it from the parsed text.
        /// </summary>
        public TMP_TextInfo textInfo { get { return new TMP_TextInfo(); } }
        public void SetText(string value) { text = value; }

    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>No pointer lands on rendered text here: no link is hit.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return -1; }
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        public ContentType contentType;
        public int characterLimit;
        public TMP_Text textComponent;
        [NonSerialized] public Graphic placeholder;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>The device stand-in's typing: the text is set, then the edit ends.</summary>
        public void EndEdit()
        {
            isFocused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        public void ActivateInputField() { isFocused = true; onSelect.Invoke(m_Text); }
        public void DeactivateInputField() { isFocused = false; }
    }
}
