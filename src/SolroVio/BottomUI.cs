/*
 * Bottom menu bar. Its panel buttons open UI states through MainManager. The add-customer button
 * fills a progress image on each tap and adds customers each time a full cycle of ButtonClickCount
 * taps completes. The BossAppear and BossPkEnd events turn raycast blocking on the whole bar off
 * and back on. The handlers are stored in fields so that Release can remove the same delegate
 * instances it registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolroVio
{
    public class BottomUI : IUserInterface
    {
        private CanvasGroup canvasGroup;
        private GameObject addCustomerButton;
        private Image addCustomerAmountImage;

        private int index;
        /// <summary>
        /// Number of customers added per completed cycle when the player has IsHasAddTap.
        /// </summary>
        private const int adsAddCusCount = 3;

        private Action bossAppearAction;
        private Action bossPkEndAction;

        /// <summary>
        /// Taps per fill cycle. It must be positive, because zero makes the modulo in
        /// AddCustomerEvent throw.
        /// </summary>
        public int ButtonClickCount { get; set; }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BottomUI").gameObject;
            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();

            GameObject menu = rootUI.transform.Find("BG").gameObject;

            Button button = menu.transform.Find("Decorate").GetComponent<Button>();
            button.onClick.AddListener(()=>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eDecorateUI);
            });

            button = menu.transform.Find("Gallery").GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eGalleryUI);
            });

            button = menu.transform.Find("Clerk").GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eClerkUI);
            });

            button = menu.transform.Find("Personal").GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.ePersonalUI);
            });

            button = menu.transform.Find("Shop").GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eShopUI);
            });

            addCustomerButton = menu.transform.Find("AddCustomer").gameObject;

            button = addCustomerButton.transform.Find("Button").GetComponent<Button>();
            button.onClick.AddListener(AddCustomerEvent);

            addCustomerAmountImage = addCustomerButton.transform.Find("Value").GetComponent<Image>();

            bossAppearAction = () =>
            {
                EnableMenuButton(false);
            };
            bossPkEndAction = () =>
            {
                EnableMenuButton(true);
            };
            MonoInstance<MainManager>.GetInstance().observerEvent.BossAppear.Register(bossAppearAction);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Register(bossPkEndAction);

            ButtonClickCount = 20;
        }

        public void EnableMenuButton(bool enable)
        {
            // With blocksRaycasts off, the bar stays visible but none of its buttons receive
            // clicks.
            canvasGroup.blocksRaycasts = enable;
        }

        public override void Release()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.BossAppear.Remove(bossAppearAction);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Remove(bossPkEndAction);
        }

        public override void Update()
        {
            if (!IsVisible())
                return;
        }

        private void AddCustomerEvent()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE02");

            // With 20 taps per cycle, taps 1 to 19 fill the image from 0.05 to 0.95. The 20th tap
            // wraps index to 0, empties the image and adds customers.
            index = (index + 1) % ButtonClickCount;
            addCustomerAmountImage.fillAmount = (index) * (1 / (float)ButtonClickCount);

            // Resets the scale before the bounce tween (1.1 for 0.1s, then back), so rapid taps do
            // not compound the scale.
            addCustomerButton.transform.localScale = Vector3.one;
            addCustomerButton.transform.DOScale(Vector3.one * 1.1f, 0.1f).onComplete = ()=>
            {
                addCustomerButton.transform.DOScale(Vector3.one, 0.1f);
            };

            if (index == 0)
            {
                CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
                // Each add is checked against the online maximum, so with IsHasAddTap fewer than
                // three are added when the cap is near.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAddTap)
                {
                    for (int i = 0; i < adsAddCusCount; i++)
                    {
                        if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                            customerSystem.AddRandomIDCustomer();
                    }
                }
                else
                {
                    if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                        customerSystem.AddRandomIDCustomer();
                }
            } 
        }

        public void SetActiveAddCustomerButton(bool active)
        {
            addCustomerButton.SetActive(active);
        }
    }
}
