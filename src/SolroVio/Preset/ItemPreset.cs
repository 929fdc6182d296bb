namespace SolroVio
{
    /// <summary>
    /// 道具: 1 看板, 2 咖啡豆, 3 蛋糕
    /// </summary>
    public class ItemPreset : Preset<ItemPreset>
    {
        public string name; // 名稱
        public string introduction; // 介紹
        public int useCount; // 貓幣價格
    }
}
