/*
 * Runs the boss PK as a state machine that Update advances. StartBossPK shows the entrance for
 * APPEAR_SEC, then the boss's opening scenario plays; when it ends, the PK UI opens and the system
 * waits in SelectOption. Three events from the tutorial's ObserverEvent start the HP game, the
 * eloquence game or an apology, each only while in SelectOption. EndPK settles a finished game,
 * and StartApologize settles an apology. Both then show the reward for REWARD_SEC before returning
 * to Null and notifying BossPkEnd. Initialize must run first, because it stores the observerEvent
 * that every later step and Release use.
 */
using System;
using UnityEngine;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// 魔王PK (奧客對決) 的流程: 登場 → 對話 → 選項 → 小遊戲 / 道歉 → 結算 → 結束
    /// </summary>
    public class CustomerPKSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// In Null, Update does nothing and the option events are ignored. SelectOption has no
        /// Update work either: only an option event moves it on.
        /// </summary>
        public enum PKState
        {
            Null,
            Appear,         // 魔王登場畫面
            BossTalkBefore, // 魔王開場對話
            SelectOption,   // 等待選擇 體力 / 口才 / 道歉
            PKing,          // 小遊戲進行中
            Reward          // 顯示結算
        }

        // 登場畫面 3 秒 + 淡出 1 秒
        private const float APPEAR_SEC = 4f;

        // 結算框顯示時間
        private const float REWARD_SEC = 3f;

        public PKState state = PKState.Null;

        /// <summary>
        /// Holds the game from StartGame until the next StartGame replaces it.
        /// </summary>
        public IMiniGame game;

        private int bossID;
        private float waitSec;

        // 記下場景的事件, 場景關閉時也能解除註冊
        private ObserverEvent observerEvent;

        #region IGameSystem

        public void Initialize()
        {
            observerEvent = MonoInstance<TutorialManager>.GetInstance().observerEvent;
            observerEvent.BossHpPK.Register(StartHpPK);
            observerEvent.BossIntPK.Register(StartIntPK);
            observerEvent.BossApologizePK.Register(StartApologize);
        }

        public void Release()
        {
            observerEvent.BossHpPK.Remove(StartHpPK);
            observerEvent.BossIntPK.Remove(StartIntPK);
            observerEvent.BossApologizePK.Remove(StartApologize);
        }

        public void Update()
        {
            switch (state)
            {
                case PKState.Appear:
                    // Counted down by frame time; with frames of 1/30 s the talk starts on about
                    // the 120th frame.
                    waitSec -= Time.deltaTime;
                    if (waitSec <= 0)
                    {
                        BossTalkBefore();
                    }
                    break;

                case PKState.BossTalkBefore:
                    // 對話結束後打開PK畫面
                    if (MonoInstance<GameManager>.GetInstance().IsScenarioEnd())
                    {
                        MonoInstance<TutorialManager>.GetInstance().OpenUI(UIState.eCustomerPKUI);
                        Core.GetUI<CustomerPKUI>().BossIdleImage(bossID);
                        state = PKState.SelectOption;
                    }
                    break;

                case PKState.PKing:
                    // The mini-game is stepped before IsEnd is checked, so the frame that finishes
                    // it also settles it.
                    game.Update();
                    if (game.IsEnd)
                    {
                        EndPK();
                    }
                    break;

                case PKState.Reward:
                    waitSec -= Time.deltaTime;
                    if (waitSec <= 0)
                    {
                        // The state goes back to Null before BossPkEnd is sent, so a handler of
                        // that event can start a new PK.
                        state = PKState.Null;
                        observerEvent.BossPkEnd.Notify();
                    }
                    break;
            }
        }

        #endregion

        #region 開始

        /// <summary>
        /// 魔王登場, 登場畫面結束後開始對話
        /// </summary>
        public void StartBossPK(int setBossID)
        {
            // The boss is marked as seen as soon as the entrance starts, even if the PK never
            // reaches a result.
            SetBossID(setBossID);
            state = PKState.Appear;
            waitSec = APPEAR_SEC;
        }

        /// <summary>
        /// 設定魔王, 並記錄已出現過 (圖鑑用)
        /// </summary>
        public void SetBossID(int setBossID)
        {
            bossID = setBossID;

            // Boss IDs start at 1, so boss 3 uses slot 2.
            DefeatCountData data = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[bossID - 1];
            data.HasAppeared = true;
            data.SaveHasAppeared();
        }

        /// <summary>
        /// 魔王開場對話
        /// </summary>
        public void BossTalkBefore()
        {
            state = PKState.BossTalkBefore;
            observerEvent.BossTalkBefore.Notify();
            MonoInstance<GameManager>.GetInstance().PlayScenario(string.Format("Boss{0}_Before", bossID));
        }

        #endregion

        #region 選項

        // 體力對戰
        private void StartHpPK()
        {
            if (state != PKState.SelectOption)
            {
                return;
            }

            StartGame(new TouchGame(bossID));
        }

        // 口才對戰
        private void StartIntPK()
        {
            if (state != PKState.SelectOption)
            {
                return;
            }

            StartGame(new TouchPlusGame(bossID));
        }

        private void StartGame(IMiniGame setGame)
        {
            game = setGame;
            Core.GetUI<CustomerPKUI>().SetTimeTextColor(0);
            state = PKState.PKing;
        }

        /// <summary>
        /// 道歉: 累計道歉次數 (到達門檻升級), 沒有對戰結算
        /// </summary>
        private void StartApologize()
        {
            if (state != PKState.SelectOption)
            {
                return;
            }

            PlayerData playerData = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData;

            // 次數為累計值, 各等級的 time 為累計門檻
            playerData.ApologizeCount++;
            // The threshold is read for the level before it rises. If level 1's time is 5, the
            // fifth apology in total raises the level to 2. Each apology raises it by one at most,
            // and the level stops at the preset table's Length.
            if (playerData.ApologizeCount >= (int)Preset<ApologizePreset>.Find(playerData.ApologizeLevel).time
                && playerData.ApologizeLevel < Preset<ApologizePreset>.Length)
            {
                playerData.ApologizeLevel++;
            }
            playerData.SaveApologizeLevel();

            observerEvent.BossTalkAfter.Notify();
            // An apology changes no money, exp or love, so a new, unset Reward is shown.
            Core.GetUI<CustomerPKUI>().SetRewardText(new Reward());
            ShowReward();
        }

        #endregion

        #region 結算

        private void EndPK()
        {
            game.Release();
            observerEvent.BossTalkAfter.Notify();

            BossCustomersPreset preset = Preset<BossCustomersPreset>.Find(bossID);
            SaveSystem saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;
            PlayerData playerData = saveSystem.playerData;
            // Clerk IDs start at 1. Love is kept per clerk and per clothing index, and only the
            // current outfit's entry is read and changed.
            ClerksData clerkData = saveSystem.clerksData[playerData.NowClerkID - 1];
            int loveExp = clerkData.LoveExps[playerData.NowClerkClothIndex];

            Reward reward = new Reward();
            if (game.IsWin)
            {
                reward.money = preset.money;
                reward.exp = preset.exp;
                reward.love = preset.love;
            }
            else
            {
                // 不會扣到負數
                reward.money = -Math.Min(preset.loseMoney, playerData.Money);
                reward.exp = -Math.Min(preset.loseExp, playerData.LevelExp);
                reward.love = -Math.Min(preset.loseLove, loveExp);
            }

            Core.GetUI<CustomerPKUI>().SetRewardText(reward);

            // 金錢 / 經驗 (會存檔並通知畫面)
            saveSystem.AddMoney(reward.money);
            saveSystem.AddExp(reward.exp);

            // 目前店員目前服裝的好感
            clerkData.LoveExps[playerData.NowClerkClothIndex] = loveExp + reward.love;
            clerkData.Save();

            if (game.IsWin)
            {
                // Only wins count toward the defeat record.
                DefeatCountData defeatData = saveSystem.DefeatCountData[bossID - 1];
                defeatData.DefeatCount++;
                defeatData.Save();
            }

            ShowReward();
        }

        /// <summary>
        /// 顯示結算框, REWARD_SEC 秒後結束PK
        /// </summary>
        private void ShowReward()
        {
            observerEvent.BossPkReward.Notify();

            state = PKState.Reward;
            waitSec = REWARD_SEC;
        }

        #endregion
    }
}
