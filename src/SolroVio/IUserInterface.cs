/*
 * A base for main-scene panels that wires the panel's BG child as a close button. Pressing it
 * plays a sound, opens the character UI through MainManager and then hides this panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// 主場景的UI基底 : 只把 "BG" 關閉按鈕接到 MainManager
    /// </summary>
    public abstract class IUserInterface : Tutorial.IUserInterface
    {
        private Button bgButton;

        /// <summary>
        /// This hides the tutorial version with new, so it must be called through this type. It
        /// must run before SetBGCloseButtonInteractable, because bgButton is null until then.
        /// </summary>
        protected new void SetBGCloseButton()
        {
            bgButton = rootUI.transform.Find("BG").GetComponent<Button>();
            bgButton.onClick.AddListener(CloseCurrentUI);
        }

        protected new void SetBGCloseButtonInteractable(bool interactable)
        {
            bgButton.interactable = interactable;
        }

        /// <summary>
        /// 關閉後回到角色畫面
        /// </summary>
        private void CloseCurrentUI()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
            Hide();
        }
    }
}
