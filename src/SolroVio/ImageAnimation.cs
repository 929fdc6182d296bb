using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// UI Image 的逐格動畫：每 0.2 秒換下一張
    /// </summary>
    public class ImageAnimation : MonoBehaviour
    {
        private const float FRAME_TIME = 0.2f;

        public Sprite[] sprites;

        private Image image;
        private float timer;
        private int index;

        private void Update()
        {
            if (sprites == null || sprites.Length == 0)
                return;

            if (image == null)
                image = GetComponent<Image>();
            if (image == null)
                return;

            timer += Time.deltaTime;
            if (timer < FRAME_TIME)
                return;

            timer -= FRAME_TIME;
            // 換了較短的圖組時也不會超出範圍
            index = (index + 1) % sprites.Length;
            image.sprite = sprites[index];
        }
    }
}
