/*
 * Steps an Image through a sprite array, showing the next frame each time 0.2 seconds of time has
 * built up.
 */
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
            // 圖鑑的圖示在選到客人前還沒有圖
            if (sprites == null)
                return;

            if (image == null)
                image = GetComponent<Image>();

            timer += Time.deltaTime;
            if (timer < FRAME_TIME)
                return;

            // Subtracting instead of zeroing keeps the leftover time, so a timer at 0.25 keeps
            // 0.05 toward the next frame.
            timer -= FRAME_TIME;
            // 換了較短的圖組時也不會超出範圍
            index = (index + 1) % sprites.Length;
            image.sprite = sprites[index];
        }
    }
}
