// Stand-in of Unity's UI controls (Selectable, Button, Toggle, Slider, InputField, ScrollRect, layout groups, CanvasScaler): values and events, nothing drawn or laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Image m_Image;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        // A scene's control draws with an Image on its own object; one is added if the scene left it out.
        public Image image
        {
            get { if (m_Image == null) m_Image = GetComponent<Image>() ?? gameObject.AddComponent<Image>(); return m_Image; }
            set => m_Image = value;
        }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;

        public string text
        {
            get => m_Text;
            set { m_Text = value ?? ""; if (m_TextComponent != null) m_TextComponent.text = m_Text; }
        }
        // Focused while it is the event system's selection (Select or a tap).
        public bool isFocused => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
        // The Text showing what is typed; a child "Text" is made if the scene left it out.
        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                {
                    var go = new GameObject("Text");
                    go.transform.SetParent(transform, false);
                    m_TextComponent = go.AddComponent<Text>();
                    m_TextComponent.text = m_Text;
                }
                return m_TextComponent;
            }
            set => m_TextComponent = value;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        // The scrolled panel; a child "Content" is made if the scene left it out.
        public RectTransform content
        {
            get
            {
                if (m_Content == null)
                {
                    var go = new GameObject("Content");
                    go.transform.SetParent(transform, false);
                    m_Content = (RectTransform)go.transform;
                }
                return m_Content;
            }
            set => m_Content = value;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
