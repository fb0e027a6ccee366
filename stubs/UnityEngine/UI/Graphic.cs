// Stands in for UnityEngine.UI's Graphic, MaskableGraphic, Text and Image (values only; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }

    public partial class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
