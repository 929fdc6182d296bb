/*
 * UI panels built on this base wrap a root GameObject, record whether it is shown, and switch
 * interactivity through a CanvasGroup that is found or added on first use. Show and Hide can fade
 * with DOTween, and Show can also slide the panel up. Every member that touches the panel
 * dereferences rootUI, so Initialize must set it first. LoadingUI shows and hides itself in
 * response to the TutorialManager's load events.
 */
using UnityEngine.Events;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public abstract class IUserInterface
    {
        protected GameObject rootUI;

        private CanvasGroup canvasGroup;

        /// <summary>
        /// Starts true before any Show. A faded Hide clears it only when the fade completes, so it
        /// stays true while the panel is fading out.
        /// </summary>
        bool active = true;


        float fadeDuration = 0.5f;

        /// <summary>
        /// The slide-in starts 150 units below the resting position and ends at y = 0.
        /// </summary>
        private Vector2 fadeInStartPosition = new Vector2(0, -150);

        private Button bgButton;

        public virtual void Initialize(GameObject setRootUI)
        {
            rootUI = setRootUI;
        }

        public bool IsInteractable()
        {
            CanvasGroup canvasGroup = GetCanvasGroup();
            return canvasGroup.interactable;
        }

        public void EnableInteractable(bool enable)
        {
            CanvasGroup canvasGroup = GetCanvasGroup();
            canvasGroup.interactable = enable;
        }

        /// <summary>
        /// Returns the cached group, then an existing component on rootUI, and adds a new
        /// CanvasGroup only when neither is found.
        /// </summary>
        private CanvasGroup GetCanvasGroup()
        {
            if (canvasGroup != null)
            {
                return canvasGroup;
            }

            canvasGroup = rootUI.GetComponent<CanvasGroup>();
            if (canvasGroup)
            {
                return canvasGroup;
            }

            canvasGroup = rootUI.AddComponent<CanvasGroup>();
            return canvasGroup;

        }

        //是不是正被使用著
        public bool IsVisible()
        {
            return active;
        }

        public virtual void Show(bool FadeIn = false, bool moveUp = false)
        {

            ShowUIEvent();

            CanvasGroup cGroup = GetCanvasGroup();
            cGroup.interactable = true;

            if (FadeIn)
            {
                cGroup.alpha = 0;
                // The same duration, 0.5 seconds, is used for both the fade and the slide.
                cGroup.DOFade(1.0f, fadeDuration);

            }
            else
            {
                cGroup.alpha = 1.0f;
            }

            if (moveUp)
            {
                cGroup.transform.localPosition = fadeInStartPosition;
                cGroup.transform.DOLocalMoveY(0f, fadeDuration).SetEase(Ease.OutExpo);
            }
            else
            {
                // Without the slide, the position is reset to zero, so a panel interrupted
                // mid-slide is not left offset.
                cGroup.transform.localPosition = Vector2.zero;
            }
        }
        private void ShowUIEvent()
        {
            rootUI.SetActive(true);            
            active = true;

        }
        public virtual void Hide(bool FadeOut = false)
        {
            CanvasGroup cGroup = GetCanvasGroup();
            // Input is disabled immediately, so clicks are ignored while a fade-out is still
            // running.
            cGroup.interactable = false;

            if (FadeOut)
            {
                cGroup.alpha = 1;
                // The root is deactivated, and active cleared, only in the tween's completion
                // callback.
                cGroup.DOFade(0, fadeDuration).OnComplete(HideUIEvent);
            }
            else
            {
                HideUIEvent();
            }
        }
        private void HideUIEvent()
        {
            rootUI.SetActive(false);
            active = false;
        }

        protected void SetBGCloseButton()
        {
            GameObject go = rootUI.transform.Find("BG").gameObject;
            if (!go) return;
            // SetBGCloseButtonInteractable only has an effect after this stores the BG button.
            bgButton = go.GetComponent<Button>();
            if (!bgButton) return;
            bgButton.onClick.AddListener(CloseCurrentUI);
        }

        protected void SetBGCloseButtonInteractable(bool interactable)
        {
            if (bgButton)
            {
                bgButton.interactable = interactable;
            }
        }

        /// <summary>
        /// Clicking the background plays a sound, opens the character UI, and then hides this panel
        /// without a fade.
        /// </summary>
        private void CloseCurrentUI()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eCharacterUI);
            Hide();
        }

        public virtual void Release()
        {

        }

        public virtual void Update()
        {
        }
    }

    public class LoadingUI : IUserInterface
    {
        public override void Initialize(GameObject canvas)
        {
            // Base Initialize is not called; rootUI is the LoadingUI child, and the panel starts
            // hidden until the load-show event fires.
            rootUI = canvas.transform.Find("LoadingUI").gameObject;

            MonoInstance<TutorialManager>.GetInstance().observerEvent.LoadUIShow.Register(ShowUI);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.LoadUIHide.Register(HideUI);
            Hide();
        }
        public override void Release()
        {

        }
        private void ShowUI()
        {
            Show(false, false);
        }

        private void HideUI()
        {
            Hide();
        }

    }





}
