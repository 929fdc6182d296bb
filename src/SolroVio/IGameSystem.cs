namespace SolroVio
{
    /// <summary>
    /// 註冊在 Core 的遊戲系統
    /// </summary>
    public interface IGameSystem
    {
        void Initialize();

        void Release();
    }
}
