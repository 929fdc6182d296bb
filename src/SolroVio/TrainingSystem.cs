/*
 * Gives the per-hit damage of the boss PK mini-games. The damage comes from the saved stat level,
 * looked up in the HP or eloquence preset table. Eloquence damage also adds EloquenceAtkBuff,
 * which nothing in this class sets or clears.
 */
namespace SolroVio
{
    /// <summary>
    /// 訓練數值: 魔王PK小遊戲的攻擊力
    /// </summary>
    public class TrainingSystem : IGameSystem
    {
        /// <summary>
        /// 店員技能 EloquenceAttack 的口才加成
        /// </summary>
        public int EloquenceAtkBuff { get; set; }

        public void Initialize()
        {
        }

        public void Release()
        {
        }

        #region 攻擊力

        /// <summary>
        /// 體力對戰每次點擊的傷害
        /// </summary>
        public int GetHpDamage()
        {
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
            return Preset<HPPreset>.Find(level).atk;
        }

        /// <summary>
        /// 口才對戰每次點中的傷害
        /// </summary>
        public int GetEloquenceDamage()
        {
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
            // The buff is added after the preset lookup, so a preset atk of 5 with a buff of 2
            // gives 7 per hit.
            return Preset<EloquencePreset>.Find(level).atk + EloquenceAtkBuff;
        }

        #endregion
    }
}
