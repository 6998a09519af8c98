// Stand-in for the Unity engine API: UnityEngine.UI graphics (Image, RawImage, Text) as plain state; nothing is drawn.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        // Fades what is drawn; nothing is drawn here.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    // Text keeps its string; its measures assume glyphs half the font size wide and lines 1.15 times its height.
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }

        float GlyphWidth => m_FontSize * 0.5f;

        public float preferredWidth => m_Text.Split('\n').Max(l => l.Length) * GlyphWidth;

        /// <summary>
        /// A new generator is built on every read, with only lineCount estimated from the rect's
        /// width. Unity's cached generator keeps the lines, characters and sizes from its last
        /// layout.
        /// </summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = width > 0f ? Math.Max(1, (int)(width / GlyphWidth)) : int.MaxValue;
                return new TextGenerator { lineCount = m_Text.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine)) };
            }
        }
    }

    public class TextGenerator
    {
        public int lineCount { get; internal set; }
    }
}
