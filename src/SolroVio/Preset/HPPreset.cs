namespace SolroVio
{
    /// <summary>
    /// 體力訓練等級
    /// </summary>
    public class HPPreset : Preset<HPPreset>
    {
        public float time; // 升級所需分鐘
        public int atk; // 攻擊力
    }
}
