namespace SolroVio
{
    /// <summary>
    /// 合作夥伴
    /// </summary>
    public class CooperationPreset : Preset<CooperationPreset>
    {
        public string image; // 圖示
        public string name; // 名稱
        public string introduction; // 介紹
        public string url; // 網頁
    }
}
