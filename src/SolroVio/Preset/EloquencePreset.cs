namespace SolroVio
{
    /// <summary>
    /// 口才訓練等級
    /// </summary>
    public class EloquencePreset : Preset<EloquencePreset>
    {
        public float time; // 升級所需分鐘
        public int atk; // 攻擊力
    }
}
