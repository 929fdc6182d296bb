namespace SolroVio
{
    /// <summary>
    /// 奧客 (PK 對手)
    /// </summary>
    public class BossCustomersPreset : Preset<BossCustomersPreset>
    {
        public int level; // 出現所需的玩家等級
        public int outHp; // 體力對戰的血量
        public int talkHp; // 口才對戰的血量
        public string imagePath; // 一般圖
        public string injuredPath; // 被打圖
        public string convincePath; // 被說服圖
        public string name; // 名稱
        public string introduction; // 介紹
        public int Event; // 解鎖事件所需擊敗次數, -1 = 沒有事件
        public int money; // 勝利獲得的金錢
        public int exp; // 勝利獲得的經驗
        public int love; // 勝利獲得的好感
        public int loseMoney; // 失敗扣除的金錢
        public int loseExp; // 失敗扣除的經驗
        public int loseLove; // 失敗扣除的好感
    }
}
