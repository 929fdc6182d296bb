namespace SolroVio
{
    /// <summary>
    /// 主線劇情
    /// </summary>
    public class StoryPreset : Preset<StoryPreset>
    {
        public string title; // 標題
        public string talkname; // 劇本標籤
        public int level; // 解鎖等級
    }
}
