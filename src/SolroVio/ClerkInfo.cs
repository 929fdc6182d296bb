using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// 店員的基本資料：ID 與每套服裝的立繪
    /// </summary>
    public class ClerkInfo
    {
        public int ID;

        // 索引 = 服裝索引
        public Sprite[] Sprites;
    }
}
