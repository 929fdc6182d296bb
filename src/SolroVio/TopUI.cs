/*
 * Keeps the top bar in step with save data. Initialize finds its widgets under the TopUI root,
 * wires the lottery, level, config and achievement buttons, registers refresh and overlay handlers
 * on MainManager's observer events, then fills every readout once. Money, level, exp and cat money
 * labels re-read save data whenever their event fires, and Release removes these handlers. Lottery
 * ticket slots, the ads countdown, the black mask and the achievement mark are set through public
 * methods or events, so Initialize must run before any of them.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolroVio
{
    public class TopUI : IUserInterface
    {
        /// <summary>
        /// Its blocksRaycasts flag, set by EnableTopButton, switches input on or off for the whole
        /// bar at once.
        /// </summary>
        private CanvasGroup canvasGroup;
        private Text levelText;
        private Text moneyText;//必须有千叶分割符1,000
        private Image expBarImage;
        private Text catMoneyText;
        private Text expText;//等级进度

        //抽奖券
        private Text lotteryText;
        /// <summary>
        /// Slot images under PointGroup, in child order; UpdateTicketDisplay addresses six of them.
        /// </summary>
        private Image[] ticketsDisplay;
        private Sprite ticketDisabledSprite;
        private Sprite ticketEnabledSprite;

        //黑布mask
        private GameObject blackMask;

        //广告框
        private GameObject adsObject;
        /// <summary>
        /// 广告时间框
        /// </summary>
        private GameObject adsTimer;
        private Text adsTimerText;
        private Button adsBtn;

        //成就可领取标记
        private GameObject achCanReceiveMark = null;

        /// <summary>
        /// Countdown format: the seconds fill {0}, so the display never shows minutes.
        /// </summary>
        private const string ADS_TIME_TEXT = "00:{0}";

        /// <summary>
        /// Stored so that the exact delegate instances registered on the boss events can be passed
        /// to Remove in Release; a fresh lambda there would not match the registered one.
        /// </summary>
        private System.Action showBlackMask;
        private System.Action hideBlackMask;

        public TopUI()
        {
        }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("TopUI").gameObject;

            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();

            moneyText = rootUI.transform.Find("MoneyBG/MoneyText").GetComponent<Text>();

            levelText = rootUI.transform.Find("Level/LevelText").GetComponent<Text>();
            expBarImage = rootUI.transform.Find("Level/CatCafe/Cafe/Image").GetComponent<Image>();
            expText = rootUI.transform.Find("Level/ExpText").GetComponent<Text>();

            catMoneyText = rootUI.transform.Find("CatMoney/CountText").GetComponent<Text>();


            blackMask = rootUI.transform.Find("Mask").gameObject;

            adsObject = rootUI.transform.Find("Ads").gameObject;
            adsTimer = adsObject.transform.Find("Image").gameObject;
            adsTimerText = adsTimer.transform.Find("Text").GetComponent<Text>();
            adsBtn = adsObject.GetComponent<Button>();
            adsBtn.onClick.AddListener(AdsBtnEvent);

            achCanReceiveMark = rootUI.transform.Find("Ach/CanReceive").gameObject;

            //抽奖
            Button lotteryBtn = rootUI.transform.Find("Lottery").GetComponent<Button>();
            lotteryBtn.onClick.AddListener(() =>
            {
                // With no lottery entries in save data, the click does nothing.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 0)
                {
                    return;
                }
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eLottery);
            });
            lotteryText = lotteryBtn.transform.Find("TimeText").GetComponent<Text>();
            ticketsDisplay = lotteryBtn.transform.Find("PointGroup").GetComponentsInChildren<Image>();
            // ticketDisabledSprite marks an empty slot and ticketEnabledSprite an available one;
            // SetTicketEnabled swaps between them.
            ticketDisabledSprite = Resources.Load<Sprite>("Art/UI/BaseUI/001_Main/001_Lottery_02");
            ticketEnabledSprite = Resources.Load<Sprite>("Art/UI/BaseUI/001_Main/001_Lottery_03");

            //Lv按钮
            Button levelBtn = rootUI.transform.Find("Level").GetComponent<Button>();
            levelBtn.onClick.AddListener(() =>
            {
                // The level button plays a sound, sets the easter egg flag and saves it, then has
                // AchievementUI run CheckAchievementItemAllReceived.
                Singleton<AudioController>.Instance.PlayOneShot("SE13");

                //发现彩蛋
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsExploredEasterEgg = true;
                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsExploredEasterEgg();

                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
            });


            //菜单按钮
            Button configBtn = rootUI.transform.Find("Config").GetComponent<Button>();
            configBtn.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eOptionUI);
            });


            //成就按钮
            Button achBtn = rootUI.transform.Find("Ach").GetComponent<Button>();
            achBtn.onClick.AddListener(() =>
            {
                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eAchievement);
            });

            showBlackMask = () => BlackMaskVisible(true);
            hideBlackMask = () => BlackMaskVisible(false);

            // Each refresh method re-reads save data when its event fires, so code that changes
            // the data only needs to notify.
            MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Register(UpdateMoneyText);
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerExpUp.Register(UpdateExpImage);
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerLevelUp.Register(UpdateLevelText);
            MonoInstance<MainManager>.GetInstance().observerEvent.CatMoneyUpdate.Register(UpdateCatMoneyText);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkBefore.Register(showBlackMask);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Register(hideBlackMask);
            MonoInstance<MainManager>.GetInstance().observerEvent.ShowAds.Register(ShowAdsEvent);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Register(AdsCusAddStartEvent);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddEnd.Register(AdsCusAddEndEvent);

            // First fill so the bar is correct before any event fires; the ads box stays hidden
            // until ShowAds.
            UpdateMoneyText();
            UpdateLevelText();
            UpdateExpImage();
            UpdateCatMoneyText();
            adsObject.SetActive(false);
        }

        public override void Release()
        {
            // These removals mirror the registrations in Initialize, so the events stop calling
            // into this bar.
            MonoInstance<MainManager>.GetInstance().observerEvent.CatMoneyUpdate.Remove(UpdateCatMoneyText);
            MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Remove(UpdateMoneyText);
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerExpUp.Remove(UpdateExpImage);
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerLevelUp.Remove(UpdateLevelText);
            MonoInstance<MainManager>.GetInstance().observerEvent.CatMoneyUpdate.Remove(UpdateCatMoneyText);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkBefore.Remove(showBlackMask);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Remove(hideBlackMask);
            MonoInstance<MainManager>.GetInstance().observerEvent.ShowAds.Remove(ShowAdsEvent);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddStart.Remove(AdsCusAddStartEvent);
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsCusAddEnd.Remove(AdsCusAddEndEvent);
        }

        public void BlackMaskVisible(bool visible)
        {
            blackMask.SetActive(visible);
        }


        public void EnableTopButton(bool enable)
        {
            canvasGroup.blocksRaycasts = enable;
        }

        private void UpdateMoneyText()
        {
            // N0 formats a whole number with the current culture's group separators, e.g. 1234567
            // as 1,234,567 where commas are used.
            moneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money.ToString("N0");
        }

        private void UpdateLevelText()
        {
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            levelText.text = string.Format("Lv.{0}", level);
        }

        private void UpdateExpImage()
        {
            float playerExp = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.LevelExp;
            float fill = 0;

            int playerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            // Past the last level preset there is no next-level target, so the bar shows 0 / 0
            // with an empty fill instead of reading a preset that isn't there.
            if (playerLevel > Preset<LevelPreset>.Length)
            {
                expText.text = string.Format("{0} / {1}", "0", "0");
                expBarImage.fillAmount = 0;
                return;
            }

            // The preset for the current level holds the exp needed; with 30 exp and a target of
            // 120 the fill is 0.25 and the label reads 30 / 120.
            float nextLevelExp = Preset<LevelPreset>.Find(playerLevel).exp;
            fill = playerExp / nextLevelExp;
            expText.text = string.Format("{0} / {1}", playerExp.ToString(), nextLevelExp.ToString());
            expBarImage.fillAmount = fill;
        }

        private void UpdateCatMoneyText()
        {
            catMoneyText.text = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney.ToString("N0");
        }


        #region LotteryTickets
        public void UpdateTicketDisplay()
        {
            // Lights the first Count slots and dims the rest by counting remain down once per
            // slot: with 2 entries, slots 0 and 1 are enabled and slots 2 to 5 disabled, and any
            // count above 6 lights all six.
            int remain = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            for (int i = 0; i < 6; i++)
            {
                SetTicketEnabled(i, remain > 0);
                remain--;
            }
        }
        #endregion

        #region Ads
        private void ShowAdsEvent()
        {
            // Each time an ad offer appears, the timer is hidden and the button made clickable.
            adsTimer.SetActive(false);
            //更新UI
            adsObject.SetActive(true);
            adsBtn.interactable = true;
        }

        private void AdsBtnEvent()
        {
            // Requests a rewarded ad of type ClickCusAdd; the box changes only later, through
            // AdsCusAddStart and AdsCusAddEnd.
            MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.ClickCusAdd);
        }

        private void AdsCusAddStartEvent()
        {
            // While the reward runs, the countdown shows and the button is locked.
            adsTimer.SetActive(true);
            adsBtn.interactable = false;
        }

        private void AdsCusAddEndEvent()
        {
            Timing.RunCoroutine(_AdsEndMove());
        }
        private IEnumerator<float> _AdsEndMove()
        {
            // The button stays locked while the EndMove animation plays; the MEC coroutine resumes
            // one second later and hides the box.
            adsBtn.interactable = false;
            adsBtn.GetComponent<Animator>().Play("EndMove");
            yield return Timing.WaitForSeconds(1.0f);
            //1秒後にアドオブジェクト閉じ
            adsObject.SetActive(false);
        }

        /// <summary>
        /// 広告框时间更新
        /// </summary>
        /// <param name="sec"></param>
        public void UpdateAdsTimeText(float sec)
        {
            // Casting truncates, so 7.9 seconds shows as 00:07, with the 00 format padding single
            // digits.
            int s = (int)sec;
            adsTimerText.text = string.Format(ADS_TIME_TEXT,s.ToString("00"));
        }
        #endregion

        public void SetTicketEnabled(int index, bool enabled)
        {
            Image ticketImage = ticketsDisplay[index];

            // Each change pops the slot to 1.5x over 0.15 s, swaps the sprite at the peak and
            // shrinks back over another 0.15 s, so one slot update takes about 0.3 s.
            ticketImage.rectTransform.DOScale(new Vector3(1.5f, 1.5f), 0.15f).OnComplete(() =>
            {
                ticketImage.sprite = enabled ? ticketEnabledSprite : ticketDisabledSprite;
                ticketImage.rectTransform.DOScale(new Vector3(1f, 1f), 0.15f);
            });


        }

        public void UpdateLotteryText(string text)
        {
            lotteryText.text = text;
        }

        public void SetAchievementCanReceiveMark(bool canReceive)
        {
            achCanReceiveMark.SetActive(canReceive);
        }
    }
}
