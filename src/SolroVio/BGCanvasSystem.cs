/*
 * Shows the current decoration's background sprite on the main scene's background canvas.
 * Initialize finds the "BG" child Image once and shows the saved decoration. SetDectorationSprite
 * swaps the sprite by reading the LayoutPreset's path and asking MainManager's Factory for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// 背景Canvas：顯示目前裝潢的背景圖 (只在主場景使用)
    /// </summary>
    public class BGCanvasSystem : IGameSystem
    {
        private Image bgImage;

        public void Initialize()
        {
            // Initialize must run after MainManager has its background canvas, because the Image
            // is looked up only here.
            bgImage = MonoInstance<MainManager>.GetInstance().BgCanvasControl.transform.Find("BG").GetComponent<Image>();
            SetDectorationSprite(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID);
        }

        public void Release()
        {
        }

        /// <summary>
        /// 換成指定裝潢 (LayoutPreset ID) 的背景
        /// </summary>
        public void SetDectorationSprite(int decorationID)
        {
            string path = Preset<LayoutPreset>.Find(decorationID).path;
            bgImage.sprite = MonoInstance<MainManager>.GetInstance().Factory.GetDecorationSprite(path);
        }
    }
}
