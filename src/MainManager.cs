/*
 * Runs the main scene. Start creates the UI panels and systems through Core, then wires the boss,
 * level-up and shop events on observerEvent. It then opens the character view, loads customer
 * data, caches network reachability, and adds offline customers unless GameManager's flag says
 * they were already added. OpenUI switches between panels, hiding the current one and tracking
 * nowShowUI and nowSelectUI, which HideNowUI and GetCurrentUIState also use. Update passes each
 * frame to the panels that animate, and GetReward turns reward types into SaveSystem calls.
 */
using SolroVio;
using UnityEngine;

public class MainManager : GameSceneManager<MainManager>
{
    [HeaderAttribute("物件點擊Canvas元件")]
    [SerializeField]
    protected GameObject spriteCanvasControl;

    [HeaderAttribute("背景Canvas元件")]
    public GameObject BgCanvasControl;

    [HeaderAttribute("使用者訊息Canvas元件")]
    public GameObject UserCanvasControl;

    /// <summary>
    /// The panel currently shown. OpenUI hides it before showing the next; HideNowUI hides it but
    /// keeps the reference.
    /// </summary>
    private IUserInterface nowShowUI;

    /// <summary>
    /// The last state OpenUI settled on; asking for the same state again toggles back to the
    /// character view. HideNowUI resets it to eNull.
    /// </summary>
    private UIState nowSelectUI;

    private BottomUI bottomUI;
    private TopUI topUI;
    private CharacterUI characterUI;
    private AnimationUI animationUI;
    private ClerkUI clerkUI;
    private DecorateUI decorateUI;
    private GalleryUI galleryUI;
    private OptionUI optionUI;
    private PersonalUI personalUI;
    private LevelUpMsgUI levelUpMsgUI;

    private BossAppearUI bossAppearUI;

    private ShopUI shopUI;

    private CustomerPKUI customerPKUI;

    private LotteryUI lotteryUI;

    private AchievementUI achievementUI;

    private ClickObjectUI clickObjectUI;

    private LoadingUI loadingUI;

    private CustomerPKSystem customerPKSystem;
    private TrainingSystem trainingSystem;

    private BGCanvasSystem bGCanvasSystem;

    /// <summary>
    /// Event hub held by this manager. Start registers the scene's handlers on it, and StartBossPK
    /// fires BossAppear.
    /// </summary>
    public ObserverEvent observerEvent = new ObserverEvent();

    // 用於判斷一個布林值 判斷是否要顯示BOSS 畫面
    public bool bossAppear
    {
        // True from a BossAppear notification until BossPkEnd. Only Start and those two handlers
        // set it.
        get; private set;
    }

    //來看一下網路的方法
    protected const int NotReachable = 0;              //網路無連線網路
    protected const int ReachableViaLocalAreaNetwork = 1;  //Wi-Fi
    protected const int ReachableViaCarrierDataNetwork = 2;//行動網路

    /// <summary>
    /// Set in Start from CheckNetwork and exposed through ConnectionNetwork. IAPModel reads it to
    /// allow or block purchases.
    /// </summary>
    protected bool nowConnectionNetwork;

    public Factory Factory {
        get; private set;
    }

    public bool ConnectionNetwork {
        get {
            return nowConnectionNetwork;
        }
    }

