using System;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 場景管理者的基底 : 畫布, BGM, 簡單對話框, 每幀更新 Core
    /// </summary>
    public class GameSceneManager<T> : MonoInstance<T> where T : MonoBehaviour
    {
        [HeaderAttribute("UI Canvas元件")]
        [SerializeField]
        protected GameObject uiCanvasControl;

        [HeaderAttribute("背景音樂")]
        [SerializeField]
        protected string bgm;

        // MainManager 與 TutorialManager 自己有 Update, 所以在 LateUpdate 更新系統
        protected virtual void LateUpdate()
        {
            Core.SystemUpdate();
        }

        protected override void OnDestroy()
        {
            // 清空註冊, 讓下一個場景乾淨開始 (面板的 Release 仍要讀到這個管理者)
            Core.RemoveAllUI();
            Core.RemoveAllSystem();
            base.OnDestroy();
        }

        public void OpenDialog1Msg(string msg)
        {
            GameManager.GetInstance().OpenDialog1Button(msg, null);
        }

        public void OpenDialog2Msg(string msg, Action onYes)
        {
            GameManager.GetInstance().OpenDialog2Button(msg, onYes, null);
        }
    }
}
