namespace SolroVio
{
    /// <summary>
    /// 成就
    /// </summary>
    public class AchievementPreset : Preset<AchievementPreset>
    {
        public string task; // AchievementTask 名稱
        public int target; // 目標值
        public string reward; // RewardType 名稱
        public int count; // 獎勵數量
        public string title; // 標題
        public string description; // 說明
    }
}
