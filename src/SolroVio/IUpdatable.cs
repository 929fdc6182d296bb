namespace SolroVio
{
    /// <summary>
    /// 需要每幀更新的系統
    /// </summary>
    public interface IUpdatable
    {
        void Update();
    }
}
