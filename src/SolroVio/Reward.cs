namespace SolroVio
{
    /// <summary>
    /// 魔王PK的結算 (負數 = 失去)
    /// </summary>
    public class Reward
    {
        public int money;
        public int exp;
        public int love;
    }
}
