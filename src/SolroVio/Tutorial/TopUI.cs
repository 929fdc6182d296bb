/*
 * Drives the tutorial's top bar: money, level and experience, cat money, lottery tickets, the ad
 * button, the achievement mark, and a dimming mask. Initialize must run first, because every other
 * method uses the child objects it looks up under the canvas's "TopUI" node. It then registers
 * handlers on the TutorialManager observer events, so each display re-reads its value from
 * GameManager's SaveSystem whenever that event fires. The ad widget moves through a fixed
 * sequence: ShowAds reveals it, AdsCusAddStart shows the countdown and locks the button, and
 * AdsCusAddEnd animates it away. SetTutorialMask reorders siblings so that one chosen element
 * stays above the tutorial mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    using UnityEngine.Events;
    using DG.Tweening;

    public class TopUI : IUserInterface
    {
        CanvasGroup canvasGroup;
        UnityEngine.UI.Text levelText; // 테마 레벨 텍스트
        UnityEngine.UI.Text moneyText; // 보유 재화
        Image expBarImage; // 테마 경험치 바
        UnityEngine.UI.Text catMoneyText; // 캣 코코아
        UnityEngine.UI.Text expText;

        UnityEngine.UI.Text lotteryText;
        /// <summary>
        /// Holds the Image components found under "PointGroup", in hierarchy order.
        /// UpdateTicketDisplay addresses slots 0 to 5, so at least six are required.
        /// GetComponentsInChildren also returns an Image on PointGroup itself, which would shift
        /// every index by one.
        /// </summary>
        UnityEngine.UI.Image[] ticketsDisplay;
        Sprite ticketDisabledSprite;
        Sprite ticketEnabledSprite;

        GameObject blackMask; // 블랙 마스크

        GameObject adsObject; // 광고 표시에 필요한 모든 것
        GameObject adsTimer; // 광고 타이머
        UnityEngine.UI.Text adsTimerText; // 광고 타이머 텍스트
        UnityEngine.UI.Button adsBtn;

        GameObject achCanReceiveMark; // 보상 획득 가능시 표시

        Transform tutorialMask;

        Transform moneyTrans, levelTrans, lotteryTrans;

        /// <summary>
        /// Only the seconds are formatted into this string, so the minutes part always shows "00".
        /// </summary>
        private const string ADS_TIME_TEXT = "00:{0}";

        public TopUI()
        {
        }

        /// <summary>
        /// Requires every child path below to exist; a missing path gives a null from
        /// Transform.Find and throws on the next member access.
        /// </summary>
        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("TopUI").gameObject;
            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();

            // 각 컴포넌트
            moneyTrans = rootUI.transform.Find("MoneyBG");
            moneyText = moneyTrans.Find("MoneyText").GetComponent<UnityEngine.UI.Text>();
            levelTrans = rootUI.transform.Find("Level");
            levelText = levelTrans.Find("LevelText").GetComponent<UnityEngine.UI.Text>();
            expBarImage = rootUI.transform.Find("Level/CatCafe/Cafe/Image").GetComponent<Image>();
            expText = rootUI.transform.Find("Level/ExpText").GetComponent<UnityEngine.UI.Text>();
            catMoneyText = rootUI.transform.Find("CatMoney/CountText").GetComponent<UnityEngine.UI.Text>();
            blackMask = rootUI.transform.Find("Mask").gameObject;

            // 광고
            adsObject = rootUI.transform.Find("Ads").gameObject;
            adsTimer = adsObject.transform.Find("Image").gameObject;
            adsTimerText = adsTimer.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
            adsBtn = adsObject.GetComponent<Button>();
            // Tapping the ad button asks GameManager for a reward ad of type ClickCusAdd.
            adsBtn.onClick.AddListener(AdsBtnEvent);
            
            // 업적 보상
            achCanReceiveMark = rootUI.transform.Find("Ach/CanReceive").gameObject;

            // 복권
            lotteryTrans = rootUI.transform.Find("Lottery");
            var lotteryButton = lotteryTrans.GetComponent<UnityEngine.UI.Button>();
            lotteryText = lotteryButton.transform.Find("TimeText").GetComponent<UnityEngine.UI.Text>();
            ticketsDisplay = lotteryButton.transform.Find("PointGroup").GetComponentsInChildren<UnityEngine.UI.Image>();
            ticketDisabledSprite = Resources.Load<Sprite>("Art/UI/BaseUI/001_Main/001_Lottery_02");
            ticketEnabledSprite = Resources.Load<Sprite>("Art/UI/BaseUI/001_Main/001_Lottery_03");

            tutorialMask = rootUI.transform.Find("TutorialMask");

            // From here on, each display refreshes when its observer event fires, not on a
            // per-frame poll.
            MonoInstance<TutorialManager>.GetInstance().observerEvent.MoneyUpdate.Register(UpdateMoneyText);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.PlayerExpUp.Register(UpdateExpImage);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.PlayerLevelUp.Register(UpdateLevelText);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.CatMoneyUpdate.Register(UpdateCatMoneyText);

            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkBefore.Register(() => { BlackMaskVisible(true); });
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Register(() => { BlackMaskVisible(false); });

            MonoInstance<TutorialManager>.GetInstance().observerEvent.ShowAds.Register(ShowAdsEvent);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.AdsCusAddStart.Register(AdsCusAddStartEvent);
            MonoInstance<TutorialManager>.GetInstance().observerEvent.AdsCusAddEnd.Register(AdsCusAddEndEvent);

            // Fills the texts from the saved data once, so they are correct before any event has
            // fired.
            UpdateMoneyText();
            UpdateLevelText();
            UpdateExpImage();
            UpdateCatMoneyText();
            // The ad widget stays hidden until the ShowAds event calls ShowAdsEvent.
            adsObject.SetActive(false);
        }

        public override void Release() { }

        public void SetLotteryButton()
        {
            // 복권 클릭 시
            var lotteryButton = rootUI.transform.Find("Lottery").GetComponent<Button>();
            lotteryButton.onClick.AddListener(() =>
            {
                // With no lottery entries saved, the click does nothing.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count != 0)
                    MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eLottery);
            });
        }

        public void BlackMaskVisible(bool visible)
        {
            blackMask.SetActive(visible);
        }

        public void EnableTopButton(bool enable)
        {
            // Turning off blocksRaycasts makes the whole canvas group ignore clicks, while it
            // stays visible.
            if (enable)
                canvasGroup.blocksRaycasts = true;
            else
                canvasGroup.blocksRaycasts = false;
        }

        // 화폐 텍스트 갱신
        private void UpdateMoneyText()
        {
            // The "N0" format adds group separators for the current culture and no decimals; for
            // example, 1234567 becomes "1,234,567" under an English culture.
            moneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money.ToString("N0");
        }

        private void UpdateLevelText()
        {
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            levelText.text = $"Lv.{ level }";
        }

        private void UpdateExpImage()
        {
            float exp = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.LevelExp;
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;

            // 이미 만렙인 경우 분모를 0으로 만들어주게 해서 오류 발생하지 않도록 수정
            if(level > Preset<LevelPreset>.Length)
            {
                expText.text = string.Format("{0} / {1}", 0, 0);
                expBarImage.fillAmount = 0;
                return;
            }

            float levelExp = Preset<LevelPreset>.Find(level).exp;
            // The fill fraction is current exp over the level's target; for example, 30 exp toward
            // 120 gives 0.25.
            float amount = exp / levelExp;

            expText.text = $"{exp.ToString()} / {levelExp.ToString()}";
            expBarImage.fillAmount = amount;
        }

        private void UpdateCatMoneyText()
        {
            catMoneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney.ToString("N0");
        }

        // 복권 갱신
        public void UpdateTicketDisplay()
        {
            int point = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;

            // Walks the six slots and counts the remaining points down, so the first Count slots
            // turn on. For example, a Count of 2 enables slots 0 and 1 and disables slots 2 to 5.
            for (int i = 0; i < 6; ++i)
            {
                SetTicketEnabled(i, point > 0);
                --point;
            }
        }

        #region Ads
        /// <summary>
        /// Resets the widget to its clickable state with no countdown shown; AdsCusAddStartEvent
        /// later shows the timer and locks the button.
        /// </summary>
        private void ShowAdsEvent()
        {
            adsTimer.SetActive(false);
            adsObject.SetActive(true);
            adsBtn.interactable = true;
        }

        private void AdsBtnEvent()
        {
            MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.ClickCusAdd);
        }

        private void AdsCusAddStartEvent()
        {
            adsTimer.SetActive(true);
            adsBtn.interactable = false;
        }

        private void AdsCusAddEndEvent()
        {
            MEC.Timing.RunCoroutine(_AdsEndMove());
        }

        /// <summary>
        /// This MEC coroutine locks the button, plays the Animator state "EndMove", and hides the
        /// widget one second later.
        /// </summary>
        IEnumerator<float> _AdsEndMove()
        {
            adsBtn.interactable = false;
            adsBtn.GetComponent<Animator>().Play("EndMove");
            yield return MEC.Timing.WaitForSeconds(1.0f);
            adsObject.SetActive(false);
        }
        #endregion

        public void UpdateAdsTimeText(float sec)
        {
            // The cast truncates and "00" pads to two digits; 7.9 shows as "00:07", and 75 shows
            // as "00:75".
            int currentTime = (int)sec;
            adsTimerText.text = string.Format(ADS_TIME_TEXT, currentTime.ToString("00"));
        }

        public void SetTicketEnabled(int index, bool enabled)
        {
            var ticketImage = ticketsDisplay[index];
            // Pops the ticket to 1.5x over 0.15 s, swaps the sprite at the peak, and then shrinks
            // it back to 1x over 0.15 s.
            ticketImage.rectTransform.DOScale(new Vector3(1.5f, 1.5f), 0.15f).OnComplete(
                () =>
                {
                    ticketImage.sprite = enabled ? ticketEnabledSprite : ticketDisabledSprite;
                    ticketImage.rectTransform.DOScale(new Vector3(1f, 1f), 0.15f);
                }
            );
        }

        public void UpdateLotteryText(string text)
        {
            lotteryText.text = text;
        }

        public void SetAchievementCanReceiveMark(bool canReceive)
        {
            achCanReceiveMark.SetActive(canReceive);
        }

        public void InitializeLotteryUIButton()
        {
            var lotteryButton = rootUI.transform.Find("Lottery").GetComponent<Button>();
            // Uses the same gate as SetLotteryButton, and also makes the button interactable again
            // after UninitializeLotteryUIButton.
            lotteryButton.onClick.AddListener(() =>
            {
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count != 0)
                {
                    MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eLottery);
                }
            });
            lotteryButton.interactable = true;
        }

        public void UninitializeLotteryUIButton()
        {
            var lotteryButton = rootUI.transform.Find("Lottery").GetComponent<Button>();
            lotteryButton.interactable = false;
        }

        public void SetTutorialMask(bool active, TopUITutorial ui = TopUITutorial.Null)
        {
            tutorialMask.gameObject.SetActive(active);
            // Unity draws later siblings on top. The chosen element is placed after the mask, and
            // the other two are placed before it. The mask's index is read again for each move
            // because every move shifts it. With TopUITutorial.Null, or any other value, only the
            // mask is toggled.
            switch (ui)
            {
                case TopUITutorial.Money:
                    levelTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    lotteryTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    moneyTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() + 1);
                    break;
                case TopUITutorial.Level:
                    moneyTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    lotteryTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    levelTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() + 1);
                    break;
                case TopUITutorial.Lottery:
                    moneyTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    levelTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() - 1);
                    lotteryTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() + 1);
                    break;
            }
        }
    }
}
