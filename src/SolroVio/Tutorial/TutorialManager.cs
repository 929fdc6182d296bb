/*
 * Runs a scripted tutorial scene whose starting point comes from saved tutorial progress. Start
 * builds this scene's UIs and systems, wires the boss and level-up observer events, loads the
 * clerk expression sprites and looks up mask transforms by path. It then starts the coroutine for
 * the saved TutorialState. Each stage is a chain of MEC coroutines that shows numbered
 * TutorialPreset lines, waits for a tap or for a UI or PK-system state, and moves masks or sibling
 * order so one control stands out. Checkpoints write the next TutorialState to the save system, so
 * a relaunch resumes at that stage. OpenUI and ShowUI keep one panel tracked in nowShowUI, and the
 * lottery and GetReward paths grant items through the game manager's save system.
 */
using DG.Tweening;
using SolroVio;
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// Registers itself as the scene instance in Start. It exposes observerEvent, Factory and
    /// bossAppear as the state other scene code can read.
    /// </summary>
    public class TutorialManager : GameSceneManager<TutorialManager>
    {
        /// <summary>
        /// Parent for ClickObjectUI. It is kept apart from uiCanvasControl so OpenUI can switch the
        /// click-object root on and off without touching the panels.
        /// </summary>
        [Header("物件點擊Canvas元件")]
        [SerializeField] protected GameObject spriteCanvasControl;
        /// <summary>
        /// TopUI is created under this canvas rather than under uiCanvasControl.
        /// </summary>
        [Header("使用者訊息Canvas元件")]
        public GameObject UserCanvasControl;

        /// <summary>
        /// The last panel passed to ShowUI. OpenUI hides it before showing the next one. It is null
        /// until the first OpenUI call in Start.
        /// </summary>
        private IUserInterface nowShowUI;
        /// <summary>
        /// The state most recently chosen by OpenUI. A repeated request for the same state is
        /// compared against it and falls back to the character UI.
        /// </summary>
        private UIState nowSelectUI;

        private ClickObjectUI clickObjectUI;      // 物件點擊
        private CharacterUI characterUI;          // 人物介面
        private ClerkUI clerkUI;                  // 店員介面
        private BossAppearUI bossAppearUI;        // Boss登場
        private CustomerPKUI customerPKUI;        // 魔王PK
        private LotteryUI lotteryUI;              // 抽卷
        private TopUI topUI;                      // 頂端UI
        private BottomUI bottomUI;                // 底部UI
        private LoadingUI loadingUI;              // 讀取畫面

        private CustomerPKSystem customerPKSystem;
        private TrainingSystem trainingSystem;

        private BGCanvasSystem bGCanvasSystem;

        /// <summary>
        /// Created with the instance so Start can register handlers before the Level_1 branch or a
        /// stage coroutine calls Notify.
        /// </summary>
        public ObserverEvent observerEvent = new ObserverEvent();

        public Factory Factory { get; private set; }

        /// <summary>
        /// Set by the BossAppear handler and cleared by the BossPkEnd handler, so it reads true
        /// between those two notifications.
        /// </summary>
        public bool bossAppear { get; private set; }

        /// <summary>
        /// The clerk expression sprites are filled in Start from Resources and passed to
        /// characterUI.SetExpression by the stage coroutines. Resources.Load returns null for a
        /// path with no asset.
        /// </summary>
        private Sprite expression_1;
        private Sprite expression_2;
        private Sprite expression_3;
        private Sprite expression_6;
        private Sprite expression_7;
        private Sprite expression_8;
        private Sprite expression_9;

        /// <summary>
        /// An overlay that the stages switch on and off. A sibling placed after it in the hierarchy
        /// draws above it, which Level_1 uses to raise addCustomerTrans.
        /// </summary>
        private Transform tutorialMask;
        private Transform addCustomerTrans;
        private GameObject bossAppearAnim;

        /// <summary>
        /// The mask and the two option buttons inside CustomerPKUI/SelectOption. OpenHpPKButtonMask
        /// and OpenTalkPKButtonMask reorder the buttons around this mask.
        /// </summary>
        private Transform pkButtonMask;
        private Transform pkHpButton;
        private Transform pkTalkButton;

        /// <summary>
        /// Masks on the bottom bar, the clerk purchase group and TopUI. They are toggled by Level_3
        /// and by the PK stages.
        /// </summary>
        private GameObject clerkButtonMask;
        private GameObject buyClerkButtonMask;
        private GameObject bossTalkMask;

        private static Action pk;

        /// <summary>
        /// Setup runs in a fixed order: register the instance, create the UIs and systems, hook the
        /// events, open the first panel, cache the sprites and transforms, then branch on the saved
        /// state.
        /// </summary>
        private void Start()
        {
            // Done first, so code reached from the steps below can already find this instance.
            SetMonoInstance(this);

            Factory = new Factory();

            // Each UI is created under a canvas chosen here. TopUI goes to UserCanvasControl,
            // ClickObjectUI goes to spriteCanvasControl, and the rest go to uiCanvasControl.
            bottomUI = Core.AddUI<BottomUI>(uiCanvasControl);
            topUI = Core.AddUI<TopUI>(UserCanvasControl);
            characterUI = Core.AddUI<CharacterUI>(uiCanvasControl);
            clerkUI = Core.AddUI<ClerkUI>(uiCanvasControl);
            bossAppearUI = Core.AddUI<BossAppearUI>(uiCanvasControl);
            customerPKUI = Core.AddUI<CustomerPKUI>(uiCanvasControl);
            lotteryUI = Core.AddUI<LotteryUI>(uiCanvasControl);
            clickObjectUI = Core.AddUI<ClickObjectUI>(spriteCanvasControl);
            loadingUI = Core.AddUI<LoadingUI>(uiCanvasControl);

            Core.AddSystem<CustomerSystem>();
            customerPKSystem = Core.AddSystem<CustomerPKSystem>();
            trainingSystem = Core.AddSystem<TrainingSystem>();

            // Runs when a stage calls BossAppear.Notify. It flags the boss phase, asks GameManager
            // to set the training level, switches the music clip and opens the boss panel.
            observerEvent.BossAppear.Register(() =>
            {
                bossAppear = true;
                MonoInstance<GameManager>.GetInstance().SetUtageTrainingLevel();
                Singleton<AudioController>.Instance.OnPlayClip("BGM03");
                OpenUI(UIState.eBossAppearUI);
            });
            // Clears the boss flag, switches the music clip back and returns to the character
            // panel.
            observerEvent.BossPkEnd.Register(() =>
            {
                bossAppear = false;
                Singleton<AudioController>.Instance.OnPlayClip("BGM01");
                OpenUI(UIState.eCharacterUI);
            });
            // Rebuilds the normal and boss customer presets after a level change. The Level_1
            // reset triggers this right after forcing the level to 1.
            observerEvent.PlayerLevelUp.Register(() =>
            {
                Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
                Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
            });

            // The character panel is opened before any stage coroutine starts, so nowShowUI is set
            // when the first OpenUI inside a stage hides it.
            OpenUI(UIState.eCharacterUI);
            Singleton<AudioController>.Instance.OnPlayClip(bgm);
            Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
            Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
            Core.GetUI<TopUI>().UpdateTicketDisplay();

            // Each expression sprite comes from this Resources folder plus a fixed file name.
            var prefix = "TalkScenario/Texture/Character/Clerk/";

            expression_1 = Resources.Load<Sprite>($"{prefix}S001");
            expression_2 = Resources.Load<Sprite>($"{prefix}S002");
            expression_3 = Resources.Load<Sprite>($"{prefix}S003");
            expression_3 = Resources.Load<Sprite>($"{prefix}S003");
            expression_6 = Resources.Load<Sprite>($"{prefix}S006");
            expression_7 = Resources.Load<Sprite>($"{prefix}S007");
            expression_8 = Resources.Load<Sprite>($"{prefix}S008");
            expression_9 = Resources.Load<Sprite>($"{prefix}S009");

            // Transform.Find returns null for a missing path. The lookups that then read
            // .gameObject need every one of these children to exist under uiCanvasControl.
            tutorialMask = uiCanvasControl.transform.Find("TutorialMask");
            addCustomerTrans = uiCanvasControl.transform.Find("AddCustomer");
            bossAppearAnim = uiCanvasControl.transform.Find("BossAppearUI").gameObject;

            pkButtonMask = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/TutorialMask");
            pkHpButton = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/HpButton");
            pkTalkButton = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/TalkButton");

            clerkButtonMask = uiCanvasControl.transform.Find("BottomUI/BG/TutorialMask").gameObject;
            buyClerkButtonMask = uiCanvasControl.transform.Find("ClerkUI/GroupUI/TutorialMask").gameObject;
            bossTalkMask = uiCanvasControl.transform.Find("TopUI/Mask").gameObject;

            // Starts one stage coroutine from the saved state. Any value without a case, such as
            // Done, starts none, so the scene stays on the character panel.
            switch ((TutorialState)MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.State)
            {
                case TutorialState.Level_1:
                    {
                        // Level_1 resets the saved customer list, level, experience and money
                        // before the first dialogue, so the tutorial always begins from the same
                        // values.
                        MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.IDs.Clear();
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level = 1;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.LevelExp = 0;
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money = 0;

                        // Notifies after the reset so every listener refreshes from the new
                        // values. The level-up handler rebuilds the customer presets.
                        observerEvent.PlayerLevelUp.Notify();
                        observerEvent.PlayerExpUp.Notify();
                        observerEvent.MoneyUpdate.Notify();
                        // Grants six lottery tickets for the lottery step at the end of Level_1,
                        // then saves the player data.
                        MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(6);
                        MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();
                        Timing.RunCoroutine(_TutorialProcess_Level_1());
                    }
                    break;
                case TutorialState.Level_2_1:
                    {
                        Timing.RunCoroutine(_TutorialProcess_Level_2_1());
                        // Both boss stages move TopUI under UserCanvas/RootUI/MaskUI. A resume at
                        // Level_2_1 or at Level_2_2 therefore gets the same layout.
                        Transform trans = uiCanvasControl.transform.Find("TopUI");
                        trans.SetParent(GameObject.Find("UserCanvas/RootUI/MaskUI").transform);
                    }
                    break;
                case TutorialState.Level_2_2:
                    {
                        Timing.RunCoroutine(_TutorialProcess_Level_2_2());
                        Transform trans = uiCanvasControl.transform.Find("TopUI");
                        trans.SetParent(GameObject.Find("UserCanvas/RootUI/MaskUI").transform);
                    }
                    break;
                case TutorialState.Level_3:
                    {
                        Timing.RunCoroutine(_TutorialProcess_Level_3());
                    }
                    break;
                case TutorialState.Level_4:
                    {
                        Timing.RunCoroutine(_TutorialProcess_Level_4());
                    }
                    break;
            }

            // Runs after the stage branch on every start, whatever the saved state is.
            MonoInstance<GameManager>.GetInstance().SaveSystem.SavePreviousLoginTime();
        }

        /// <summary>
        /// Only these three UIs get a per-frame Update call from this manager.
        /// </summary>
        protected void Update()
        {
            bossAppearUI.Update();
            clickObjectUI.Update();
            lotteryUI.Update();
        }

        /// <summary>
        /// 取得目前選擇的UI頁面
        /// </summary>
        public UIState GetCurrentUIState()
        {
            // Returns the state chosen by the last OpenUI call. This may differ from the requested
            // state because of the toggle rule in OpenUI.
            return nowSelectUI;
        }

        /// <summary>
        /// 打開遊戲中的介面
        /// </summary>
        public void OpenUI(UIState uiState)
        {
            // Requesting the state that is already selected falls back to the character panel. For
            // example, calling OpenUI(eClerkUI) twice shows the clerk panel and then the character
            // panel, which lets one button both open and close a panel.
            var state = uiState;
            if (nowSelectUI == uiState) state = UIState.eCharacterUI;

            // Hides the current panel with Hide(false) before the next one shows. Without this
            // step two panels would be visible together.
            if (nowShowUI != null)
            {
                nowShowUI.Hide(false);
            }

            // The click-object canvas root is active only while the character panel is the chosen
            // state.
            clickObjectUI.SetActiveCanvasRoot(state == UIState.eCharacterUI);

            // The character and boss panels fade without moving up. The PK panel uses neither
            // effect. The clerk and lottery panels take ShowUI's defaults, which fade and move up.
            // A state with no case here shows nothing but is still recorded below.
            switch (state)
            {
                case UIState.eCharacterUI:
                    ShowUI(characterUI, true, false);
                    break;

                case UIState.eClerkUI:
                    ShowUI(clerkUI);
                    break;

                case UIState.eBossAppearUI:
                    ShowUI(bossAppearUI, true, false);
                    break;

                case UIState.eCustomerPKUI:
                    ShowUI(customerPKUI, false, false);
                    break;

                case UIState.eLottery:
                    ShowUI(lotteryUI);
                    break;
            }

            // Records the resolved state rather than the requested one, so the toggle check above
            // compares against what is actually shown.
            nowSelectUI = state;
            // Lets CustomerSystem update its tap-button state after every panel change.
            Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        }

        /// <summary>
        /// 顯示UI
        /// 如果UI不一樣 則先關掉之前的UI
        /// 再打開選取的UI
        /// </summary>
        private void ShowUI(IUserInterface ui, bool fade = true, bool moveUp = true)
        {
            // Shows the panel with the given effects and makes it the one that the next OpenUI
            // call will hide.
            ui.Show(fade, moveUp);
            nowShowUI = ui;
        }

        /// <summary>
        /// 取得獎勵
        /// </summary>
        public void GetReward(RewardType reward, int count = 1)
        {
            // MiddleMoney, BigMoney, Exp_Small and Exp_Large grant the fixed amounts 100, 300, 3
            // and 10 and ignore count. Kanban, Exp, CoffeeBean, Cake and CatCoin use count. Only
            // the money and experience cases also call a playerData save here. A RewardType with
            // no case, such as Null, grants nothing.
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(100);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                    break;

                case RewardType.BigMoney:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(300);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                    break;

                case RewardType.Kanban:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddKanban(count);
                    break;

                case RewardType.Exp:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(count);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;

                case RewardType.CoffeeBean:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCoffeeBeans(count);
                    break;

                case RewardType.Cake:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCake(count);
                    break;

                case RewardType.CatCoin:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);
                    break;

                case RewardType.Exp_Small:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(3);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;

                case RewardType.Exp_Large:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(10);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;
            }
        }

        /// <summary>
        /// Polls once per frame until the primary mouse button or touch goes down, then plays a
        /// sound effect and ends. GetMouseButtonDown is true only in the frame of the press, so one
        /// tap completes one wait.
        /// </summary>
        IEnumerator<float> _WaitForTouch()
        {
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    break;
                }
                // In MEC, yielding 0 waits one frame before the next poll.
                yield return 0;
            }
        }

        /// <summary>
        /// Level_1 plays presets 1 through 10 with waits for taps. In between, it spawns one
        /// customer, highlights the money, level and lottery areas of TopUI, and raises the
        /// add-customer control above the mask. The coroutine ends once the lottery panel opens.
        /// The rest of the flow continues from LotteryButtonEvent.
        /// </summary>
        IEnumerator<float> _TutorialProcess_Level_1()
        {
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(1).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_1);
            // Every line is followed by a half-second pause before the tap wait begins. A tap
            // during the pause is not counted, so one tap cannot skip two lines.
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(2).text);
            characterUI.SetExpression(expression_3);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(3).text);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(4).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            // Adds customer 1 and polls each frame until its movement action becomes Leave. The
            // dialogue resumes only after that customer has left.
            var customer = Core.GetSystem<CustomerSystem>().AddCustomer(1);

            while (true)
            {
                if (customer.Movement.action == ENUM_CAIState.Leave)
                {
                    break;
                }
                yield return 0;
            }

            yield return Timing.WaitForSeconds(0.5f);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(5).text);

            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(6).text);
            // TopUI highlights one area at a time. The next call switches the highlight from Money
            // to Level, and TopUITutorial.Null turns it off.
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Money);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(7).text);
            characterUI.SetExpression(expression_2);
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Level);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(8).text);
            characterUI.SetExpression(expression_1);
            Core.GetUI<TopUI>().SetTutorialMask(false, TopUITutorial.Null);
            // Shows the mask and moves addCustomerTrans to the index just after it, so that
            // control draws above the mask.
            tutorialMask.gameObject.SetActive(true);
            addCustomerTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() + 1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(9).text);
            characterUI.SetExpression(expression_7);
            tutorialMask.gameObject.SetActive(false);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(10).text);
            characterUI.SetExpression(expression_1);
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Lottery);
            // Moves addCustomerTrans back to the first sibling slot once the highlight is no
            // longer needed.
            addCustomerTrans.SetSiblingIndex(0);
            yield return Timing.WaitForSeconds(0.5f);

            // 特別製作一排抽卷按鈕
            topUI.InitializeLotteryUIButton();

            // Routes the lottery buttons to LotteryButtonEvent, which draws a reward and then
            // hands control to _TutorialOver_Level_1.
            Core.GetUI<LotteryUI>().InitializeLotteryButtons(LotteryButtonEvent);

            // Waits for the player to open the lottery panel, then hides the talk box and the
            // TopUI highlight. This coroutine ends here.
            while (true)
            {
                if (Core.GetUI<LotteryUI>().IsVisible())
                {
                    characterUI.SetActiveTalk(false);
                    Core.GetUI<TopUI>().SetTutorialMask(false, TopUITutorial.Null);
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Saves Level_2_1 before the closing lines, so a relaunch after this point starts at the
        /// first boss stage, even if MainScene is never reached.
        /// </summary>
        IEnumerator<float> _TutorialOver_Level_1()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_2_1);
            characterUI.SetActiveTalk(true);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(11).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            // 等待點一下畫面
            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(12).text);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            // 等待點一下畫面
            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            CatCafeAnalytics.Help1Event();
            // Leaves the tutorial scene for MainScene after the second tap.
            MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
        }


        /// <summary>
        /// Handles one ticket press. It uses a ticket, locks the lottery, menu and background-close
        /// buttons, and enlarges the ticket. It then swaps in the reward sprite, shrinks the ticket
        /// back and restores the original sprite. It returns to the character panel, unlocks the
        /// buttons and opens the result dialog.
        /// </summary>
        void LotteryButtonEvent(Button ticketButton)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            // The roll is drawn before the tween starts, and the closure below uses this value.
            var chance = Tools.GetRandom(1, 101);

            // 當抽卷數達到上限6時,刷新回復時間
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                // This check runs before the decrement. It fires when the count is at 6 and the
                // ticket just used takes it to 5.
                Core.GetUI<LotteryUI>().RefreshCompleteTime();
            }

            // 使用卷軸
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(-1);
            var remainTicket = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            // Passes the new remaining count to TopUI so its ticket display matches the saved
            // count.
            Core.GetUI<TopUI>().SetTicketEnabled(remainTicket, false);

            // 先關閉抽卷UI上的按鈕
            Core.GetUI<LotteryUI>().SetButtonsInteractable(false);
            // These locks stay in place until the second tween completes, so no second ticket can
            // be pressed while the animation runs.
            Core.GetUI<BottomUI>().EnableMenuButton(false);
            Core.GetUI<LotteryUI>().SetBGCloseButtonInteractable(false);

            var buttonRectTrans = ticketButton.image.rectTransform;
            // The first tween scales to 1.8 over 0.2 seconds. Its OnComplete picks the reward and
            // starts the 0.7-second tween back to scale 1.
            buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(() =>
            {

                var reward = RewardType.Null;

                // 判斷機率
                int beginChance = 0;
                int endChance = 0;

                // Walks the cumulative ranges of LOTTERY_REWARD_CHANCE. For example, with weights
                // 50, 30 and 20 and a roll of 65: at i=0 the end is 50 and 65 is not within 0 to
                // 50. At i=1 the end is 80 and 65 is within 50 to 80, so the loop stops at i=1. A
                // roll above the total leaves reward as Null.
                for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; i++)
                {
                    endChance += ConstData.LOTTERY_REWARD_CHANCE[i];
                    if (chance > beginChance && chance <= endChance)
                    {
                        // Index i maps to RewardType value i+1, so the order of the chance array
                        // must match the order of the RewardType values that follow Null.
                        reward = (RewardType)(i + 1);
                        break;
                    }
                    else
                    {
                        beginChance = endChance;
                    }
                }

                var originSprite = ticketButton.image.sprite;
                // The original sprite is kept so the ticket can be restored after the reward is
                // shown.
                var sprite = Factory.GetRewardSprite(reward, ticketButton.image);

                // 獲得不同的獎勵圖片
                ticketButton.image.sprite = sprite;
                // Resizes the image to the reward sprite's own pixel size. The same is done again
                // after the original sprite is restored.
                ticketButton.image.SetNativeSize();

                buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete(() =>
                {

                    // 更換圖片為原來的圖片
                    ticketButton.image.sprite = originSprite;
                    ticketButton.image.SetNativeSize();

                    // 回到遊戲畫面
                    OpenUI(UIState.eCharacterUI);

                    // 再打開抽卷UI上的按鈕
                    Core.GetUI<LotteryUI>().SetButtonsInteractable(true);
                    Core.GetUI<BottomUI>().EnableMenuButton(true);
                    Core.GetUI<LotteryUI>().SetBGCloseButtonInteractable(true);

                    // 開啟獎勵對話窗
                    Singleton<AudioController>.Instance.PlayOneShot("SE06");

                    // Every tutorial draw grants a single unit. With a count of 1, the name below
                    // is shown without a multiplier.
                    var rewardCount = 1;

                    var okText = Preset<SystemPreset>.Find((int)SystemPreset.etext.CONTRACT_YES).text;
                    var rewardName = Factory.GetRewardName(reward);
                    rewardName = rewardCount > 1 ? string.Format("{0} x {1}", rewardName, rewardCount.ToString()) : rewardName;
                    // Inserts the reward name into the LOTTERY_RESULT preset text. The button
                    // label comes from the CONTRACT_YES preset.
                    var getReward = string.Format(Preset<SystemPreset>.Find((int)SystemPreset.etext.LOTTERY_RESULT).text, rewardName);

                    // 開啟提示訊息視窗
                    MonoInstance<GameManager>.GetInstance().OpenDialog3Button(getReward, () =>
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // The reward is granted only when the dialog button is pressed, not when
                        // the draw happens.
                        GetReward(reward, rewardCount);

                        topUI.UninitializeLotteryUIButton();
                        // Removes the special lottery buttons from TopUI, then runs the closing
                        // dialogue, which saves Level_2_1 and loads MainScene.
                        Timing.RunCoroutine(_TutorialOver_Level_1());
                    }, okText);
                });
            });
        }

        /// <summary>
        /// The first boss stage. It triggers the boss appearance, waits three seconds, returns to
        /// the character panel with the mask shown, and plays presets 13 through 17. It then starts
        /// _PKProcess_1.
        /// </summary>
        IEnumerator<float> _TutorialProcess_Level_2_1()
        {
            observerEvent.BossAppear.Notify();
            // The BossAppear handler has already opened the boss panel. This pause leaves time for
            // it before OpenUI switches back.
            yield return Timing.WaitForSeconds(3f);

            tutorialMask.gameObject.SetActive(true);
            OpenUI(UIState.eCharacterUI);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(13).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_6);
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(14).text);
            characterUI.SetExpression(expression_7);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(15).text);
            characterUI.SetExpression(expression_8);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(16).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(17).text);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            // Starts the PK step as a separate coroutine. This coroutine ends right after the
            // call.
            Timing.RunCoroutine(_PKProcess_1());
        }

        /// <summary>
        /// Runs one scripted boss fight with boss ID 34. It waits for the pre-fight talk to end,
        /// then spotlights the HP option. It waits for the PK system to reach PKing and then for
        /// the character panel to become visible. A win continues to _PKMiddle, and a loss replays
        /// this fight.
        /// </summary>
        IEnumerator<float> _PKProcess_1()
        {
            OpenUI(UIState.eBossAppearUI);
            bossAppearUI.Play("OverFade", 1f);
            customerPKSystem.SetBossID(34);
            customerPKSystem.BossTalkBefore();
            // The bossTalkMask covers TopUI while the boss is talking. It is lifted once the talk
            // ends so the PK option buttons can be used.
            bossTalkMask.SetActive(true);
            tutorialMask.gameObject.SetActive(false);

            // Polls each frame until the PK system leaves BossTalkBefore.
            while (true)
            {
                if (customerPKSystem.state != CustomerPKSystem.PKState.BossTalkBefore)
                {
                    break;
                }
                yield return 0;
            }
            bossTalkMask.SetActive(false);
            pkButtonMask.gameObject.SetActive(true);
            // Turns on the option mask and places the HP button above it and the talk button below
            // it, so only HP can be chosen.
            OpenHpPKButtonMask();

            // Polls each frame until the fight is in the PKing state.
            while (true)
            {
                if (customerPKSystem.state == CustomerPKSystem.PKState.PKing)
                {
                    break;
                }
                yield return 0;
            }

            // Covers TopUI again for the rest of the fight, then waits for the character panel to
            // become visible as the signal that the fight is over.
            bossTalkMask.SetActive(true);
            var waitForBackToCharacterUI = Timing.RunCoroutine(_WaitForBackToCharacterUI());
            yield return Timing.WaitUntilDone(waitForBackToCharacterUI);

            // Reads the result that CustomerPKSystem keeps on its game object after the fight.
            if (customerPKSystem.game.IsWin)
            {
                Timing.RunCoroutine(_PKMiddle());
            }
            else
            {
                characterUI.DisplayTalk(Preset<TutorialPreset>.Find(18).text);
                characterUI.SetExpression(expression_9);
                yield return Timing.WaitForSeconds(0.5f);

                var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
                yield return Timing.WaitUntilDone(waitForTouch);

                Singleton<AudioController>.Instance.OnPlayClip("BGM03");
                // On a loss it shows preset 18, restarts the music clip and starts a new run of
                // this same fight. The current run returns, so the fight repeats until it is won.
                Timing.RunCoroutine(_PKProcess_1());
            }
        }

        /// <summary>
        /// Saves Level_2_2 before the dialogue, so a relaunch after the first win starts at the
        /// second boss stage. It then plays presets 19 through 22 and starts that stage.
        /// </summary>
        IEnumerator<float> _PKMiddle()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_2_2);
            tutorialMask.gameObject.SetActive(false);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(19).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(20).text);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(21).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(22).text);
            characterUI.SetExpression(expression_7);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            Timing.RunCoroutine(_TutorialProcess_Level_2_2());
        }

        /// <summary>
        /// Runs the same appearance sequence as Level_2_1, with presets 23 and 24, and then starts
        /// _PKProcess_2. A resume from a saved Level_2_2 state enters the flow here.
        /// </summary>
        IEnumerator<float> _TutorialProcess_Level_2_2()
        {
            observerEvent.BossAppear.Notify();
            yield return Timing.WaitForSeconds(3f);

            tutorialMask.gameObject.SetActive(true);
            OpenUI(UIState.eCharacterUI);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(23).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(24).text);
            characterUI.SetActiveTalk(true);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            Timing.RunCoroutine(_PKProcess_2());
        }

        /// <summary>
        /// Matches _PKProcess_1 except that it uses boss ID 35, spotlights the talk option instead
        /// of HP, and continues to _PKEnd on a win.
        /// </summary>
        IEnumerator<float> _PKProcess_2()
        {
            OpenUI(UIState.eBossAppearUI);
            bossAppearUI.Play("OverFade", 1f);
            customerPKSystem.SetBossID(35);
            customerPKSystem.BossTalkBefore();
            bossTalkMask.SetActive(true);
            tutorialMask.gameObject.SetActive(false);

            while (true)
            {
                if (customerPKSystem.state != CustomerPKSystem.PKState.BossTalkBefore)
                {
                    break;
                }
                yield return 0;
            }
            bossTalkMask.SetActive(false);
            pkButtonMask.gameObject.SetActive(true);
            OpenTalkPKButtonMask();

            while (true)
            {
                if (customerPKSystem.state == CustomerPKSystem.PKState.PKing)
                {
                    break;
                }
                yield return 0;
            }

            bossTalkMask.SetActive(true);
            var waitForBackToCharacterUI = Timing.RunCoroutine(_WaitForBackToCharacterUI());
            yield return Timing.WaitUntilDone(waitForBackToCharacterUI);

            if (customerPKSystem.game.IsWin)
            {
                Timing.RunCoroutine(_PKEnd());
            }
            else
            {
                characterUI.DisplayTalk(Preset<TutorialPreset>.Find(18).text);
                characterUI.SetExpression(expression_9);
                yield return Timing.WaitForSeconds(0.5f);

                var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
                yield return Timing.WaitUntilDone(waitForTouch);

                Singleton<AudioController>.Instance.OnPlayClip("BGM03");
                // A loss restarts this second fight, not the first one.
                Timing.RunCoroutine(_PKProcess_2());
            }
        }

        /// <summary>
        /// Saves Level_3, plays presets 25 and 26, then starts the clerk stage in the same scene.
        /// </summary>
        IEnumerator<float> _PKEnd()
        {
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_3);
            tutorialMask.gameObject.SetActive(false);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(25).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(26).text);
            characterUI.SetExpression(expression_1);
            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            Timing.RunCoroutine(_TutorialProcess_Level_3());
        }

        /// <summary>
        /// Polls each frame until the character panel reports that it is visible. The PK stages use
        /// this as the signal that the fight is over.
        /// </summary>
        IEnumerator<float> _WaitForBackToCharacterUI()
        {
            while (true)
            {
                if (characterUI.IsVisible())
                {
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Shows preset 27, then clears and hides the talk box. It masks the bottom bar so the
        /// clerk button stands out, and preselects entry 2 in the clerk panel. Once that panel
        /// opens, it locks the clerk button and moves the highlight to the purchase group.
        /// </summary>
        IEnumerator<float> _TutorialProcess_Level_3()
        {
            tutorialMask.gameObject.SetActive(false);
            characterUI.SetActiveTalk(true);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(27).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.SetActiveTalk(false);
            // Clears the talk text as well as hiding the box, so an old line does not reappear the
            // next time the box is shown.
            characterUI.DisplayTalk(string.Empty);
            characterUI.SetExpression(expression_1);

            OpenClerkUIButtonMask();
            bottomUI.InitializeClerkButton();
            // Entry 2 is selected before the panel opens, so the panel shows that entry when the
            // player taps the clerk button.
            clerkUI.SetCurrentSelectionIndex(2);
            while (true)
            {
                if (clerkUI.IsVisible())
                {
                    break;
                }
                yield return 0;
            }

            // Once the clerk panel is open, the bottom clerk button is made uninteractable and its
            // mask is removed. The coroutine ends after the purchase mask is shown.
            bottomUI.UninteractClerkButton();
            clerkButtonMask.SetActive(false);

            OpenBuyClerkButtonMask();
        }

        /// <summary>
        /// Shows preset 28, then opens a two-button dialog with preset 29. Both buttons save Done
        /// and load MainScene, so the tutorial ends whichever one is chosen. Only the first button
        /// also calls OpenCommentURL.
        /// </summary>
        IEnumerator<float> _TutorialProcess_Level_4()
        {
            characterUI.SetActiveTalk(true);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(28).text);
            characterUI.SetExpression(expression_2);
            yield return Timing.WaitForSeconds(0.5f);

            // 等待點一下畫面
            var waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            CatCafeAnalytics.Help2Event();
            MonoInstance<GameManager>.GetInstance().OpenDialog2Button(Preset<TutorialPreset>.Find(29).text, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().OpenCommentURL();
                MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Done);
                MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
            }, () =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Done);
                MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
            });
        }

        #region 魔王對話戰

        /// <summary>
        /// Forwards to CustomerPKSystem.StartBossPK with the given boss ID.
        /// </summary>
        public void StartBossPK(int setBossID)
        {
            customerPKSystem.StartBossPK(setBossID);
        }

        /// <summary>
        /// Puts the talk button just before the mask and the HP button just after it in sibling
        /// order. Later siblings draw on top, so the HP button shows above the mask and the talk
        /// button sits under it.
        /// </summary>
        private void OpenHpPKButtonMask()
        {
            pkTalkButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() - 1);
            pkHpButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() + 1);
        }

        /// <summary>
        /// The mirror of OpenHpPKButtonMask: the talk button draws above the mask and the HP button
        /// sits under it.
        /// </summary>
        private void OpenTalkPKButtonMask()
        {
            pkTalkButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() + 1);
            pkHpButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() - 1);
        }

        #endregion

        #region 購買店員

        /// <summary>
        /// Shows the bottom-bar mask for the first step of Level_3.
        /// </summary>
        private void OpenClerkUIButtonMask()
        {
            clerkButtonMask.SetActive(true);
        }

        /// <summary>
        /// Shows the mask on the clerk purchase group for the last step of Level_3.
        /// </summary>
        private void OpenBuyClerkButtonMask()
        {
            buyClerkButtonMask.SetActive(true);
        }

        #endregion
    }
}
