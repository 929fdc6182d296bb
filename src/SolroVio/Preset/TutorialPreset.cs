namespace SolroVio
{
    /// <summary>
    /// 教學對話
    /// </summary>
    public class TutorialPreset : Preset<TutorialPreset>
    {
        public string text; // 台詞
    }
}
