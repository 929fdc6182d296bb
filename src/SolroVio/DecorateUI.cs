/*
 * Shows one decoration layout at a time and lets the player browse, buy and apply it. The
 * selection is a zero-based index into the LayoutPreset table and the DecorationData save list,
 * while preset IDs and NowDecorationID are one-based, so ID = index + 1 throughout.
 * ChangeCurrentState rebuilds the whole panel from that index and the saved ownership. Buying and
 * applying go through the PurchaseDecoration and ChanegeDecoration events registered in
 * Initialize, and a successful purchase offers to raise ChanegeDecoration straight away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CompleteProject;
using UnityEngine.Events;

namespace SolroVio
{
    public class DecorateUI : IUserInterface
    {
        int currentSelectionIndex = 0;
        LayoutPreset currentPreset;
        Button buttonLeft, buttonRight, buttonApply;

        Text name, introduction, effect, price;
        Image preview;
        Button lockMask;
        PageTurning pageTurning;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("DecorateUI").gameObject;

            pageTurning = rootUI.transform.Find("UIGroup").GetComponent<PageTurning>();
            buttonApply = rootUI.transform.Find("UIGroup/BuyBtn").GetComponent<Button>();
            price = buttonApply.transform.GetChild(0).GetComponent<Text>();

            buttonLeft = rootUI.transform.Find("UIGroup/LeftBtn").GetComponent<Button>();
            buttonRight = rootUI.transform.Find("UIGroup/RightBtn").GetComponent<Button>();
            name = rootUI.transform.Find("UIGroup/NameBG/NameText").GetComponent<Text>();
            introduction = rootUI.transform.Find("UIGroup/IntroductionText").GetComponent<Text>();
            effect = rootUI.transform.Find("UIGroup/EffectText").GetComponent<Text>();
            preview = rootUI.transform.Find("UIGroup/PreviewBG/Preview").GetComponent<Image>();
            lockMask = preview.transform.Find("LockMask").GetComponent<Button>();

            MainManager mainManager = MonoInstance<MainManager>.GetInstance();
            // Decoration 1 is marked owned on every Initialize, so the first layout can always be
            // applied.
            MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[0].IsHas = true;
            // Starts on the layout currently applied, converting its one-based ID to an index.
            currentSelectionIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID - 1;

            buttonLeft.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Adding Length - 1 instead of subtracting 1 keeps the operand non-negative,
                // because C# % keeps the sign of its left side. With 5 layouts, index 0 becomes (0
                // + 4) % 5 = 4.
                currentSelectionIndex = (currentSelectionIndex + Preset<LayoutPreset>.Length - 1) % Preset<LayoutPreset>.Length;
                ChangeCurrentState();
            });
            buttonRight.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Wraps past the end; with 5 layouts, index 4 becomes 0.
                currentSelectionIndex = (currentSelectionIndex + 1) % Preset<LayoutPreset>.Length;
                ChangeCurrentState();
            });

            // Applies the selected layout inside LoadUI.LoadingAction. It saves the one-based ID,
            // switches the background, refreshes both customer preset sets and then redraws, which
            // hides the apply button for the layout that is now current.
            mainManager.observerEvent.ChanegeDecoration.Register(() => {
                MonoInstance<GameManager>.GetInstance().LoadUI.LoadingAction(() => {
                    int currentID = currentSelectionIndex + 1;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID = currentID;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();
                    Core.GetSystem<BGCanvasSystem>().SetDectorationSprite(currentID);
                    Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
                    Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
                    ChangeCurrentState();
                }, 1f);
            });

            // Works on currentPreset as set by the last ChangeCurrentState. With too little money
            // it shows a one-button notice and stops; otherwise a confirm dialog shows the price.
            mainManager.observerEvent.PurchaseDecoration.Register(() =>
            {
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money < currentPreset.money)
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(5).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }

                string dialogue = string.Format(Preset<SystemPreset>.Find(28).text, currentPreset.money.ToString());
                MonoInstance<GameManager>.GetInstance().OpenDialog2Button(dialogue, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");

                    // On confirm, the price is subtracted and saved, and then ownership is saved.
                    // DecorationData is indexed by ID - 1, the same as the browse index.
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-currentPreset.money);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();

                    int dataIndex = currentPreset.ID - 1;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[dataIndex].IsHas = true;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[dataIndex].Save();

                    // Ownership can count toward achievements, so they are checked again before
                    // the panel is redrawn in its owned state.
                    Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

                    ChangeCurrentState();

                    // Offers to apply the new layout at once; accepting goes through the same
                    // ChanegeDecoration path as the apply button.
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<SystemPreset>.Find(7).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        mainManager.observerEvent.ChanegeDecoration.Notify();
                    }, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                }, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            });

            // Page swipes reuse the button handlers, so they play the same sound and wrap the same
            // way.
            pageTurning.AddListenerTurnLeft(buttonLeft.onClick.Invoke);
            pageTurning.AddListenerTurnRight(buttonRight.onClick.Invoke);

            SetBGCloseButton();

            Hide(false);
        }

        public override void Update()
        {
            if (!IsVisible())
            {
                return;
            }
        }

        /// <summary>
        /// Redraws after base.Show so the panel matches the save each time it opens.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            ChangeCurrentState();
        }

        /// <summary>
        /// Rebuilds the texts, preview and both click handlers for the selected layout. Old
        /// listeners are removed first because this runs on every browse, purchase and apply;
        /// without that, each click would stack one more dialog.
        /// </summary>
        private void ChangeCurrentState()
        {
            int presetID = currentSelectionIndex + 1;
            currentPreset = Preset<LayoutPreset>.Find(presetID);
            bool isHas = MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData[currentSelectionIndex].IsHas;
            MainManager mainManager = MonoInstance<MainManager>.GetInstance();
            preview.sprite = mainManager.Factory.GetDecorationSprite(currentPreset.path);
            name.text = currentPreset.name;
            introduction.text = currentPreset.introduction;
            effect.text = String.IsNullOrEmpty(currentPreset.effect) ? String.Empty : currentPreset.effect;
            buttonApply.onClick.RemoveAllListeners();
            lockMask.onClick.RemoveAllListeners();
            if (isHas)
            {
                lockMask.gameObject.SetActive(false);
                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<SystemPreset>.Find(7).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        mainManager.observerEvent.ChanegeDecoration.Notify();
                    }, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                });
                // Owned layouts show text 26 instead of a price, and the apply button is hidden
                // when this layout is the one applied.
                price.text = Preset<SystemPreset>.Find(26).text;
                bool isCurrent = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID == presetID;
                buttonApply.gameObject.SetActive(!isCurrent);
            }
            else
            {
                // An unowned layout is buyable only when all five conditions hold. Otherwise the
                // lock mask covers the preview and the buy button is hidden, so the mask's
                // explanation is the only click left.
                bool isPlayerLevel = mainManager.Factory.GetDecorationCondition_PlayerLevel(currentPreset.playerLevel);
                bool isPhysical = mainManager.Factory.GetDecorationCondition_Physical(currentPreset.physical);
                bool isEloquence = mainManager.Factory.GetDecorationCondition_Eloquence(currentPreset.eloquence);
                bool isExcuse = mainManager.Factory.GetDecorationCondition_Excuse(currentPreset.excuse);
                bool isClickCount = mainManager.Factory.GetDecorationCondition_ClickCount(currentPreset.clickCount);
                bool isBuyable = isPlayerLevel && isPhysical && isEloquence && isExcuse && isClickCount;
                lockMask.gameObject.SetActive(!isBuyable);
                if (!isBuyable)
                {
                    lockMask.onClick.AddListener(() =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        LockMaskDialogue();
                    });
                }

                buttonApply.onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    mainManager.observerEvent.PurchaseDecoration.Notify();
                });
                price.text = "$" + currentPreset.money.ToString();
                buttonApply.gameObject.SetActive(isBuyable);
            }
        }

        /// <summary>
        /// Formats text 73 with the required level and the player's current level only; the other
        /// four conditions are not reported.
        /// </summary>
        private void LockMaskDialogue()
        {
            int PlayerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            string dialogue = String.Format(Preset<SystemPreset>.Find(73).text, currentPreset.playerLevel.ToString(), PlayerLevel.ToString());
            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(dialogue, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
            });
        }
    }
}
