namespace SolroVio
{
    /// <summary>
    /// 一般客人
    /// </summary>
    public class CustomerPreset : Preset<CustomerPreset>
    {
        public int level; // 出現所需的玩家等級
        public string name; // 名稱
        public string introduction; // 介紹
        public int money; // 點擊獲得的金錢
        public int exp; // 點擊獲得的經驗
    }
}
