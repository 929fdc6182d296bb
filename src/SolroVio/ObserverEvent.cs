/*
 * Holds one scene's parameterless events, grouped into ads, boss PK, player values, clerks and
 * decoration and shop, clickable objects, and the loading screen. Each scene manager owns one, and
 * GameManager.GetObserverEvent returns the current scene's. Listeners registered on one scene's
 * instance do not carry over to the next scene's. The producers visible here are GameManager,
 * which fires the ad bonus start, end and training events, and LoadUI, which fires the loading
 * show and hide events.
 */
namespace SolroVio
{
    /// <summary>
    /// 場景的事件中心 (MainManager / TutorialManager 各一個)
    /// </summary>
    public class ObserverEvent
    {
        #region ===== 廣告 =====
        public ObserverSubject ShowAds = new ObserverSubject();
        /// <summary>
        /// This fires just before the bonus countdown begins; AdsCusAddEnd fires about 30 seconds
        /// later, when the countdown finishes.
        /// </summary>
        public ObserverSubject AdsCusAddStart = new ObserverSubject();
        public ObserverSubject AdsCusAddEnd = new ObserverSubject();
        /// <summary>
        /// This fires only after a training ad was watched to the end.
        /// </summary>
        public ObserverSubject AdsTraining = new ObserverSubject();
        #endregion

        #region ===== BOSS PK =====
        public ObserverSubject BossAppear = new ObserverSubject();
        public ObserverSubject BossTalkBefore = new ObserverSubject();
        public ObserverSubject BossHpPK = new ObserverSubject();
        public ObserverSubject BossIntPK = new ObserverSubject();
        public ObserverSubject BossApologizePK = new ObserverSubject();
        public ObserverSubject BossIntRandomPoint = new ObserverSubject();
        public ObserverSubject BossIntClickPoint = new ObserverSubject();
        public ObserverSubject BossTalkAfter = new ObserverSubject();
        public ObserverSubject BossPkReward = new ObserverSubject();
        public ObserverSubject BossPkEnd = new ObserverSubject();
        #endregion

        #region ===== 玩家數值 =====
        public ObserverSubject MoneyUpdate = new ObserverSubject();
        public ObserverSubject CatMoneyUpdate = new ObserverSubject();
        public ObserverSubject PlayerExpUp = new ObserverSubject();
        public ObserverSubject PlayerLevelUp = new ObserverSubject();
        #endregion

        #region ===== 店員, 裝潢, 商店 =====
        public ObserverSubject PurchaseClerk = new ObserverSubject();
        public ObserverSubject ChangeClerk = new ObserverSubject();
        public ObserverSubject ChangeCloth = new ObserverSubject();
        public ObserverSubject PurchaseDecoration = new ObserverSubject();
        public ObserverSubject ChanegeDecoration = new ObserverSubject();
        public ObserverSubject KanbanEffectStart = new ObserverSubject();
        public ObserverSubject ShowShopUI = new ObserverSubject();
        #endregion

        #region ===== 點擊物件 =====
        public ObserverSubject ClickCustomer = new ObserverSubject();
        public ObserverSubject ClickCarton = new ObserverSubject();
        public ObserverSubject OpenCarton = new ObserverSubject();
        public ObserverSubject ClickShibaInu = new ObserverSubject();
        #endregion

        #region ===== 讀取畫面 =====
        /// <summary>
        /// LoadUIShow fires before the loading action runs, and LoadUIHide fires after
        /// LoadingAction's delay has passed.
        /// </summary>
        public ObserverSubject LoadUIShow = new ObserverSubject();
        public ObserverSubject LoadUIHide = new ObserverSubject();
        #endregion
    }
}
