/*
 * Runs a ticket lottery screen whose stock is kept in SaveSystem.LotteryData. While fewer than six
 * tickets are held, Update calls UpdateData every frame; it refills tickets on a 300-second timer
 * and sends a countdown to TopUI. Clicking a ticket spends one, locks the controls and plays a
 * scale tween. It then draws a reward from the cumulative ConstData.LOTTERY_REWARD_CHANCE table
 * and opens the character screen with a dialog that grants it. Initialize must run first, since it
 * finds the UI objects and wires the ticket buttons.
 */
namespace SolroVio {
using DG.Tweening;

using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LotteryUI : IUserInterface
{
    #region Member Variable

    private Transform ticketsGroup;
    private List<Button> tickets = new List<Button>();
    #endregion Member Variable

    #region Initialize
    public LotteryUI()
    {

    }
    public override void Initialize(GameObject setRootUI)
    {
        base.Initialize(setRootUI);

        rootUI = setRootUI.transform.Find("LotteryUI").gameObject;

        ticketsGroup = rootUI.transform.Find("UIGroup/Tickets");
        tickets = new List<Button>();

        for (int i = 0; i < ticketsGroup.childCount; i++)
        {
            // The copy is needed because a for-loop variable is shared by every closure; capturing
            // i directly would leave each listener reading childCount and indexing past the list.
            int idx = i;
            tickets.Add(ticketsGroup.GetChild(i).GetComponent<Button>());
            tickets[idx].onClick.AddListener(() => TicketButtonEvent(tickets[idx]));
        }

        SetBGCloseButton();

        Hide(false);
    }

    public override void Update()
    {
        base.Update();

        // With the stock full the timer is not advanced, so CompleteTime can lie in the past when
        // a ticket is later spent.
        if (GameManager.GetInstance().SaveSystem.LotteryData.Count >= 6) return;

        UpdateData();
    }

    
    public void UpdateData()
    {
        int min; float sec;
        if (System.DateTime.Now > GameManager.GetInstance().SaveSystem.LotteryData.CompleteTime)
        {
            TimeSpan ts = DateTime.Now - GameManager.GetInstance().SaveSystem.LotteryData.CompleteTime;
            var diff = Math.Abs(ts.TotalSeconds);
            // One ticket is owed for reaching the deadline, plus one per whole 300 seconds since
            // then; e.g. 760 seconds late gives floor(760/300) = 2, so AddCount(3).
            int addCount = (int)Math.Floor(diff / 300);

            GameManager.GetInstance().SaveSystem.LotteryData.CompleteTime = System.DateTime.Now.AddSeconds(300);
            // AddCount keeps Count within 0..6, so a long absence only fills the stock.
            GameManager.GetInstance().SaveSystem.LotteryData.AddCount(addCount + 1);
            GameManager.GetInstance().SaveSystem.LotteryData.Save();

            Core.GetUI<TopUI>().UpdateTicketDisplay();
            RefreshCompleteTime();

            min = 0; sec = 0;
        }
        else
        {
            TimeSpan ts = GameManager.GetInstance().SaveSystem.LotteryData.CompleteTime - System.DateTime.Now;
            // Minutes and Seconds are components of the span, not totals, which fits a timer that
            // is set 300 seconds ahead.
            min = ts.Minutes;
            sec = ts.Seconds;
        }

        string text = string.Format("Next : {0} : {1}", min.ToString("00"), sec.ToString("00"));
        Core.GetUI<TopUI>().UpdateLotteryText(text);
    }

    private void RefreshCompleteTime()
    {
        GameManager.GetInstance().SaveSystem.LotteryData.CompleteTime = System.DateTime.Now.AddSeconds(300);
        GameManager.GetInstance().SaveSystem.LotteryData.Save();
    }

    #endregion Initialize

    #region Event

    private void TicketButtonEvent(Button ticketButton)
    {
        Singleton<AudioController>.Instance.PlayOneShot("SE12");

        int chance = Tools.GetRandom(1, 101);

        // Spending from a full stock restarts the timer from now, because Update left CompleteTime
        // untouched while full and could otherwise refill at once.
        if (GameManager.GetInstance().SaveSystem.LotteryData.Count == 6)
        {
            RefreshCompleteTime();
        }

        GameManager.GetInstance().SaveSystem.LotteryData.AddCount(-1);
        GameManager.GetInstance().SaveSystem.LotteryData.Save();

        int remainTicket = GameManager.GetInstance().SaveSystem.LotteryData.Count;
        Core.GetUI<TopUI>().SetTicketEnabled(remainTicket, false);

        // Ticket buttons, the bottom menu and the background close button stay disabled until the
        // second tween completes, so no second draw or exit starts mid-animation.
        SetButtonsInteractable(false);
        Core.GetUI<BottomUI>().EnableMenuButton(false);
        SetBGCloseButtonInteractable(false);

        RectTransform buttonRectTrans = ticketButton.image.rectTransform;
        buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(() =>
        {
            RewardType reward = RewardType.Null;

            int rewardCount = 1;

            // Reward Result
            int prevChance = 0;
            int currChance = 0;
            for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; i++)
            {
                currChance += ConstData.LOTTERY_REWARD_CHANCE[i];
                // Each table entry owns the range (prev, curr]. For example, with entries 50, 30,
                // 20 a roll of 65 misses 1..50 and lands in 51..80 at i = 1, giving (RewardType)2.
                // A roll outside every range leaves RewardType.Null.
                if (chance > prevChance && chance <= currChance)
                {
                    reward = (RewardType)(i + 1);
                    break;
                }

                prevChance = currChance;
            }

            // The reward sprite shows only between the two tweens; the original is kept here and
            // restored in the inner callback.
            Sprite originSprite = ticketButton.image.sprite;
            Sprite itemSprite = MainManager.GetInstance().Factory.GetRewardSprite(reward, ticketButton.image);
            ticketButton.image.sprite = itemSprite;
            ticketButton.image.SetNativeSize();

            buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete(() =>
            {
                ticketButton.image.sprite = originSprite;
                ticketButton.image.SetNativeSize();

                // 로비 UI로 이동
                MainManager.GetInstance().OpenUI(UIState.eCharacterUI);
                SetButtonsInteractable(true);
                Core.GetUI<BottomUI>().EnableMenuButton(true);
                SetBGCloseButtonInteractable(true);

                // Result SE
                Singleton<AudioController>.Instance.PlayOneShot("SE06");

                string okText = Preset<SystemPreset>.Find((int)SystemPreset.etext.CONTRACT_YES).text;

                string rewardName = MainManager.GetInstance().Factory.GetRewardName(reward);
                // rewardCount is fixed at 1, so the name is shown without a count suffix.
                rewardName = rewardCount > 1 ? string.Format("{0} x {1}", rewardName, rewardCount.ToString()) : rewardName;
                string text = string.Format(Preset<SystemPreset>.Find((int)SystemPreset.etext.LOTTERY_RESULT).text, rewardName);

                GameManager.GetInstance().OpenDialog3Button(text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // The reward is granted only from this dialog callback, not when the draw is
                    // made.
                    MainManager.GetInstance().GetReward(reward, rewardCount);
                }, okText);
            });
        });
    }

    private void SetButtonsInteractable(bool interactable)
    {
        for (int i = 0; i < tickets.Count; i++)
            tickets[i].interactable = interactable;
    }

    #endregion Event
} }
