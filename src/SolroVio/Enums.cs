namespace SolroVio
{
    /// <summary>
    /// 可開啟的UI
    /// </summary>
    public enum UIState
    {
        eNull,
        eCharacterUI,
        eAnimationUI,
        eClerkUI,
        eDecorateUI,
        eGalleryUI,
        eOptionUI,
        ePersonalUI,
        eBossAppearUI,
        eCustomerPKUI,
        eShopUI,
        eLottery,
        eAchievement,
    }

    /// <summary>
    /// 獎勵 : Null 之後的順序要與 ConstData.LOTTERY_REWARD_CHANCE 相同
    /// </summary>
    public enum RewardType
    {
        Null,
        MiddleMoney,
        BigMoney,
        Kanban,
        Exp,
        CoffeeBean,
        Cake,
        CatCoin,
        Exp_Small,
        Exp_Large,
    }

    /// <summary>
    /// 訓練種類 (PlayerData.IsTraining 存 int)
    /// </summary>
    public enum TrainingType
    {
        Null = 0,
        Power = 1,
        Eloquence = 2,
        Apologize = 3,
    }

    /// <summary>
    /// 成就任務種類
    /// </summary>
    public enum AchievementTask
    {
        Login,
        Click,
        Defeat,
        Power,
        Eloquence,
        Apologize,
        CustomerCollection,
        ClerkCollection,
        BossCollection,
        DecorationCollection,
        ExploreEasterEgg,
        CareForUs,
    }

    /// <summary>
    /// 店員技能
    /// </summary>
    public enum ClerkSkillType
    {
        Null,
        OffLineCustomer,
        ClickAddCustomer,
        CartonAppear,
        BossAppear,
        EloquenceAttack,
        OnLineCustomer,
    }

    /// <summary>
    /// BOSS PK 小遊戲
    /// </summary>
    public enum MiniGameType
    {
        Touch,
        TouchPlus,
    }

    /// <summary>
    /// 圖鑑標籤 (數值 = UIGroup 子物件 index + 1)
    /// </summary>
    public enum GalleryLabel
    {
        Null = 0,
        Stroy = 1,
        Customer = 2,
        Boss = 3,
    }

    /// <summary>
    /// AnimationUI 播放的動畫
    /// </summary>
    public enum AnimationTypeUI
    {
        Cat,
        Dog,
    }

    /// <summary>
    /// 登入天數的計算方式
    /// </summary>
    public enum CheckLoginMode
    {
        Online,
        Offline,
    }

    /// <summary>
    /// 客人AI狀態
    /// </summary>
    public enum ENUM_CAIState
    {
        Enter,
        Idle,
        Move,
        Leave,
        Exit,
    }

    /// <summary>
    /// 教學進度 (TutorialData.State)
    /// </summary>
    public enum TutorialState
    {
        Level_1,
        Level_2_1,
        Level_2_2,
        Level_3,
        Level_4,
        Done,
    }
}

namespace SolroVio.Tutorial
{
    /// <summary>
    /// 教學時 TopUI 遮罩上方顯示的項目
    /// </summary>
    public enum TopUITutorial
    {
        Null,
        Money,
        Level,
        Lottery,
    }
}
