namespace SolroVio
{
    /// <summary>
    /// 圖鑑 CG
    /// </summary>
    public class AppreciationPreset : Preset<AppreciationPreset>
    {
        public string thumbnail; // 縮圖
        public string image; // 大圖
        public string condition; // 解鎖條件說明
        public int level; // 解鎖等級
    }
}
