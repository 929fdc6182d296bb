/*
 * Runs the tutorial's bottom menu and its add-customer button. Each click on the button moves a
 * counter that wraps at ButtonClickCount, redraws a fill image and plays a short scale bounce.
 * When the counter wraps to zero, it adds one customer, or three if the player's IsHasAddTap flag
 * is set, and each add happens only while the customer count is below ClickObjectUI's online
 * maximum. Initialize must run before anything else, because it finds every object and registers
 * the BossAppear and BossPkEnd handlers that block and restore clicks on the menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class BottomUI : IUserInterface
    {
        private CanvasGroup canvasGroup;
        private GameObject addCustomerButton;
        private Image addCustomerAmountImage;
        /// <summary>
        /// Sets how many clicks make one batch; Initialize sets it to 20. It must stay above zero,
        /// because AddCustomerEvent takes a remainder by it and divides by it.
        /// </summary>
        public int ButtonClickCount { get; set; }
        /// <summary>
        /// Counts the clicks since the last batch and stays in the range 0 to ButtonClickCount - 1.
        /// </summary>
        private int index;
        /// <summary>
        /// Sets how many add attempts one batch makes when IsHasAddTap is set.
        /// </summary>
        private const int adsAddCusCount = 3;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BottomUI").gameObject;
            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();
            GameObject menu = rootUI.transform.Find("BG").gameObject;
            // The add-customer button is found through the parent because it sits beside BottomUI
            // rather than inside it.
            addCustomerButton = rootUI.transform.parent.Find("AddCustomer").gameObject;
            addCustomerAmountImage = addCustomerButton.transform.Find("Value").GetComponent<Image>();
            Button button = addCustomerButton.transform.Find("Button").GetComponent<Button>();
            button.onClick.AddListener(AddCustomerEvent);
            // While a boss is present, the bottom menu ignores clicks, and it takes them again
            // when the boss fight ends.
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossAppear.Register(
                () => EnableMenuButton(false));
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Register(
                () => EnableMenuButton(true));
            ButtonClickCount = 20;
        }
        public void EnableMenuButton(bool enable)
        {
            // Turning off blocksRaycasts lets pointer hits pass through the whole group without
            // hiding it.
            canvasGroup.blocksRaycasts = enable;
        }
        public override void Release() { }

        public override void Update()
        {
            if(IsVisible() == false)
            {
                return;
            }
        }
        void AddCustomerEvent()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // With 20 clicks per batch, clicks 1 to 19 set index to 1 to 19 and the fill runs from
            // 0.05 to 0.95. The 20th click wraps index to 0, which empties the fill and triggers
            // the batch below.
            index = (index + 1) % ButtonClickCount;
            addCustomerAmountImage.fillAmount = index * (1F / ButtonClickCount);
            // The scale is reset first, so each click's bounce starts from normal size even if an
            // earlier tween is still running.
            addCustomerButton.transform.localScale = Vector3.one;
            // The button grows to 1.1 over 0.1 s and, when that finishes, shrinks back to 1 over
            // another 0.1 s.
            addCustomerButton.transform.DOScale(Vector3.one * 1.1F, 0.1F).onComplete = () =>
            {
                addCustomerButton.transform.DOScale(Vector3.one, 0.1F);
            };
            //增加次數完畢後
            if (index == 0)
            {
                CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAddTap)
                {
                    // Each attempt checks the limit again, so with 9 of 10 customers present only
                    // one is added.
                    for (int i = 0; i < adsAddCusCount; i++)
                    {
                        if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                        {
                            customerSystem.AddRandomIDCustomer();
                        }
                    }
                    // Returning here keeps the single-customer add below from also running.
                    return;
                }

                if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                {
                    customerSystem.AddRandomIDCustomer();
                }
            }
        }
        public void SetActiveAddCustomerButton(bool active)
        {
            addCustomerButton.SetActive(active);
        }

        public void InitializeClerkButton()
        {
            // The button is looked up by path on every call, so rootUI must already have been set
            // by Initialize.
            Button button = rootUI.transform.Find("BG/Clerk").GetComponent<Button>();
            button.interactable = true;
            button.onClick.AddListener(() => {
                MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eClerkUI); });
        }

        public void UninteractClerkButton()
        {
            Button button = rootUI.transform.Find("BG/Clerk").GetComponent<Button>();
            button.interactable = false;
        }
    }
}
