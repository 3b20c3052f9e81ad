// Stand-in of Unity's UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage): they hold their values; a Text writes its new texts to the console when Engine.ShowScreen is on.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static bool ShowScreen { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;

        // A graphic takes a pointer when it is on and no raycast filter on it or its parents refuses the point.
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var f in t.GetComponents<ICanvasRaycastFilter>())
                    if ((!(f is Behaviour b) || b.enabled) && !f.IsRaycastLocationValid(sp, eventCamera)) return false;
            return true;
        }

        protected virtual void OnPopulateMesh(Mesh m) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [NonSerialized] string shown;

        public virtual string text { get => m_Text; set { m_Text = value ?? ""; Show(); } }

        void OnEnable() => Show();

        // The screen: each new text of a shown Text, once; a shown text cleared shows empty.
        void Show()
        {
            if (!Engine.ShowScreen || m_Text == (shown ?? "") || !isActiveAndEnabled) return;
            shown = m_Text;
            Console.WriteLine("[screen] " + name + ": " + m_Text);
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite == null ? m_Sprite : m_OverrideSprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
