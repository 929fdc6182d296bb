using Analytics;

/// <summary>
/// 遊戲的分析事件
/// </summary>
public static class CatCafeAnalytics
{
    public static void Help1Event()
    {
        AnalyticsEvent.Send("Help1", "step", 1);
    }

    public static void Help2Event()
    {
        AnalyticsEvent.Send("Help2", "step", 2);
    }

    public static void BuyClerkEvent(string clerkName)
    {
        AnalyticsEvent.Send("BuyClerk", "clerk", clerkName);
    }

    public static void BuyClerkClothesEvent(string clerkName)
    {
        AnalyticsEvent.Send("BuyClerkClothes", "clerk", clerkName);
    }

    public static void ClickLinkEvent(string cooperationName)
    {
        AnalyticsEvent.Send("ClickLink", "cooperation", cooperationName);
    }

    public static void TrainingHpEvent(int level)
    {
        AnalyticsEvent.Send("TrainingHp", "level", level);
    }

    public static void TrainingIntEvent(int level)
    {
        AnalyticsEvent.Send("TrainingInt", "level", level);
    }

    public static void BuyShopItemEvent(string itemName)
    {
        AnalyticsEvent.Send("BuyShopItem", "item", itemName);
    }
}
