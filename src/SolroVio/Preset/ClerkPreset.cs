namespace SolroVio
{
    /// <summary>
    /// 店員
    /// </summary>
    public class ClerkPreset : Preset<ClerkPreset>
    {
        public int money; // 雇用價格
        public int clothCatMoney; // 開放換裝的貓幣價格
        public int clothesChange; // 可否換裝 (1 = 可)
        public string[] imagePathes; // 每套服裝一張立繪
        public string title; // 稱號
        public string name; // 名稱
        public string introduction; // 介紹
        public string cv; // 聲優
        public string skillDescription; // 技能說明
        public string skillType; // ClerkSkillType 名稱
        public int[] skillArgs; // 技能參數
        public string[][] timeTalks; // [服裝][時段] 時段問候
        public string[][] talks; // [服裝][句] 點擊台詞
    }
}
