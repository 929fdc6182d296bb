/*
 * Holds every save record of the game in memory and is the one place that changes money,
 * experience, cat coins, items and clerk affection. LoadAll must run before any other member is
 * used, because it creates every record. The per-ID arrays are sized from the matching preset
 * tables and keep the record for ID i+1 at index i. Each Add method changes a value and saves it
 * through its record; money, cat coins and experience also notify observers taken from the
 * GameManager instance. Mute flags and login values are stored directly under ES3 keys.
 */
using System;
using System.Collections.Generic;
using MEC;

namespace SolroVio
{
    /// <summary>
    /// 所有存檔資料, 以及金錢, 經驗, 道具的增減
    /// </summary>
    public class SaveSystem
    {
        /// <summary>
        /// 升級訊息顯示的秒數
        /// </summary>
        private const float LEVEL_UP_MSG_SEC = 2f;

        /// <summary>
        /// Null until LoadAll runs; AddMoney, AddExp and AddNowClerkLoveExp read it directly.
        /// </summary>
        public PlayerData playerData;
        public ItemData itemData;
        /// <summary>
        /// Index is clerk ID minus one, so clerk 3 is clerksData[2]; AddNowClerkLoveExp and
        /// SaveClerkData depend on this layout.
        /// </summary>
        public ClerksData[] clerksData;

        /// <summary>
        /// Backing fields let LoadAll restore the flags without going through the setters that
        /// save.
        /// </summary>
        private bool bgmMute;
        private bool soundMute;

        #region ===== 資料 =====

        public ClickCountData[] ClickCountData { get; private set; }

        public DefeatCountData[] DefeatCountData { get; private set; }

        public DecorationData[] DecorationData { get; private set; }

        public CooperationData[] CooperationData { get; private set; }

        public NowCustomerIDsData NowCustomerIDsData { get; private set; }

        public LotteryData LotteryData { get; private set; }

        public TrainingCompleteTimeData TrainingCompleteTimeData { get; private set; }

        public TutorialData TutorialData { get; private set; }