    protected void Start()
    {
        SetMonoInstance(this);

        Factory = new Factory();
        //初始化BOSS的bool值
        bossAppear = false;

        //顯示玩家數據UI
        bottomUI = Core.AddUI<BottomUI>(uiCanvasControl);
        // The top panel goes on the user canvas. ClickObjectUI uses the sprite canvas, and every
        // other panel goes on the UI canvas.
        topUI = Core.AddUI<TopUI>(UserCanvasControl);

        // 設定常駐UI
        characterUI = Core.AddUI<CharacterUI>(uiCanvasControl);
        // Every panel must exist before OpenUI and Update run, because both use these fields with
        // no null checks.
        animationUI = Core.AddUI<AnimationUI>(uiCanvasControl);
        clerkUI = Core.AddUI<ClerkUI>(uiCanvasControl);
        decorateUI = Core.AddUI<DecorateUI>(uiCanvasControl);
        galleryUI = Core.AddUI<GalleryUI>(uiCanvasControl);
        optionUI = Core.AddUI<OptionUI>(uiCanvasControl);
        personalUI = Core.AddUI<PersonalUI>(uiCanvasControl);
        levelUpMsgUI = Core.AddUI<LevelUpMsgUI>(uiCanvasControl);
        bossAppearUI = Core.AddUI<BossAppearUI>(uiCanvasControl);
        customerPKUI = Core.AddUI<CustomerPKUI>(uiCanvasControl);
        shopUI = Core.AddUI<ShopUI>(uiCanvasControl);
        lotteryUI = Core.AddUI<LotteryUI>(uiCanvasControl);
        achievementUI = Core.AddUI<AchievementUI>(uiCanvasControl);
        clickObjectUI = Core.AddUI<ClickObjectUI>(spriteCanvasControl);
        loadingUI = Core.AddUI<LoadingUI>(uiCanvasControl);

        //建立系統(如果有含有繼承AppSystem的類別)
        Core.AddSystem<CustomerSystem>();
        Core.AddSystem<TimeSystem>();
        // Only the PK, training and background systems are kept in fields. The customer and time
        // systems are fetched through Core.GetSystem each time they are needed.
        customerPKSystem = Core.AddSystem<CustomerPKSystem>();
        trainingSystem = Core.AddSystem<TrainingSystem>();
        bGCanvasSystem = Core.AddSystem<BGCanvasSystem>();

        //設定事件當要進行BOSS PK時,切換BGM
        observerEvent.BossAppear.Register(() => {
            //====================
            //有BOSS
            bossAppear = true;
            GameManager.GetInstance().SetUtageTrainingLevel();
            AudioController.Instance.OnPlayClip("BGM03");
            OpenUI(UIState.eBossAppearUI);
            //====================
        });
        // Ending a boss fight restores BGM01 and goes back to the character panel. If the
        // character panel is already selected, OpenUI's toggle still lands on the character panel.
        observerEvent.BossPkEnd.Register(() => {
            //====================
            //無BOSS
            bossAppear = false;
            AudioController.Instance.OnPlayClip("BGM01");
            OpenUI(UIState.eCharacterUI);
            //====================
        });

        observerEvent.PlayerLevelUp.Register(() => {
            // A level-up refreshes both the regular and the boss customer pools, the same two
            // updates Start runs below.
            Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
            Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
        });

        observerEvent.ShowShopUI.Register(() => {
            OpenUI(UIState.eShopUI);
        });

        //設定UI
        OpenUI(UIState.eCharacterUI);
        Core.GetUI<CharacterUI>().CurrentClerk.Skill.Launch();

        //撥放BGM
        AudioController.Instance.OnPlayClip(bgm);

        //讀取該了哪些Customer資料
        Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
        Core.GetSystem<CustomerSystem>().LoadPreviousCustomerIDsData();
        Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();

        //強制更新CatMoney
        Core.GetUI<TopUI>().UpdateTicketDisplay();

        //檢查網路
        nowConnectionNetwork = CheckNetwork();

        Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();

        //可能程式卡到導致起動兩次，此條是防止有兩次計算離線物件
        if (!SolroVio.GameManager
                .GetInstance()
                .IsAddedOffLineCustomers
            )
        {
            // The flag is set right after the offline customers are added, so a later Start sees
            // true and skips this step.
            Core.GetSystem<TimeSystem>().AddOffLineAccumulatingCustomers();
            SolroVio.GameManager.GetInstance().IsAddedOffLineCustomers = true;
        }

        // 初始化取得1號標籤
        galleryUI.SetGalleryLabel(SolroVio.GalleryLabel.Customer);

        // 登入時間(生命週期:略過 SaveSystem)
        GameManager.GetInstance().SaveSystem.SavePreviousLoginTime();
    }

