using AppStore;
using SolroVio;

/// <summary>
/// 內購 : 向商店購買, 成功後給予商品並存檔
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
    private const string CAT_CAFE_SET_1 = "catcafe_set_1_formal";
    private const string REMOVE_ADS = "remove_ads_formal";
    private const string NO_BOSS = "no_boss_formal";
    private const string ADD_TAP = "three_customer";
    private const string CAT_MONEY = "catmoney_{0}";
    private const string TEST_SHOP = "test_shop";

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public string GetShopPrice(string shopID)
    {
        return Store.GetPrice(shopID);
    }

    public void BuyTestShop()
    {
        Store.Purchase(TEST_SHOP, ok => { });
    }

    public void BuyCatMoney(int count)
    {
        Store.Purchase(string.Format(CAT_MONEY, count), ok =>
        {
            if (ok)
            {
                GameManager.GetInstance().SaveSystem.AddCatMoney(count);
            }
        });
    }

    public void BuyCatCafeSet1()
    {
        BuyProduct(CAT_CAFE_SET_1);
    }

    public void BuyRemoveAds()
    {
        BuyProduct(REMOVE_ADS);
    }

    public void BuyNoBoss()
    {
        BuyProduct(NO_BOSS);
    }

    public void BuyAddTap()
    {
        BuyProduct(ADD_TAP);
    }

    /// <summary>
    /// 還原購買 : 給予找到的商品並存檔
    /// </summary>
    public void RestorePurchases()
    {
        Store.Restore(ids =>
        {
            bool granted = false;
            foreach (string id in ids)
            {
                granted |= GrantProduct(id);
            }
            if (granted)
            {
                GameManager.GetInstance().SaveSystem.playerData.Save();
            }
        });
    }

    private void BuyProduct(string productID)
    {
        Store.Purchase(productID, ok =>
        {
            if (ok && GrantProduct(productID))
            {
                GameManager.GetInstance().SaveSystem.playerData.Save();
            }
        });
    }

    /// <summary>
    /// 給予商品, 不認得的回傳 false
    /// </summary>
    private bool GrantProduct(string productID)
    {
        PlayerData playerData = GameManager.GetInstance().SaveSystem.playerData;
        switch (productID)
        {
            case CAT_CAFE_SET_1:
                playerData.IsHasCatCafeSet1 = true;
                return true;

            case REMOVE_ADS:
                playerData.IsHasAds = false;
                return true;

            case NO_BOSS:
                playerData.IsHasNoBoss = true;
                return true;

            case ADD_TAP:
                playerData.IsHasAddTap = true;
                return true;
        }
        return false;
    }
}