        /// <summary>
        /// The setter only changes memory; SaveCumulativeLoginDays must be called to persist the
        /// value.
        /// </summary>
        public int CumulativeLoginDays { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue until SavePreviousLoginTime has run once, so that value marks a
        /// save with no recorded login.
        /// </summary>
        public DateTime PreviousLoginTime { get; private set; }

        public bool BgmMute
        {
            get { return bgmMute; }
            set
            {
                bgmMute = value;
                // Every assignment writes to storage at once, even when the value is unchanged.
                ES3.Save<bool>("BgmMute", bgmMute);
            }
        }

        public bool SoundMute
        {
            get { return soundMute; }
            set
            {
                soundMute = value;
                ES3.Save<bool>("SoundMute", soundMute);
            }
        }

        #endregion

        /// <summary>
        /// 讀取全部存檔 (陣列大小依表格, 第 i 個的 ID 是 i + 1)
        /// </summary>
        public void LoadAll()
        {
            playerData = new PlayerData();
            playerData.Load();

            itemData = new ItemData();
            itemData.Load();

            // Length comes from the preset row count, so a new clerk row gets its own save record
            // on the next load.
            clerksData = new ClerksData[Preset<ClerkPreset>.Length];
            for (int i = 0; i < clerksData.Length; i++)
            {
                clerksData[i] = new ClerksData(i + 1);
                clerksData[i].Load();
            }

            ClickCountData = new ClickCountData[Preset<CustomerPreset>.Length];
            for (int i = 0; i < ClickCountData.Length; i++)
            {
                ClickCountData[i] = new ClickCountData(i + 1);
                ClickCountData[i].Load();
            }

            DefeatCountData = new DefeatCountData[Preset<BossCustomersPreset>.Length];
            for (int i = 0; i < DefeatCountData.Length; i++)
            {
                DefeatCountData[i] = new DefeatCountData(i + 1);
                DefeatCountData[i].Load();
                // Boss records load three separate pieces of state: the defeat count, the
                // blacklist and whether the boss has appeared.
                DefeatCountData[i].LoadBlacklist();
                DefeatCountData[i].LoadHasAppeared();
            }

            DecorationData = new DecorationData[Preset<LayoutPreset>.Length];
            for (int i = 0; i < DecorationData.Length; i++)
            {
                DecorationData[i] = new DecorationData(i + 1);
                DecorationData[i].Load();
            }

            CooperationData = new CooperationData[Preset<CooperationPreset>.Length];
            for (int i = 0; i < CooperationData.Length; i++)
            {
                CooperationData[i] = new CooperationData(i + 1);
                CooperationData[i].Load();
            }

            NowCustomerIDsData = new NowCustomerIDsData();
            NowCustomerIDsData.Load();

            LotteryData = new LotteryData();
            LotteryData.Load();

            TrainingCompleteTimeData = new TrainingCompleteTimeData();
            TrainingCompleteTimeData.Load();

            TutorialData = new TutorialData();
            TutorialData.Load();

            // ES3 returns the given default when a key was never saved, so a fresh save starts at
            // zero days and unmuted.
            CumulativeLoginDays = ES3.Load<int>("CumulativeLoginDays", 0);
            PreviousLoginTime = ES3.Load<DateTime>("PreviousLoginTime", DateTime.MinValue);
            // Assigned to the fields rather than the properties, so loading does not write the
            // values back.
            bgmMute = ES3.Load<bool>("BgmMute", false);
            soundMute = ES3.Load<bool>("SoundMute", false);
        }

        #region ===== 增減 =====

        /// <summary>
        /// 增加(負數為花費)金錢, 儲存並通知畫面
        /// </summary>
        public void AddMoney(int money)
        {
            // No lower bound is applied here, so a spend larger than the balance leaves Money
            // negative.
            playerData.Money += money;
            playerData.SaveMoney();
            // Null-conditional: if the observer event is null, the money is still saved but
            // nothing is notified.
            GetObserverEvent()?.MoneyUpdate.Notify();
        }

        /// <summary>
        /// 增加經驗, 滿了就升級
        /// </summary>
        public void AddExp(int exp)
        {
            // Experience is added first and then converted into levels; the leftover stays in
            // LevelExp.
            playerData.LevelExp += exp;

            bool isLevelUp = false;
            // Each pass spends one level's requirement. The loop stops when the rest is too small
            // or the level passes the last table row. Example: level 1 needs 100 and level 2 needs
            // 200; LevelExp 80 plus 150 is 230, which becomes 130 at level 2 and stops, since 130
            // < 200. Past the last row, experience just accumulates.
            while (playerData.Level <= Preset<LevelPreset>.Length)
            {
                // Rows are looked up by the current level, so the table needs a row for every
                // level from 1 to its length.
                LevelPreset preset = Preset<LevelPreset>.Find(playerData.Level);
                if (playerData.LevelExp < preset.exp)
                {
                    break;
                }
                playerData.LevelExp -= preset.exp;
                playerData.Level++;
                playerData.SaveLevel();
                isLevelUp = true;
            }
            // Saved once after the loop, covering every level gained.
            playerData.SaveExp();

            ObserverEvent observerEvent = GetObserverEvent();
            // PlayerExpUp fires on every call. PlayerLevelUp fires only when a level was gained,
            // and only once even for several levels.
            observerEvent?.PlayerExpUp.Notify();
            if (isLevelUp)
            {
                observerEvent?.PlayerLevelUp.Notify();
                // 主場景才顯示升級訊息
                if (MonoInstance<MainManager>.GetInstance())
                {
                    // Shown only when a MainManager instance exists; the coroutine hides it after
                    // LEVEL_UP_MSG_SEC seconds.
                    Core.GetUI<LevelUpMsgUI>()?.Show(true, false);
                    Timing.RunCoroutine(_HideLevelUpMsg());
                }
            }
        }

        public void AddCatMoney(int count)
        {
            itemData.CatMoney += count;
            itemData.SaveCatMoney();
            GetObserverEvent()?.CatMoneyUpdate.Notify();
        }

        public void AddKanban(int count)
        {
            // Kanban, coffee beans and cake are saved but send no notification, unlike money and
            // cat coins.
            itemData.Kanban += count;
            itemData.SaveKanban();
        }

        public void AddCoffeeBeans(int count)
        {
            itemData.CoffeeBeans += count;
            itemData.SaveCoffeeBeans();
        }

        public void AddCake(int count)
        {
            itemData.Cake += count;
            itemData.SaveCake();
        }

        /// <summary>
        /// 目前店員目前衣服的好感度經驗
        /// </summary>
        public void AddNowClerkLoveExp(int exp)
        {
            // Uses the current clerk's ID minus one and the current outfit index, since affection
            // exp is kept per outfit. No level-up happens here; only the raw exp grows.
            ClerksData data = clerksData[playerData.NowClerkID - 1];
            data.LoveExps[playerData.NowClerkClothIndex] += exp;
            data.Save();
        }

        #endregion

        #region ===== 儲存 =====

        public void SavePreviousLoginTime()
        {
            // Local time, from DateTime.Now.
            PreviousLoginTime = DateTime.Now;
            ES3.Save<DateTime>("PreviousLoginTime", PreviousLoginTime);
        }

        public void SaveCumulativeLoginDays()
        {
            ES3.Save<int>("CumulativeLoginDays", CumulativeLoginDays);
        }

        public void SaveClerkData()
        {
            // Writes every clerk, not just the current one.
            for (int i = 0; i < clerksData.Length; i++)
            {
                clerksData[i].Save();
            }
        }

        #endregion

        /// <summary>
        /// 升級訊息顯示一會兒後自動關閉
        /// </summary>
        private IEnumerator<float> _HideLevelUpMsg()
        {
            // MEC coroutine wait, in seconds.
            yield return Timing.WaitForSeconds(LEVEL_UP_MSG_SEC);
            Core.GetUI<LevelUpMsgUI>()?.Hide(true);
        }

        private ObserverEvent GetObserverEvent()
        {
            // Needs a GameManager instance; the GetInstance result is used without a check.
            return MonoInstance<GameManager>.GetInstance().GetObserverEvent();
        }
    }
}