    /// <summary>
    /// 強制打開某個UI 而與原本的UI 無關
    /// </summary>
    /// <param name="uiState"></param>
    public void OpenUI(UIState uiState)
    {
        // Worked example: with eShopUI selected, OpenUI(eShopUI) shows the character panel
        // instead, so one button both opens and closes a panel. OpenUI(eClerkUI) would switch
        // straight to the clerk panel.
        UIState state = uiState;
        if (nowSelectUI == uiState)
        {
            state = UIState.eCharacterUI;
        }

        if (nowShowUI != null)
        {
            nowShowUI.Hide(false);
        }

        //控制物件UI
        clickObjectUI.SetActiveCanvasRoot(state == UIState.eCharacterUI);

        // The clickable sprites are active only in the character view. States not listed here,
        // such as eNull, show nothing: the old panel is already hidden, and nowShowUI still points
        // at it.
        switch (state)
        {
            case UIState.eCharacterUI:
                ShowUI(characterUI, true, false);
                break;

            case UIState.eAnimationUI:
                ShowUI(animationUI, true, false);
                break;

            case UIState.eClerkUI:
                ShowUI(clerkUI, true, true);
                break;

            case UIState.eDecorateUI:
                ShowUI(decorateUI, true, true);
                break;

            case UIState.eGalleryUI:
                ShowUI(galleryUI, true, true);
                break;

            case UIState.eOptionUI:
                ShowUI(optionUI, true, true);
                break;

            case UIState.ePersonalUI:
                ShowUI(personalUI, true, true);
                break;

            case UIState.eBossAppearUI:
                ShowUI(bossAppearUI, true, false);
                break;

            case UIState.eCustomerPKUI:
                // The PK panel is the only one shown without a fade. The character, animation and
                // boss panels fade in without moving up; the rest fade in and move up.
                ShowUI(customerPKUI, false, false);
                break;

            case UIState.eShopUI:
                ShowUI(shopUI, true, true);
                break;

            case UIState.eLottery:
                ShowUI(lotteryUI, true, true);
                break;

            case UIState.eAchievement:
                ShowUI(achievementUI, true, true);
                break;
        }

        // Stored after the switch so the next call can spot a repeat. The tap button state and the
        // online login check are refreshed on every panel change.
        nowSelectUI = state;
        Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        Core.GetUI<AchievementUI>().CheckLoginTime(CheckLoginMode.Online);
    }

    private void ShowUI(IUserInterface ui, bool fade = true, bool moveUp = true)
    {
        // Both flags default to true, but every call in OpenUI passes them explicitly.
        ui.Show(fade, moveUp);

        nowShowUI = ui;
    }

    protected void Update()
    {
        //讓背景時間會一直動作
        //需要更新的UI
        characterUI.Update();
        bossAppearUI.Update();
        clickObjectUI.Update();
        animationUI.Update();
        personalUI.Update();
        lotteryUI.Update();
        galleryUI.Update();
    }

    /// <summary>
    /// 關閉目前選取的UI
    /// </summary>
    public void HideNowUI()
    {
        // Needs nowShowUI, which Start's OpenUI call sets first. The panel is hidden but the
        // reference stays, so the next OpenUI hides it again. Clearing nowSelectUI means the next
        // OpenUI of that same state opens it instead of toggling to the character view.
        nowShowUI.Hide(false);
        nowSelectUI = UIState.eNull;
    }

