/*
 * Drives one purchase button in the shop. shopID picks which ownership flag in the player's save
 * data to check. That ownership, together with the connection flag kept by MainManager, decides
 * the price label, whether the button can be pressed, and whether the isSlae object shows. These
 * checks run whenever the object is enabled and again in Start. The public Buy methods, bound to
 * UI events, show a dialog and stop when offline; otherwise they pass the purchase to IAPManager
 * and then ask it to restore purchases.
 */
using SolroVio;
using UnityEngine;
using UnityEngine.UI;

public class IAPModel : MonoBehaviour
{
    public Text priceText;
    public GameObject isSlae;
    /// <summary>
    /// An empty shopID skips every ownership check and label update, leaving the button as it was
    /// set up in the scene.
    /// </summary>
    public string shopID = string.Empty;

    private Button buyBtn;

    // Start is called before the first frame update
    private void Start()
    {
        // In Unity, OnEnable runs before Start on first activation, so that first CheckShopState
        // finds buyBtn null and skips the button. This Start pass then sets the interactable state
        // once the Button is cached.
        buyBtn = GetComponent<Button>();
        if (shopID.Length > 0)
        {
            var hasShop = IsShopHas();
            SetShopBtn(hasShop);
        }
    }

    /// <summary>
    /// 查看是否已擁有
    /// </summary>
    /// <returns></returns>
    private bool IsShopHas()
    {
        var hasShop = false;

        if (shopID.Length > 0)
        {
            // IDs not listed fall through and count as not owned, so they show the store price and
            // stay pressable while online.
            switch (shopID)
            {
                case "catcafe_set_1_formal":
                    hasShop = GameManager.GetInstance().SaveSystem.playerData.IsHasCatCafeSet1;
                    break;

                // The ad-removal item counts as owned when IsHasAds is false. PlayerData loads
                // that flag as true by default, so a fresh save reads as not owned.
                case "remove_ads_formal":
                    hasShop = !GameManager.GetInstance().SaveSystem.playerData.IsHasAds;
                    break;

                case "no_boss_formal":
                    hasShop = GameManager.GetInstance().SaveSystem.playerData.IsHasNoBoss;
                    break;

                case "three_customer":
                    hasShop = GameManager.GetInstance().SaveSystem.playerData.IsHasAddTap;
                    break;
            }
        }
        return hasShop;
    }

    /// <summary>
    /// 顯示此頁面時，檢查物件狀態
    /// </summary>
    private void OnEnable()
    {
        CheckShopState();
    }

    /// <summary>
    /// 檢查物件狀態
    /// </summary>
    private void CheckShopState()
    {
        if (shopID.Length > 0)
        {
            var hasShop = IsShopHas();
            SetPriceText(hasShop);
            SetShopBtn(hasShop);
            SetSlaeImage(hasShop);
        }
    }

    /// <summary>
    /// 設定Button上面的文字
    /// </summary>
    /// <param name="hasShop"></param>
    private void SetPriceText(bool hasShop)
    {
        if (priceText == null)
        {
            return;
        }

        if (hasShop)
        {
            priceText.text = Preset<SystemPreset>.Find(55).text;
        }
        else
        {
            // Unowned items show the store price only while online; offline they show system
            // preset text 59 instead.
            if (ConnectionNetwork())
            {
                priceText.text = IAPManager.Instance.GetShopPrice(shopID);
            }
            else
            {
                priceText.text = Preset<SystemPreset>.Find(59).text;
            }
        }
    }

    /// <summary>
    /// 設定Button是否可以被點
    /// </summary>
    /// <param name="hasShop"></param>
    private void SetShopBtn(bool hasShop)
    {
        if (buyBtn == null)
        {
            return;
        }

        if (ConnectionNetwork())
        {
            // Online, the button is enabled only for items not yet owned; offline, it is disabled
            // whatever the ownership.
            buyBtn.interactable = !hasShop;
        }
        else
        {
            buyBtn.interactable = false;
        }
    }

    /// <summary>
    /// 設定是不是折扣區
    /// </summary>
    /// <param name="hasShop"></param>
    private void SetSlaeImage(bool hasShop)
    {
        if (isSlae == null)
        {
            return;
        }

        // Shown exactly when the item is owned and hidden otherwise.
        isSlae.SetActive(hasShop);
    }

    /// <summary>
    /// 測試用
    /// </summary>
    public void BuyTestShop()
    {
        // Every Buy method follows this pattern: offline, it shows system preset message 53 and
        // returns; online, it starts the named purchase and then calls RestorePurchases.
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyTestShop();
        IAPManager.Instance.RestorePurchases();
    }

    //=================== 商品購買區 ===================

    public void BuyCatMoney(int count)
    {
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        // count is passed through unchanged; IAPManager decides what it buys.
        IAPManager.Instance.BuyCatMoney(count);
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyCatCafeSet1()
    {
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyCatCafeSet1();
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyRemoveAds()
    {
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyRemoveAds();
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyNoBoss()
    {
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyNoBoss();
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyAddTap()
    {
        if (!ConnectionNetwork())
        {
            MainManager.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyAddTap();
        IAPManager.Instance.RestorePurchases();
    }

    private bool ConnectionNetwork()
    {
        // Reads the flag MainManager stores from CheckNetwork instead of querying reachability
        // itself.
        return MainManager.GetInstance().ConnectionNetwork;
    }
}
