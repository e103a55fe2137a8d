// Stand-in for the Unity engine: UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text).
// The components keep their state (color, sprite, fillAmount, text ...) and nothing is drawn.
// Text.preferredWidth/Height are a rough estimate from the character count and the font size.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        protected Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public virtual Material defaultMaterial => null;
        public virtual Texture mainTexture => null;
        /// <summary>
        /// Always -1 here; in Unity, -1 marks a graphic the canvas has not yet processed, and a
        /// drawn one gets its draw order.
        /// </summary>
        public int depth => -1;

        public RectTransform rectTransform
        {
            get
            {
                var rt = transform as RectTransform;
                return rt != null ? rt : GetComponent<RectTransform>();
            }
        }
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        // Fades act on the (undrawn) canvas renderer in Unity, not on color, so they change no state here.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get; set; } = Type.Simple;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        /// <summary>
        /// With no sprite this gives null; Unity falls back to the material's texture or a white
        /// texture.
        /// </summary>
        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;
        /// <summary>
        /// Always false here; Unity reports whether the shown sprite has a nonzero border.
        /// </summary>
        public bool hasBorder => false;

        // Sizes the rect to the sprite's pixel size, as Unity does with a reference pixels-per-unit of 100.
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            var rt = rectTransform;
            if (s == null || rt == null) return;
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;   // Unity stores null as ""
        }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool alignByGeometry { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public float lineSpacing { get; set; } = 1f;
        /// <summary>
        /// Fixed at 1; Unity gives 1 only without a canvas and otherwise derives it from the canvas
        /// scale factor.
        /// </summary>
        public float pixelsPerUnit => 1f;

        // Estimate only: half the font size per character of the longest line; font size per line.
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
        public virtual float preferredHeight => (m_Text.Split('\n').Length) * fontSize * lineSpacing;
    }
}