    /// <summary>
    /// 開始進入BOSS PK戰
    /// </summary>
    /// <param name="setBossID"> 開啟的BOSS ID</param>
    public void StartBossPK(int setBossID)
    {
        // IDs of 0 or below are ignored, so neither the PK system nor the BossAppear event is
        // triggered.
        if (setBossID <= 0)
        {
            return;
        }

        // The PK system receives the ID before the event fires, so BossAppear handlers run after
        // the fight has been started there.
        customerPKSystem.StartBossPK(setBossID);

        observerEvent.BossAppear.Notify();
    }

    /// <summary>
    /// 新增一個客人 需要確認目前有幾個客人 不要超過上限
    /// </summary>
    public void AddCustomer()
    {
        CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
        // A customer is added only while the current count is below ClickObjectUI's offline
        // maximum; at the limit, the call does nothing.
        if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>()
                                                            .MaxCustomerCount_OffLine
            )
        {
            customerSystem.AddRandomIDCustomer();
        }
    }

    /// <summary>
    /// 學的目前UI 的自訂枚舉
    /// </summary>
    /// <returns></returns>
    public UIState GetCurrentUIState()
    {
        return nowSelectUI;
    }

    /// <summary>
    /// 檢測目前網路
    /// </summary>
    /// <returns></returns>
    protected bool CheckNetwork()
    {
        // Worked example: Wi-Fi maps to 1 and carrier data to 2, both above 0, so the result is
        // true. NotReachable maps to 0 and any unlisted value to -1, both false.
        int connectType = ConnectionStatus();
        return connectType > NotReachable;
    }

    protected static int ConnectionStatus()
    {
        int netType = NotReachable;
        //當網路檢查返回無網
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                netType = NotReachable;
                break;

            case NetworkReachability.ReachableViaCarrierDataNetwork:
                netType = ReachableViaCarrierDataNetwork;
                break;

            case NetworkReachability.ReachableViaLocalAreaNetwork:
                netType = ReachableViaLocalAreaNetwork;
                break;

            default:
                netType = -1;
                break;
        }

        return netType;
    }

    /// <summary>
    /// 取得獎勵用的Function
    /// </summary>
    /// <param name="reward"></param>
    public void GetReward(RewardType reward, int count = 1)
    {
        // Fixed rewards ignore count: MiddleMoney adds 100 money, BigMoney 300, Exp_Small 3 exp
        // and Exp_Large 10. The other types pass count through, so GetReward(RewardType.Cake, 5)
        // adds 5 cake. Money and exp are saved right here; this method calls no save for the other
        // types, and unknown types do nothing.
        switch (reward)
        {
            case RewardType.MiddleMoney:
                GameManager.GetInstance().SaveSystem.AddMoney(100);
                GameManager.GetInstance().SaveSystem.playerData.SaveMoney();
                break;

            case RewardType.BigMoney:
                GameManager.GetInstance().SaveSystem.AddMoney(300);
                GameManager.GetInstance().SaveSystem.playerData.SaveMoney();
                break;

            case RewardType.Kanban:
                GameManager.GetInstance().SaveSystem.AddKanban(count);
                break;

            case RewardType.Exp:
                GameManager.GetInstance().SaveSystem.AddExp(count);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;

            case RewardType.CoffeeBean:
                GameManager.GetInstance().SaveSystem.AddCoffeeBeans(count);
                break;

            case RewardType.Cake:
                GameManager.GetInstance().SaveSystem.AddCake(count);
                break;

            case RewardType.CatCoin:
                GameManager.GetInstance().SaveSystem.AddCatMoney(count);
                break;

            case RewardType.Exp_Small:
                GameManager.GetInstance().SaveSystem.AddExp(3);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;

            case RewardType.Exp_Large:
                GameManager.GetInstance().SaveSystem.AddExp(10);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;

            default:
                break;
        }
    }

    public void SetAnimationUIType(AnimationTypeUI setType)
    {
        // The type is set before opening so the panel shows with it. If the animation panel is
        // already selected, OpenUI toggles to the character panel instead.
        animationUI.SetAnimationType(setType);
        OpenUI(UIState.eAnimationUI);
    }
}
