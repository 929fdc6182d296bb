/*
 * Runs the main scene's timers every frame: one spawns the cardboard box, one the dog, one raises
 * an ad prompt, and one adds customers during a bonus. Initialize must run before Update, since it
 * sets the timers and subscribes to the kanban event; Release removes that subscription. The box
 * and dog timers pause while their object is shown. The ad timer pauses during a bonus and
 * restarts when the bonus ends. AddOffLineAccumulatingCustomers separately adds customers for time
 * spent offline.
 */
using System;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 主場景的計時系統：紙箱、柴犬、廣告提示、客人加成與離線累積的客人。
    /// </summary>
    public class TimeSystem : IGameSystem, IUpdatable
    {
        private const float SHIBA_INU_TIME_MIN = 90f;           // 柴犬出現間隔 (秒)
        private const float SHIBA_INU_TIME_MAX = 150f;
        private const float SHOW_ADS_TIME = 120f;               // 廣告提示間隔 (秒)
        private const float BONUS_ADD_CUSTOMER_TIME = 3f;       // 加成中每幾秒來一位客人
        private const float KANBAN_BONUS_TIME = 60f;            // 看板效果秒數
        private const int OFFLINE_MINUTES_PER_CUSTOMER = 3;     // 離線每幾分鐘累積一位客人

        /// <summary>
        /// Range from which each box delay is drawn; a change applies at the next draw, not to the
        /// running countdown.
        /// </summary>
        private float cartonTimeMin;
        private float cartonTimeMax;
        private float cartonTime;

        private float shibaInuTime;
        private float showAdsTime;

        // 客人加成的剩餘秒數
        private float bonusTime;
        /// <summary>
        /// Countdown to the next bonus customer, reset to three seconds after each spawn.
        /// </summary>
        private float bonusAddTime;

        private ObserverEvent observerEvent;

        public void Initialize()
        {
            SetCartonRandomCycleTime(ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.y);
            ResetCartonTime();
            ResetShibaInuTime();
            showAdsTime = SHOW_ADS_TIME;

            // Requires a MainManager instance, which supplies the shared observer event.
            observerEvent = MonoInstance<MainManager>.GetInstance().observerEvent;
            observerEvent.KanbanEffectStart.Register(KanbanEffectStart);
        }

        public void Release()
        {
            observerEvent.KanbanEffectStart.Remove(KanbanEffectStart);
        }

        // 使用看板：一段時間內客人自動上門
        private void KanbanEffectStart()
        {
            StartCustomerBonus(KANBAN_BONUS_TIME);
        }

        public void Update()
        {
            float deltaTime = Time.deltaTime;

            UpdateCarton(deltaTime);
            UpdateShibaInu(deltaTime);
            UpdateShowAds(deltaTime);
            UpdateCustomerBonus(deltaTime);
        }

        #region Carton
        public void AddCartonRandomCycleTime(int addMin, int addMax)
        {
            // Shifts both ends by the given amounts; the current countdown keeps running.
            cartonTimeMin += addMin;
            cartonTimeMax += addMax;
        }

        public void SetCartonRandomCycleTime(float min, float max)
        {
            cartonTimeMin = min;
            cartonTimeMax = max;
        }

        private void ResetCartonTime()
        {
            // A fresh delay between the two bounds; a 30 to 60 range may give 42.7 seconds.
            cartonTime = Tools.GetRandom(cartonTimeMin, cartonTimeMax);
        }

        private void UpdateCarton(float deltaTime)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            // 紙箱還在店裡就不計時
            if (customerSystem.Carton.GameObject.activeSelf)
                return;

            // Counts down only while no box is shown; the next delay is drawn right after a box
            // appears.
            cartonTime -= deltaTime;
            if (cartonTime <= 0f)
            {
                customerSystem.SetRandomCarton();
                ResetCartonTime();
            }
        }
        #endregion

        #region ShibaInu
        private void ResetShibaInuTime()
        {
            // Each dog delay is drawn between 90 and 150 seconds.
            shibaInuTime = Tools.GetRandom(SHIBA_INU_TIME_MIN, SHIBA_INU_TIME_MAX);
        }

        private void UpdateShibaInu(float deltaTime)
        {
            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();

            // 柴犬還在店裡就不計時
            if (customerSystem.ShibaInu.GameObject.activeSelf)
                return;

            shibaInuTime -= deltaTime;
            if (shibaInuTime <= 0f)
            {
                customerSystem.ShibaInuAppear();
                ResetShibaInuTime();
            }
        }
        #endregion

        #region Ads
        private void UpdateShowAds(float deltaTime)
        {
            // 加成中不提示廣告
            if (bonusTime > 0f)
                return;

            // Not decremented while bonusTime is positive, so no prompt appears during a bonus.
            showAdsTime -= deltaTime;
            if (showAdsTime <= 0f)
            {
                showAdsTime = SHOW_ADS_TIME;
                observerEvent.ShowAds.Notify();
            }
        }
        #endregion

        #region Customer Bonus
        /// <summary>
        /// 客人加成：seconds秒內每3秒來一位客人 (廣告獎勵與看板)。
        /// </summary>
        public void StartCustomerBonus(float seconds)
        {
            // Max keeps a longer bonus already running: 50 seconds left and a 20-second request
            // stays 50, while a 60-second kanban on 30 left becomes 60.
            bonusTime = Math.Max(bonusTime, seconds);
            // Zero makes the first bonus customer arrive on the next Update.
            bonusAddTime = 0f;
        }

        private void UpdateCustomerBonus(float deltaTime)
        {
            if (bonusTime <= 0f)
                return;

            bonusTime -= deltaTime;
            bonusAddTime -= deltaTime;

            if (bonusAddTime <= 0f)
            {
                bonusAddTime = BONUS_ADD_CUSTOMER_TIME;

                CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
                // A customer is added only below the online cap; a full shop skips that slot
                // rather than queueing it.
                if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                    customerSystem.AddRandomIDCustomer();
            }

            // Clamped to zero, and the ad timer restarts, so the next prompt comes a full 120
            // seconds after the bonus.
            if (bonusTime <= 0f)
            {
                bonusTime = 0f;
                showAdsTime = SHOW_ADS_TIME;
            }
        }
        #endregion

        /// <summary>
        /// 依離線時間累積客人：每3分鐘一位，不超過離線上限。
        /// </summary>
        public void AddOffLineAccumulatingCustomers()
        {
            DateTime offLineDateTime = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.OffLineDateTime;
            // Whole three-minute blocks since going offline: 20 minutes gives 6. A future offline
            // time gives a negative count, and nothing is added.
            int count = (int)((DateTime.Now - offLineDateTime).TotalMinutes / OFFLINE_MINUTES_PER_CUSTOMER);
            // Room left under the offline cap. With a cap of 5 and 2 present it is 3, so 6 becomes
            // 3; at or over the cap it is zero or less and the loop adds nothing.
            int space = Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine - Core.GetSystem<CustomerSystem>().GetCurrentCustomerCount();
            count = Math.Min(count, space);

            for (int i = 0; i < count; i++)
            {
                MonoInstance<MainManager>.GetInstance().AddCustomer();
            }
        }
    }
}
