namespace SolroVio
{
    /// <summary>
    /// 介面文字 (多為 string.Format 格式)
    /// </summary>
    public class SystemPreset : Preset<SystemPreset>
    {
        public string text; // 文字

        /// <summary>
        /// 有名稱的文字 ID
        /// </summary>
        public enum etext
        {
            LOTTERY_RESULT = 67,
            CONTRACT_YES = 69,
            RESET_SHOP = 84,
            RESET_SHOP_MSG = 85,
            GO_COOPERATION_PAGE = 86,
        }
    }
}
