namespace SolroVio
{
    /// <summary>
    /// 玩家等級
    /// </summary>
    public class LevelPreset : Preset<LevelPreset>
    {
        public int exp; // 升到下一級所需經驗
    }
}
