namespace SolroVio
{
    /// <summary>
    /// 商城商品 1..4
    /// </summary>
    public class ShopPreset : Preset<ShopPreset>
    {
        public string name; // 名稱
        public string introduction; // 介紹
    }
}
