// Stand-in for Unity's uGUI graphics (UnityEngine.UI.Graphic, Text, Image): plain data, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        // Every transform is a RectTransform in this stand-in.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public bool raycastTarget = true;

        public virtual void SetNativeSize()
        {
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;

        // Size of the sprite (blank placeholders are 100 x 100).
        public override void SetNativeSize()
        {
            if (sprite)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }
}
