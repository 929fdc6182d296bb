using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 遊戲常數
    /// </summary>
    public static class ConstData
    {
        /// <summary>
        /// 客人與柴犬出現的位置
        /// </summary>
        public static readonly Vector3 CUSTOMER_SPAWN_POSITION = new Vector3(0, -300);

        /// <summary>
        /// 客人隨機位置的範圍 (min, max)
        /// </summary>
        public static readonly Vector2 CUSTOMER_MOVE_RANGE_X = new Vector2(-250, 250);
        public static readonly Vector2 CUSTOMER_MOVE_RANGE_Y = new Vector2(-350, 150);

        /// <summary>
        /// 紙箱隨機出現的秒數 (min, max)
        /// </summary>
        public static readonly Vector2 AUTO_ADD_CARTON_RANDOM_CYCLE_TIME = new Vector2(60, 120);

        /// <summary>
        /// 抽獎機率(%) : 依 RewardType 順序 MiddleMoney ~ Exp_Large, 合計 100
        /// </summary>
        public static readonly int[] LOTTERY_REWARD_CHANCE = { 25, 10, 10, 15, 5, 5, 5, 15, 10 };

        /// <summary>
        /// 店員對話框顯示秒數
        /// </summary>
        public static readonly float CHARACTER_FRAME_DISPLAY_TIME = 3f;

        /// <summary>
        /// 一天的時段 (對應 Clerk.TimeTalks 的 index)
        /// </summary>
        public static readonly string[] TIME_INTERVAL =
        {
            "00:00~06:00",
            "06:00~11:00",
            "11:00~14:00",
            "14:00~18:00",
            "18:00~24:00",
        };
    }
}
