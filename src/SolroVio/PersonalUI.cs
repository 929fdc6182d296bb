/*
 * Runs the personal training screen. Initialize binds the UI hierarchy once, and the player can
 * pay coins to start a timed Power or Eloquence session. That session lives in the save system as
 * a training flag plus a completion time. Update measures the remaining time every frame while a
 * session runs, even when the screen is hidden, and completes the session at zero: it raises the
 * level and clears the flag through CancelTraining. A speed-up flow freezes the countdown while
 * the player decides, then halves or finishes the session when the AdsTraining event fires.
 * UpdateData refreshes texts and presets, and the cost dialogs rely on it having run.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class PersonalUI : IUserInterface
    {
        private Image currentSkillImage;
        private Text textCountdown;
        private Transform skillButtonGroup;

        private Transform groupPower;
        private Button buttonPower;
        private Text textPowerName;
        private Text textPowerLevel;
        private Text textPowerIntroduction;
        private Text textPowerAttack;

        private Transform groupEloquence;
        private Button buttonEloquence;
        private Text textEloquenceName;
        private Text textEloquenceLevel;
        private Text textEloquenceIntroduction;
        private Text textEloquenceAttack;

        private Transform groupApologize;
        private Button buttonApologize;
        private Text textApologizeName;
        private Text textApologizeLevel;
        private Text textApologizeIntroduction;
        private Text textApologizeTitle;
        private Text textApologizeCount;

        private Button buttonSpeedUp;
        private Button buttonCancel;
        private Text textBtnSpeedUp;
        private Text textBtnCancel;

        private GameObject skillDetail;

        /// <summary>
        /// Remaining time of the running session as of the last CalculateCountdown. It is not
        /// recomputed while the speed-up prompt is open, so the speed-up dialog and the ad handler
        /// both use the value from before the prompt. CancelTraining sets it to zero.
        /// </summary>
        private TimeSpan timeDiff;

        /// <summary>
        /// While true, CalculateCountdown pushes the completion time forward instead of measuring,
        /// so the remaining time stays frozen. It is cleared by the ad handler, the dialog's
        /// decline branch, the recheck in its confirm branch, or ResetAskingForAdState.
        /// </summary>
        private bool isAskingForSpeedUp = false;

        /// <summary>
        /// Presets for the current levels, filled by UpdateData and CompleteTraining. They stay
        /// null until one of these runs, and the start-training dialogs read their time fields.
        /// </summary>
        private HPPreset currentPowerPreset = null;
        private EloquencePreset currentEloquencePreset = null;
        private ApologizePreset currentApologizePreset = null;

        /// <summary>
        /// Shown in the detail image when no skill is selected.
        /// </summary>
        private Sprite spriteSleep;

        public PersonalUI()
        {

        }

        /// <summary>
        /// Skill whose details fill the detail panel. UpdateData resets it to the session in
        /// progress, and declining a start dialog resets it to Null.
        /// </summary>
        public TrainingType CurrentClickSkill { get; private set; }

        /// <summary>
        /// Looks up every widget by fixed child paths under PersonalUI/UIGroup, so renaming or
        /// moving a child in the scene makes the lookup fail here. It then wires the buttons and
        /// the ad event, fills the static texts and hides the screen.
        /// </summary>
        public override void Initialize(GameObject canvas)
        {
            //取得所有的按鈕
            rootUI = canvas.transform.Find("PersonalUI").gameObject;

            Transform trans = rootUI.transform.Find("UIGroup");

            skillButtonGroup = trans.Find("TrainingType");
            currentSkillImage = trans.Find("NowImage").GetComponent<Image>();
            skillDetail = trans.Find("Detail").gameObject;

            textCountdown = skillDetail.transform.Find("TimeText").GetComponent<Text>();
            buttonSpeedUp = skillDetail.transform.Find("AccelerateBtn").GetComponent<Button>();
            buttonCancel = skillDetail.transform.Find("CancleBtn").GetComponent<Button>();

            textBtnSpeedUp = buttonSpeedUp.transform.Find("Text").GetComponent<Text>();
            textBtnCancel = buttonCancel.transform.Find("Text").GetComponent<Text>();

            groupPower = skillButtonGroup.Find("Power");
            buttonPower = groupPower.Find("Image").GetComponent<Button>();
            textPowerName = groupPower.Find("Name").GetComponent<Text>();
            textPowerLevel = groupPower.Find("Level").GetComponent<Text>();
            textPowerIntroduction = groupPower.Find("Introduction").GetComponent<Text>();
            textPowerAttack = groupPower.Find("Attack").GetComponent<Text>();

            groupEloquence = skillButtonGroup.Find("Eloquence");
            buttonEloquence = groupEloquence.Find("Image").GetComponent<Button>();
            textEloquenceName = groupEloquence.Find("Name").GetComponent<Text>();
            textEloquenceLevel = groupEloquence.Find("Level").GetComponent<Text>();
            textEloquenceIntroduction = groupEloquence.Find("Introduction").GetComponent<Text>();
            textEloquenceAttack = groupEloquence.Find("Attack").GetComponent<Text>();

            groupApologize = skillButtonGroup.Find("Apologize");
            buttonApologize = groupApologize.Find("Image").GetComponent<Button>();
            textApologizeName = groupApologize.Find("Name").GetComponent<Text>();
            textApologizeLevel = groupApologize.Find("Level").GetComponent<Text>();
            textApologizeIntroduction = groupApologize.Find("Introduction").GetComponent<Text>();
            textApologizeTitle = groupApologize.Find("Title").GetComponent<Text>();
            textApologizeCount = groupApologize.Find("Count").GetComponent<Text>();
            textApologizeCount = rootUI.transform.Find("UIGroup/TrainingType/Apologize/Count").GetComponent<Text>();

            CurrentClickSkill = TrainingType.Null;

            // At max level the notice dialog opens and nothing else happens. Max level means the
            // level is not below the preset count, e.g. level 10 with 10 presets. Otherwise the
            // panel switches to Power, and a cost dialog follows only when no session runs; during
            // any session a click just shows the details.
            buttonPower.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");

                if(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel>=Preset<HPPreset>.Length)//如果已達到最大等級
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(21).text, () => 
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }

                CurrentClickSkill = TrainingType.Power;
                ShowSkillData(CurrentClickSkill);

                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == (int)TrainingType.Null)
                {
                    int currentHpLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
                    // Cost grows by 100 coins per level, so level 3 costs 300. If the player holds
                    // fewer coins, only the shortfall dialog opens.
                    int money = currentHpLevel * 100;

                    string moneyDialog = string.Format(Preset<SystemPreset>.Find(80).text, money.ToString());
                    if (money > MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money)
                    {
                        MonoInstance<GameManager>.GetInstance().OpenDialog1Button(moneyDialog, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        });
                        return;
                    }
                    // Reads currentPowerPreset, which UpdateData sets from the current level. Show
                    // runs UpdateData, so the time quoted matches the level on screen.
                    string confirmContent = string.Format(Preset<SystemPreset>.Find(20).text, currentHpLevel + 1, currentPowerPreset.time.ToString(), money.ToString());
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(confirmContent, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // Training state is written and saved before coins are deducted. It is
                        // stored as an integer and cast back to TrainingType elsewhere.
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining = (int)TrainingType.Power;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsTraining();

                        // The session ends at now plus the preset's time in minutes. A time of 30
                        // gives a completion time 30 minutes ahead, which CalculateCountdown later
                        // compares against DateTime.Now.
                        MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime =
                            DateTime.Now.AddMinutes(currentPowerPreset.time);
                        MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.Save();

                        // The negative amount deducts the cost, then money listeners are notified
                        // so other screens refresh. UpdateData re-reads the presets and switches
                        // the panel to the new session's countdown.
                        MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-money);
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                        MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Notify();

                        UpdateData();
                    }, () =>
                    {
                        // Declining clears the selection so the panel falls back to the sleep
                        // image.
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        CurrentClickSkill = TrainingType.Null;
                        ShowSkillData(CurrentClickSkill);
                    });
                }
            });

            // Same flow as Power, but with the Eloquence level, presets and text entry 22; the
            // cost is again level times 100.
            buttonEloquence.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel >= Preset<EloquencePreset>.Length)//如果已達到最大等級
                {
                    MonoInstance<GameManager>.GetInstance().OpenDialog1Button(Preset<SystemPreset>.Find(21).text, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    });
                    return;
                }

                CurrentClickSkill = TrainingType.Eloquence;
                ShowSkillData(CurrentClickSkill);

                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == (int)TrainingType.Null)
                {
                    int currentEloquenceLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
                    int money = currentEloquenceLevel * 100;

                    string moneyDialog = string.Format(Preset<SystemPreset>.Find(80).text, money.ToString());
                    if (money > MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money)
                    {
                        MonoInstance<GameManager>.GetInstance().OpenDialog1Button(moneyDialog, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        });
                        return;
                    }

                    string confirmContent = string.Format(Preset<SystemPreset>.Find(22).text, currentEloquenceLevel + 1, currentEloquencePreset.time.ToString(), money.ToString());
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(confirmContent, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining = (int)TrainingType.Eloquence;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsTraining();

                        MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime =
                            DateTime.Now.AddMinutes(currentEloquencePreset.time);
                        MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.Save();

                        MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(-money);
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                        MonoInstance<MainManager>.GetInstance().observerEvent.MoneyUpdate.Notify();

                        UpdateData();
                    }, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        CurrentClickSkill = TrainingType.Null;
                        ShowSkillData(CurrentClickSkill);
                    });
                }
            });

            // Apologize has no paid session, so a click only shows how many apologies remain for
            // the next level.
            buttonApologize.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                CurrentClickSkill = TrainingType.Apologize;
                ShowSkillData(CurrentClickSkill);
            });

            // Runs when AdsTraining is notified. With more than 600 seconds left the remaining
            // time is halved, otherwise the session completes: 1800 s becomes 900 s, while 480 s
            // finishes at once. Both branches use the timeDiff frozen before the prompt, then
            // unfreeze the countdown.
            MonoInstance<MainManager>.GetInstance().observerEvent.AdsTraining.Register(() =>
            {
                
                if (timeDiff.TotalSeconds > 600) {
                    ReduceTrainingTimeToHalf();
                } else {
                    CompleteTraining();
                }
                isAskingForSpeedUp = false;
            });
            buttonSpeedUp.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                // Preview of the halved time, so 1800 s shows 00:15:00. Dialog 79 with that time
                // is used above 600 s and dialog 78 otherwise, matching the branch in the ad
                // handler.
                double secondsWhenCutToHalf = timeDiff.TotalSeconds * 0.5;
                TimeSpan timeWhenCutToHalf = TimeSpan.FromSeconds(secondsWhenCutToHalf);
                string timeText = $"{timeWhenCutToHalf.Hours.ToString("00")}:{timeWhenCutToHalf.Minutes.ToString("00")}:{timeWhenCutToHalf.Seconds.ToString("00")}";
                string dialogText = timeDiff.TotalSeconds > 600 ? string.Format(Preset<SystemPreset>.Find(79).text, timeText) : Preset<SystemPreset>.Find(78).text;
                TrainingType type = (TrainingType)MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining;

                if (type == TrainingType.Null)
                {
                    return;
                }

                // The flag is set before the dialog opens, which freezes the countdown so the
                // session cannot end or shrink while the prompt is up.
                if (type == TrainingType.Power || type == TrainingType.Eloquence) { //對學習才加速
                    isAskingForSpeedUp = true;
                    MonoInstance<GameManager>.GetInstance().OpenDialog2Button(dialogText, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // The session may have finished while the prompt was open, so IsTraining
                        // is checked again here; without it the ad would be shown for a session
                        // that no longer exists. The countdown is no longer frozen either, or the
                        // next session would never finish.
                        if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == (int)TrainingType.Null) //上完學後打開有可能會發生的狀況
                        {
                            isAskingForSpeedUp = false;
                            return;
                        }
                        MonoInstance<GameManager>.GetInstance().OpenRewardAds(AdmobManager.RewardType.Training);
                    }, () => {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.Save();
                        isAskingForSpeedUp = false;
                    });
                }
            });

            // Cancel asks for confirmation, then clears the session through CancelTraining; no
            // coins are returned there.
            buttonCancel.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<SystemPreset>.Find(47).text, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    CancelTraining();
                }, () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                });
            });

            //一開始就先找睡眠圖片，退出才不會爆掉
            spriteSleep = Resources.Load<Sprite>(@"Art/UI/BaseUI/005_Training/normal_big");

            // Static names, introductions and button labels are set once here. Level-dependent
            // texts wait for UpdateData, which Show runs.
            InitUIText();
            SetBGCloseButton();
            Hide(false);
        }

        /// <summary>
        /// Unfreezes the countdown from outside this class. Without it, a speed-up flow that ends
        /// with neither AdsTraining nor a dialog choice would keep creeping the completion time
        /// forward every frame.
        /// </summary>
        public void ResetAskingForAdState() {
            isAskingForSpeedUp = false;
        }

        public override void Release()
        {

        }
        /// <summary>
        /// Does nothing when no session runs. Otherwise the countdown is checked every frame even
        /// while hidden, so a session can complete while another screen is shown; the label is
        /// redrawn only when visible.
        /// </summary>
        public override void Update()
        {
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == (int)TrainingType.Null)
            {
                return;
            }

            CalculateCountdown();
            if (IsVisible() == true)
            {
                UpdateCountdownText();
            }
        }
        /// <summary>
        /// Refreshes data before the base class shows the root, so the panel never appears with
        /// stale levels or null presets.
        /// </summary>
        public override void Show(bool FadeIn = false,bool moveUp = false)
        {
            UpdateData();
            base.Show(FadeIn,moveUp);
        }

        /// <summary>
        /// Looks up each skill's preset by its current level and fills the level and attack texts.
        /// It then resets the panel to the session in progress, or to the sleep image when none
        /// runs.
        /// </summary>
        private void UpdateData()
        {
            int currentHpLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;

            currentPowerPreset = Preset<HPPreset>.Find(currentHpLevel);
            textPowerAttack.text = string.Format(Preset<SystemPreset>.Find(40).text, currentPowerPreset.atk.ToString());
            textPowerLevel.text = string.Format(Preset<SystemPreset>.Find(46).text, MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel.ToString());

            int currentEloquenceLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;

            currentEloquencePreset = Preset<EloquencePreset>.Find(currentEloquenceLevel);
            textEloquenceAttack.text = string.Format(Preset<SystemPreset>.Find(40).text, currentEloquencePreset.atk.ToString());
            textEloquenceLevel.text = string.Format(Preset<SystemPreset>.Find(46).text, MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel.ToString());

            int currentApologizeLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel;

            currentApologizePreset = Preset<ApologizePreset>.Find(currentApologizeLevel);

            int currentApologizeCount = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeCount;

            textApologizeTitle.text = string.Format("<color=blue>{0}</color>",currentApologizePreset.title);
            // The count is capped for display, so 120 shows as 99+.
            string currentApologizeCountText = currentApologizeCount > 99 ? 99.ToString() + "+" : currentApologizeCount.ToString();
            textApologizeCount.text = string.Format(Preset<SystemPreset>.Find(36).text, currentApologizeCountText);
            textApologizeLevel.text = string.Format(Preset<SystemPreset>.Find(46).text, MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel.ToString());

            CurrentClickSkill = (TrainingType)MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining;
            ShowSkillData(CurrentClickSkill);//重新顯示

        }

        private void InitUIText()
        {
            textPowerName.text = Preset<SystemPreset>.Find(43).text;
            textEloquenceName.text = Preset<SystemPreset>.Find(44).text;
            textApologizeName.text = Preset<SystemPreset>.Find(45).text;

            textPowerIntroduction.text = Preset<SystemPreset>.Find(37).text;
            textEloquenceIntroduction.text = Preset<SystemPreset>.Find(38).text;
            textApologizeIntroduction.text = Preset<SystemPreset>.Find(39).text;

            textBtnSpeedUp.text = Preset<SystemPreset>.Find(41).text;
            textBtnCancel.text = Preset<SystemPreset>.Find(42).text;

        }

        /// <summary>
        /// While the prompt is open, adds this frame's Time.deltaTime to the completion time, so
        /// its gap to DateTime.Now stays the same and timeDiff keeps its old value. Otherwise it
        /// recomputes timeDiff and completes the session once that is zero or negative.
        /// </summary>
        private void CalculateCountdown() {
            if (isAskingForSpeedUp) {
                double deltaTime = Time.deltaTime;
                DateTime newTime = MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime;
                newTime = newTime.AddSeconds(deltaTime);
                MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime = newTime;
                return;
            }
            timeDiff = MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime - DateTime.Now;
            if(timeDiff<= TimeSpan.Zero)
            {
                CompleteTraining();
            }
        }
        private void UpdateCountdownText()
        {
            // In Apologize mode the label holds the remaining-apologies text, and with Null it is
            // hidden, so neither case is overwritten.
            if(CurrentClickSkill == TrainingType.Apologize || CurrentClickSkill == TrainingType.Null)
            {
                return;
            }

            // Prints only the Hours, Minutes and Seconds parts, e.g. 01:05:09 for 3909 seconds.
            textCountdown.text = string.Format("{0}:{1}:{2}", timeDiff.Hours.ToString("00"), timeDiff.Minutes.ToString("00"), timeDiff.Seconds.ToString("00"));
        }

        /// <summary>
        /// The detail image reuses the clicked button's own sprite. The countdown and both buttons
        /// show only when the displayed type is the one in training, so viewing Power during an
        /// Eloquence session hides them.
        /// </summary>
        private void ShowSkillData(TrainingType type)
        {
            bool isApology = false;

            switch (type)
            {
                case TrainingType.Power:
                    currentSkillImage.sprite = buttonPower.image.sprite;
                    break;
                case TrainingType.Eloquence:
                    currentSkillImage.sprite = buttonEloquence.image.sprite;
                    break;
                case TrainingType.Apologize:
                    currentSkillImage.sprite = buttonApologize.image.sprite;

                    // Remaining apologies are the preset's target minus the current count, so a
                    // target of 5 with a count of 2 gives 3.
                    int remainingApologies = (int)(currentApologizePreset.time - MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeCount);
                    string content = string.Format(Preset<SystemPreset>.Find(8).text, remainingApologies.ToString());

                    textCountdown.text = content;

                    isApology = true;
                    break;
                default:
                    currentSkillImage.sprite = spriteSleep;
                    break;
            }

            if (isApology == false)//正在訓練
            {
                bool isActive = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining == (int)type && type != TrainingType.Null;
                textCountdown.gameObject.SetActive(isActive);
                buttonSpeedUp.gameObject.SetActive(isActive);
                buttonCancel.gameObject.SetActive(isActive);
            }
            else//練習中
            {
                // Apologize always shows its count label but never the speed-up or cancel buttons.
                textCountdown.gameObject.SetActive(true);
                buttonSpeedUp.gameObject.SetActive(false);
                buttonCancel.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// Applies the reward for the session type held in the save flag. Any other value, Null
        /// included, returns before CancelTraining, so nothing is cleared or saved.
        /// </summary>
        public void CompleteTraining()
        {
            TrainingType currentTrainingType =(TrainingType)MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining;
            int levelUp = 0;
            switch (currentTrainingType)
            {
                case TrainingType.Power:
                    // The level is incremented, then clamped to 1 through the preset count, so
                    // with 10 presets level 10 stays 10. It is saved before the preset and the
                    // dialog read it.
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel++;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel = Mathf.Clamp(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel, 1, Preset<HPPreset>.Length);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveHpLevel();
                    CatCafeAnalytics.TrainingHpEvent(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel);
                    currentPowerPreset = Preset<HPPreset>.Find(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel);
                    // The dialog closures capture levelUp, so the message shows the level reached
                    // even when the dialog runs later.
                    levelUp = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
                    // When another screen is active, the message is queued on CharacterUI and its
                    // confirm button dequeues the next one; on this screen it opens at once.
                    if(MonoInstance<MainManager>.GetInstance().GetCurrentUIState() != UIState.ePersonalUI) {
                        Core.GetUI<CharacterUI>().EnqueueDialogue(new Action(() => {
                            Singleton<AudioController>.Instance.PlayOneShot("SE06");
                            string content1 = string.Format(Preset<SystemPreset>.Find(11).text, levelUp.ToString());
                            MonoInstance<GameManager>.GetInstance().OpenDialog3Button(content1, () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                Core.GetUI<CharacterUI>().DequeueDialogue();
                            }, string.Empty);
                        }));
                    } else {
                        Singleton<AudioController>.Instance.PlayOneShot("SE06");
                        string content1 = string.Format(Preset<SystemPreset>.Find(11).text, levelUp.ToString());
                        MonoInstance<GameManager>.GetInstance().OpenDialog3Button(content1, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        }, string.Empty);
                    }
                    break;

                // Same as Power, but with the Eloquence level, its save call, its analytics event
                // and text entry 12.
                case TrainingType.Eloquence:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel++;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel = Mathf.Clamp(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel, 1, Preset<EloquencePreset>.Length);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveEloquenceLevel();
                    CatCafeAnalytics.TrainingIntEvent(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel);
                    currentEloquencePreset = Preset<EloquencePreset>.Find(MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel);
                    levelUp = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
                    if(MonoInstance<MainManager>.GetInstance().GetCurrentUIState() != UIState.ePersonalUI) {
                        Core.GetUI<CharacterUI>().EnqueueDialogue(new Action(() => {
                            Singleton<AudioController>.Instance.PlayOneShot("SE06");
                            string content2 = string.Format(Preset<SystemPreset>.Find(12).text, levelUp.ToString());
                            MonoInstance<GameManager>.GetInstance().OpenDialog3Button(content2, () =>
                            {
                                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                                Core.GetUI<CharacterUI>().DequeueDialogue();
                            }, string.Empty);
                        }));
                    } else {
                        Singleton<AudioController>.Instance.PlayOneShot("SE06");
                        string content2 = string.Format(Preset<SystemPreset>.Find(12).text, levelUp.ToString());
                        MonoInstance<GameManager>.GetInstance().OpenDialog3Button(content2, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        }, string.Empty);
                    }
                    break;

                default:
                    return;
            }

            // Clears the flag, zeroes timeDiff and refreshes the texts with the new level before
            // achievements are checked.
            CancelTraining();
            
            Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

        }

        /// <summary>
        /// Halves the remaining time and measures it from now: with 1800 s left, the completion
        /// time becomes 900 s from now and is saved at once.
        /// </summary>
        public void ReduceTrainingTimeToHalf() {
            timeDiff = TimeSpan.FromSeconds(timeDiff.TotalSeconds * 0.5);
            MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.CompleteTime = DateTime.Now.Add(timeDiff);
            MonoInstance<GameManager>.GetInstance().SaveSystem.TrainingCompleteTimeData.Save();
        }

        /// <summary>
        /// Clearing and saving the flag stops Update from counting, and UpdateData then shows the
        /// sleep state.
        /// </summary>
        public void CancelTraining()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsTraining = (int)TrainingType.Null;
            MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveIsTraining();

            timeDiff = TimeSpan.Zero;//重設時間差
            
            UpdateData();
        }
    }
}
