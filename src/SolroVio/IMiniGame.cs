/*
 * An abstract base for boss PK mini-games. Subclasses run the Initialize, Update and Release cycle
 * and set the protected end and win flags, and callers read those flags through IsEnd and IsWin.
 */
namespace SolroVio
{
    /// <summary>
    /// 魔王PK小遊戲的基底 (TouchGame / TouchPlusGame)
    /// </summary>
    public abstract class IMiniGame
    {
        protected MiniGameType type;

        // 時間或魔王血量歸零時設定
        protected bool isEnd = false;

        // Release 時依剩餘血量設定
        protected bool isWin = false;

        public bool IsEnd
        {
            get { return isEnd; }
        }

        public bool IsWin
        {
            get { return isWin; }
        }

        public abstract void Initialize();

        public abstract void Update();

        public abstract void Release();
    }
}
