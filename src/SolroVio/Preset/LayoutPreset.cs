namespace SolroVio
{
    /// <summary>
    /// 店面裝潢
    /// </summary>
    public class LayoutPreset : Preset<LayoutPreset>
    {
        public int money; // 價格
        public string path; // 背景圖
        public string name; // 名稱
        public string introduction; // 介紹
        public string effect; // 效果說明
        public int playerLevel; // 所需玩家等級 (0 = 無)
        public int physical; // 所需體力等級 (0 = 無)
        public int eloquence; // 所需口才等級 (0 = 無)
        public int excuse; // 所需道歉等級 (0 = 無)
        public string clickCount; // 所需點擊 "客人ID-次數" (空 = 無)
        public int[] forbiddenCustomerIDs; // 不會出現的客人
        public int[] forbiddenBossIDs; // 不會出現的奧客
    }
}
