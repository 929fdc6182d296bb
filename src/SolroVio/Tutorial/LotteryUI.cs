/*
 * Runs a lottery panel whose tickets refill over time from saved LotteryData, and draws a weighted
 * random reward when a ticket is clicked. While the count is below 6, Update calls UpdateData
 * every frame to grant tickets for elapsed 300-second periods and push a countdown to TopUI. A
 * draw spends one ticket, locks the panel and menu, and swaps the button to the reward sprite
 * during a scale animation. It then restores input and opens a dialog whose confirm grants the
 * reward. InitializeLotteryButtons reads ticketsGroup, so it must follow Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace SolroVio.Tutorial
{
    public class LotteryUI : IUserInterface
    {        
        Transform ticketsGroup;
        List<Button> tickets = new List<Button>();

        /// <summary>
        /// Rebuilds the list with one listener per child, and each child must carry a Button. index
        /// is copied per pass so every closure passes its own button. Calling this again adds a
        /// second listener to buttons that were already wired.
        /// </summary>
        public void InitializeLotteryButtons(UnityAction<Button> buttonEvent)
        {
            tickets = new List<Button>();
            for (int i = 0; i < ticketsGroup.childCount; i++)
            {
                int index = i;
                tickets.Add(ticketsGroup.GetChild(i).GetComponent<Button>());
                tickets[index].onClick.AddListener(()=> {
                    buttonEvent.Invoke(tickets[index]);                    
                });
            }
        }
        public override void Initialize(GameObject setRootUI)
        {
            base.Initialize(setRootUI);
            // Overrides the root that base.Initialize just stored with the LotteryUI child.
            rootUI = setRootUI.transform.Find("LotteryUI").gameObject;
            ticketsGroup = rootUI.transform.Find("UIGroup/Tickets");
            Hide();
        }

        public override void Update()
        {
            base.Update();
            
            // A count of 6 is treated as full, so no refill or countdown is processed.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                return;
            }
           

            UpdateData();
        }

        public void UpdateData()
        {
            
            int minutes;
            float seconds;            
            if (DateTime.Now > MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime)
            {
                //刷新範圍
                TimeSpan overdue = (DateTime.Now - MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime);
                double secondsDifferent = Math.Abs(overdue.TotalSeconds);
                // If CompleteTime passed 700 s ago, floor(700 / 300) = 2 extra periods plus 1 for
                // the period that just ended gives 3 tickets, and the next refill is set 300 s
                // from now.
                int addCount = (int)Math.Floor(secondsDifferent / 300d);
                
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(300d);                
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(addCount + 1);
                MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();

                Core.GetUI<TopUI>().UpdateTicketDisplay();
                RefreshCompleteTime();                
                minutes = 0;
                seconds = 0;
            }
            else
            {
                TimeSpan timeSpan = (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime - DateTime.Now);
                // Only minutes and seconds are shown; with 245 s left the text reads "Next : 04 :
                // 05".
                minutes = timeSpan.Minutes;
                seconds = timeSpan.Seconds;
            }
            
            string time = string.Format("Next : {0} : {1}", minutes.ToString("00"), seconds.ToString("00"));
            Core.GetUI<TopUI>().UpdateLotteryText(time);
        }

        /// <summary>
        /// 重新計算下一次補充的時間
        /// </summary>
        public void RefreshCompleteTime()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.CompleteTime = DateTime.Now.AddSeconds(300d);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();
        }

        private void TicketButtonEvent(Button ticketButton)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            int chance = Tools.GetRandom(1, 101);

            // While the count is full, Update does not process refills, so the first ticket spent
            // restarts the 300-second timer.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {                
                RefreshCompleteTime();
            }

            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(-1);
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Save();

            // The count after spending picks the ticket slot to disable: going from 6 to 5
            // disables slot 5.
            int index = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            Core.GetUI<TopUI>().SetTicketEnabled(index, false);
            SetButtonsInteractable(false);
            Core.GetUI<BottomUI>().EnableMenuButton(false);
            SetBGCloseButtonInteractable(false);
            RectTransform buttonRectTrans = ticketButton.image.rectTransform;
            
            buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(() => {
                RewardType reward = RewardType.Null;
                int min = 0;
                int max = 0;
                // Walks cumulative weight windows. With example weights {40, 35, 25}, a roll of 60
                // misses 1..40 and falls in 41..75, giving index 1. A roll above the total leaves
                // reward as Null.
                for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; i++)
                {
                    max += ConstData.LOTTERY_REWARD_CHANCE[i];
                    
                    if (chance > min && chance <= max)
                    {
                        // The cast binds before the addition, so index i yields the enum value i +
                        // 1.
                        reward = (RewardType)i + 1;
                        break;
                    }
                    min = max;
                }
                
                Sprite originSprite = ticketButton.image.sprite;
                Sprite rewardSprite = MonoInstance<TutorialManager>.GetInstance().Factory.GetRewardSprite(reward, ticketButton.image);
                ticketButton.image.sprite = rewardSprite;
                ticketButton.image.SetNativeSize();
                // Once the shrink finishes, the original sprite is restored and input is unlocked
                // before the result dialog opens.
                buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete(() => {
                    
                    ticketButton.image.sprite = originSprite;
                    ticketButton.image.SetNativeSize();

                    MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eCharacterUI);
                                                                            
                    SetButtonsInteractable(true);
                    Core.GetUI<BottomUI>().EnableMenuButton(true);
                    SetBGCloseButtonInteractable(true);

                    Singleton<AudioController>.Instance.PlayOneShot("SE06");
                    // rewardCount is fixed at 1, so the name is shown without an "x N" suffix.
                    int rewardCount = 1;
                    string okText = Preset<SystemPreset>.Find((int)SystemPreset.etext.CONTRACT_YES).text;

                    string rewardName = MonoInstance<TutorialManager>.GetInstance().Factory.GetRewardName(reward);
                    string name = rewardCount > 1 ? string.Format("{0} x {1}", rewardName , rewardCount.ToString()) : rewardName;
                    string text = string.Format(Preset<SystemPreset>.Find((int)SystemPreset.etext.LOTTERY_RESULT).text, name);
                    MonoInstance<GameManager>.GetInstance().OpenDialog3Button(text, () => {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // The reward is granted only when the dialog's confirm button is pressed.
                        MonoInstance<TutorialManager>.GetInstance().GetReward(reward, rewardCount);

                    }, okText);
                });
            });
        }
        public void SetButtonsInteractable(bool interactable)
        {
            for (int i = 0; i < tickets.Count; i++)
            {
                tickets[i].interactable = interactable;
            }
        }
        public void SetBGCloseButtonInteractable(bool interactable)
        {
            base.SetBGCloseButtonInteractable( interactable);
        }
    }
}
