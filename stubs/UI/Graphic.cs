// Stand-in for Unity's uGUI graphics (UnityEngine.UI.Graphic, Text, Image): plain data, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color graphicColor = Color.white;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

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
        private string textValue = string.Empty;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;

        // Size of the sprite; blank placeholders count as 100 x 100.
        public override void SetNativeSize()
        {
            if (!sprite)
            {
                return;
            }
            float w = sprite.rect.width;
            float h = sprite.rect.height;
            if (w <= 0 || h <= 0)
            {
                w = 100f;
                h = 100f;
            }
            rectTransform.sizeDelta = new Vector2(w, h);
        }
    }
}
