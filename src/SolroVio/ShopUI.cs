/*
 * Drives a three-tab shop panel: a row of toggles picks which of three lists is active, and the
 * item list lets the player buy items with cat money and use them. Initialize finds every widget
 * under the ShopUI root by path, fills the lists from preset tables, wires toggles and buttons,
 * then hides the panel. The current tab lives in state, whose integer value indexes listGroup,
 * toggleArray and toggletext alike. Buy and use handlers check save data, open a confirm dialog,
 * and change save data only inside the dialog's confirm callback, after which they refresh the
 * owned-count labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio {
    /// <summary>
    /// 商店ui
    /// </summary>
    public class ShopUI : IUserInterface
    {
        /// <summary>
        /// Tab order matters: each value is cast to int and used as an index into listGroup,
        /// toggleArray and toggletext, so CatMoney is 0, ShopItem 1 and Item 2, matching the
        /// children found in Initialize.
        /// </summary>
        public enum ShopUIState
        {
            CatMoney,
            ShopItem,
            Item,
        }
        /// <summary>
        /// Current tab; written by the toggle handlers and GotoPage, read by SwitchShopUI and
        /// SwitchListUI.
        /// </summary>
        private ShopUIState state;

        /// <summary>
        /// Label color for the selected tab; the toggle handlers reset a tab that turns off to
        /// white.
        /// </summary>
        private Color lightColor;

        //各ui组
        private GameObject[] listGroup = new GameObject[3];
        
        //3个选项切换组
        private Toggle[] toggleArray = new Toggle[3];
        
        //3个选项切换组的文本
        private Text[] toggletext = new Text[3];
        
        //3个选项所持有的数量
        private Text[] itemCount = new Text[3];

        public ShopUI()
        {


        }

        /// <summary>
        /// UI初始化
        /// </summary>
        /// <param name="canvas"></param>
        public override void Initialize(GameObject canvas)
        {
            // Every lookup here is by fixed child path, so renaming or moving an object in the
            // prefab makes Find return null and the next access throw.
            rootUI = canvas.transform.Find("ShopUI").gameObject;
            //cat list
            listGroup[0] = rootUI.transform.Find("CatMoneyList").gameObject;

            //shop item list
            listGroup[1] = rootUI.transform.Find("ShopItemList").gameObject;

            //item list
            listGroup[2] = rootUI.transform.Find("ItemList").gameObject;

            //hoverとか押したとき変わるLight色
            lightColor = new Color32(169, 142, 113, 255);

            // Toggle i is the i-th child of ToggleGroup, so the sibling order in the hierarchy
            // must follow the ShopUIState order.
            for (int i = 0; i < 3; i++)
            {
                toggleArray[i] = rootUI.transform.Find("ToggleGroup").GetChild(i).GetComponent<Toggle>();

                toggletext[i] = toggleArray[i].gameObject.transform.Find("Background/Label").GetComponent<Text>();
            }

            // The bool argument is ignored; each handler reads isOn from the toggle itself, which
            // already holds the new value when the event fires.
            toggleArray[0].onValueChanged.AddListener(a => ClickCatMoney(toggleArray[0]));
            toggleArray[1].onValueChanged.AddListener(a => ClickShopItem(toggleArray[1]));
            toggleArray[2].onValueChanged.AddListener(a => ClickItem(toggleArray[2]));

            //猫币
            InitCatMoneyUI();

            //商品
            InitShopItemUI();

            //道具
            InitItemUI();
            
            // Hide runs last so the panel starts invisible; Show later selects the first tab
            // before making it visible.
            SetBGCloseButton();
            Hide();
        }

        /// <summary>
        /// 点击猫币
        /// </summary>
        /// <param name="change"></param>
        private void ClickCatMoney(Toggle change)
        {
            // Runs when this toggle turns on and when it turns off; only turning on changes the
            // tab, refreshes the lists and plays the sound, while turning off just resets the
            // label color.
            if (change.isOn)
            {
                state = ShopUIState.CatMoney;
                SwitchListUI();
                toggletext[0].color = lightColor;

                Singleton<AudioController>.Instance.PlayOneShot("SE04");
            }
            else
            {
                toggletext[0].color = Color.white;
            }
        }

        /// <summary>
        /// 点击拥有商品
        /// </summary>
        /// <param name="change"></param>
        private void ClickShopItem(Toggle change)
        {
            if (change.isOn)
            {
                state = ShopUIState.ShopItem;
                SwitchListUI();
                toggletext[1].color = lightColor;

                Singleton<AudioController>.Instance.PlayOneShot("SE04");
            }
            else
            {
                toggletext[1].color = Color.white;
            }
        }

        /// <summary>
        /// 点击拥有道具
        /// </summary>
        /// <param name="change"></param>
        private void ClickItem(Toggle change)
        {
            if (change.isOn)
            {
                state = ShopUIState.Item;
                SwitchListUI();
                toggletext[2].color = lightColor;

                Singleton<AudioController>.Instance.PlayOneShot("SE04");
            }
            else
            {
                toggletext[2].color = Color.white;
            }

            // Only the Item tab handler refreshes the owned counts, and it does so on both on and
            // off changes, so the counts read fresh save data whenever that tab is entered or
            // left.
            UpdateCountText();
        }

        #region 猫币界面
        /// <summary>
        /// 猫币页面初始化
        /// </summary>
        private void InitCatMoneyUI()
        {
            Text text = null;
            string nav = string.Empty;
            // Four fixed amounts fill rows CatMoneyItem0 to CatMoneyItem3; each is passed as
            // argument {0} to system preset text 56, so row 1 gets that text with "50" inserted.
            string[] CatMoney = { "500", "50", "120", "225" };
            string path = "Viewport/Content/CatMoneyItem{0}/";
            for (int i = 0; i < 4; i++)
            {
                nav = string.Format(path, i);

                //Name
                text = listGroup[0].transform.Find(nav + "Name").GetComponent<Text>();

                text.text = string.Format(Preset<SystemPreset>.Find(56).text,CatMoney[i]);
            }
        }
        #endregion

        #region 商店界面
        /// <summary>
        /// 商店页面初始化
        /// </summary>
        private void InitShopItemUI()
        {
            Text text = null;
            string nav = string.Empty;
            string path = "Viewport/Content/ShopItem{0}/";
            // Rows here are numbered from 1, ShopItem1 to ShopItem4, and row i reads shop preset
            // i, unlike the cat money rows, which start at 0.
            for (int i = 1; i <= 4; i++)
            {
                nav = string.Format(path, i);

                //Name
                text = listGroup[1].transform.Find(nav + "Name").GetComponent<Text>();
                text.text = Preset<ShopPreset>.Find(i).name;

                //IntroductionText
                text = listGroup[1].transform.Find(nav + "IntroductionText").GetComponent<Text>();
                text.text = Preset<ShopPreset>.Find(i).introduction ;
            }
        }
        #endregion

        #region 道具页面
        /// <summary>
        /// 道具页面初始化
        /// </summary>
        private void InitItemUI()
        {
            Text text = null;
            string nav = string.Empty;
            Button btn = null;
            string path = "Viewport/Content/Item{0}/";
            // Item rows 1 to 3 map to item presets 1 to 3; index = i - 1 is the slot in itemCount,
            // so slot 0 belongs to row 1.
            for (int i = 1; i <= 3; i++)
            {
                nav = string.Format(path, i);
                int index = i - 1;
                //Name
                text = listGroup[2].transform.Find(nav + "Name").GetComponent<Text>();
                text.text = Preset<ItemPreset>.Find(i).name;

                //IntroductionText
                text = listGroup[2].transform.Find(nav + "IntroductionText").GetComponent<Text>();
                text.text = Preset<ItemPreset>.Find(i).introduction;

                //BuyText
                nav = string.Format(path + "BuyBtn/Text", i);
                text = listGroup[2].transform.Find(nav).GetComponent<Text>();
                // The buy button label shows the preset's useCount, the same value the buy
                // handlers charge in cat money.
                text.text = Preset<ItemPreset>.Find(i).useCount.ToString();

                //UseText
                nav = string.Format(path + "UseBtn/Text", i);
                // Only the use button label is kept, because UpdateCountText rewrites it with the
                // owned count; the name, introduction and price labels are set once here.
                itemCount[index] = listGroup[2].transform.Find(nav).GetComponent<Text>();

                // Row 1 is wired to the Kanban handlers, row 2 to CoffeeBeans and row 3 to Cake,
                // which must agree with the item preset ids those handlers look up.
                switch(i)
                {
                    case 1:

                        nav = string.Format(path + "BuyBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(BuyKanban);

                        nav = string.Format(path + "UseBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(UseKanban);
                        break;

                    case 2:

                        nav = string.Format(path + "BuyBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(BuyCoffeeBeans);

                        nav = string.Format(path + "UseBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(UseCoffeeBeans);
                        break;

                    case 3:

                        nav = string.Format(path + "BuyBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(BuyCake);

                        nav = string.Format(path + "UseBtn", i);
                        btn = listGroup[2].transform.Find(nav).GetComponent<Button>();
                        btn.onClick.AddListener(UseCake);
                        break;


                }
            }

            // Called here, after all three itemCount slots are filled, because UpdateCountText
            // writes to every slot.
            UpdateCountText();
        }

        /// <summary>
        /// 数量显示
        /// </summary>
        private void UpdateCountText()
        {
            // Slot order 0 Kanban, 1 CoffeeBeans, 2 Cake matches the rows wired in InitItemUI.
            // Each label becomes system preset text 54 followed by the count in full-width
            // parentheses, so a count of 3 appends （3）.
            for(int i =0;i < 3;i++)
            {
                int count = 0;
                switch(i)
                {
                    case 0:
                        count = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.Kanban;
                        break;

                    case 1:
                        count = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CoffeeBeans;
                        break;

                    case 2:
                        count = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.Cake;
                        break;
                }
                itemCount[i].text = string.Format(Preset<SystemPreset>.Find(54).text + "（{0}）",count);
            }
        }

        //买看板
        private void BuyKanban()
        {
            // Priced by useCount of item preset 1 and paid in cat money. Below the price, a
            // one-button dialog shows system text 63 and nothing changes; a balance equal to the
            // price passes, since only hasCount < cost refuses. Otherwise the two-button dialog
            // asks for confirmation, and only its callback passes -cost to AddCatMoney, adds one,
            // reports the purchase to analytics and refreshes the counts.
            ItemPreset config = Preset<ItemPreset>.Find(1);
            int cost = config.useCount;
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney;

            if (hasCount < cost)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(63).text);
                return;
            }

            // The confirm text gets the item name as {0} and the current cat money balance as {1}.
            string t = string.Format(Preset<SystemPreset>.Find(58).text,
                config.name, hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(-cost);
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddKanban(1);

                CatCafeAnalytics.BuyShopItemEvent(config.name);

                UpdateCountText();
            });
        }
        //用看板
        private void UseKanban()
        {
            // Using needs at least one owned; at zero the dialog shows system text 61. On confirm
            // the callback notifies KanbanEffectStart first, then removes one, opens the character
            // UI and plays SE10.
            ItemPreset config = Preset<ItemPreset>.Find(1);
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.Kanban;
            if (hasCount < 1)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(61).text);
                return;
            }
            string t = string.Format(Preset<SystemPreset>.Find(60).text,
               config.name, hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectStart.Notify();

                MonoInstance<GameManager>.GetInstance().SaveSystem.AddKanban(-1);

                MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);

                Singleton<AudioController>.Instance.PlayOneShot("SE10");


                UpdateCountText();
            });
        }

        //买蛋糕
        private void BuyCake()
        {
            // Same flow as BuyKanban, priced by item preset 3 and adding to the Cake count.
            ItemPreset config = Preset<ItemPreset>.Find(3);
            int cost = config.useCount;
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney;
            if (hasCount < cost)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(63).text);
                return;
            }
            string t = string.Format(Preset<SystemPreset>.Find(58).text,
                config.name, hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(-cost);
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCake(1);

                CatCafeAnalytics.BuyShopItemEvent(config.name);

                UpdateCountText();
            });
        }
        //吃蛋糕
        private void UseCake()
        {
            // Two guards run before confirming: at least one cake owned, and
            // Tools.IsClerkLoveExpFull false for the clerk id and outfit index saved in player
            // data; either failure shows a one-button dialog and returns.
            ItemPreset config = Preset<ItemPreset>.Find(3);
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.Cake;
            if (hasCount < 1)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(61).text);
                return;
            }

            //男主的爱值满了
            int nowClerkID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkID;
            int nowClerkClothIndex = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            if (Tools.IsClerkLoveExpFull(nowClerkID, nowClerkClothIndex))
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(64).text);
                return;
            }

            string clerkName = Preset<ClerkPreset>.Find(nowClerkID).name;
            // The confirm text takes the item name as {0}, the clerk name as {1} and the owned
            // cake count as {2}.
            string t = string.Format(Preset<SystemPreset>.Find(62).text,
                config.name, clerkName ,hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                // Confirming adds 50 love exp to the current clerk and removes one cake.
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddNowClerkLoveExp(50);
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCake(-1);

                Singleton<AudioController>.Instance.PlayOneShot("SE10");

                UpdateCountText();
            });
        }

        //买咖啡豆
        private void BuyCoffeeBeans()
        {
            // Same flow as BuyKanban with item preset 2 and the CoffeeBeans count.
            ItemPreset config = Preset<ItemPreset>.Find(2);
            int cost = config.useCount;
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CatMoney;
            if (hasCount < cost)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(63).text);
                return;
            }
            string t = string.Format(Preset<SystemPreset>.Find(58).text,
                config.name, hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(-cost);
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCoffeeBeans(1);

                CatCafeAnalytics.BuyShopItemEvent(config.name);
                UpdateCountText();
            });
        }
        //用咖啡豆
        private void UseCoffeeBeans()
        {
            // Using needs at least one owned and a player level below 20; at level 20 or above,
            // system text 21 is shown instead and nothing is spent.
            ItemPreset config = Preset<ItemPreset>.Find(2);
            int hasCount = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData.CoffeeBeans;
            if (hasCount < 1)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(61).text);
                return;
            }

            //等级达到最高级了
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level >= 20)
            {
                MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(21).text);
                return;
            }


            string t = string.Format(Preset<SystemPreset>.Find(60).text,
                config.name, hasCount);
            MonoInstance<MainManager>.GetInstance().OpenDialog2Msg(t, () =>
            {
                // Confirming adds 20 exp and removes one bean, and SaveExp is called on player
                // data before the counts refresh.
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(20);
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddCoffeeBeans(-1);

                Singleton<AudioController>.Instance.PlayOneShot("SE10");

                MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                UpdateCountText();
            });
        }
        #endregion

        public override void Show(bool FadeIn = false, bool moveUp = false){
            // Always opens on the cat money tab, selecting it before base.Show makes the panel
            // visible.
            GotoPage(ShopUIState.CatMoney);
            base.Show(FadeIn, moveUp);
        }

        /// <summary>
        /// 强制跳转到XX界面
        /// </summary>
        /// <param name="shopUIState"></param>
        public void GotoPage(ShopUIState shopUIState)
        {
            // Public entry to force a tab; state is set first because SwitchShopUI reads it.
            state = shopUIState;
            SwitchShopUI();
        }

        /// <summary>
        /// 显示组切换
        /// </summary>
        private void SwitchShopUI()
        {
            // Turns the chosen tab's toggle on and the others off. Unity's Toggle fires
            // onValueChanged only when its value actually changes, so the click handlers run just
            // for toggles that flip. SwitchListUI is then called directly so the lists match state
            // even when no toggle changed, for example when the shop reopens with the cat money
            // tab already on.
            int nowPage = (int)state;
            for (int i = 0; i < 3; i++)
            {
                //当前页以外的toggle弹起
                if (i != nowPage) toggleArray[i].isOn = false;
                else toggleArray[nowPage].isOn = true;
            }
            SwitchListUI();
        }

        /// <summary>
        /// 切换列表
        /// </summary>
        private void SwitchListUI()
        {
            // Activates only the list for state and makes that tab's toggle non-interactable so it
            // can't be clicked again, while the other tabs stay clickable; for Item (2), lists 0
            // and 1 are hidden and toggles 0 and 1 enabled.
            int nowPage = (int)state;
            for (int i = 0; i < 3; i++)
            {
                //除了当前选择的，其它都关闭
                if (i != nowPage) {
                    listGroup[i].SetActive(false);
                    toggleArray[i].interactable = true;
                }
                else
                {
                    listGroup[nowPage].SetActive(true);
                    //当前页的toggle不可点击
                    toggleArray[nowPage].interactable = false;
                }
            }
        }

        public override void Update()
        {
            // Returns early while hidden; there is no per-frame work otherwise.
            if (!IsVisible())
            {
                return;
            }
        }
    }
}
