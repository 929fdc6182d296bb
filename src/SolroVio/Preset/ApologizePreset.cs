namespace SolroVio
{
    /// <summary>
    /// 道歉等級
    /// </summary>
    public class ApologizePreset : Preset<ApologizePreset>
    {
        public float time; // 升級所需道歉次數
        public string title; // 稱號
    }
}
