using System;

/// <summary>
/// 獎勵廣告
/// </summary>
public class AdmobManager
{
    /// <summary>
    /// 廣告的獎勵種類
    /// </summary>
    public enum RewardType
    {
        ClickCusAdd,
        CatMoney,
        Training,
    }

    /// <summary>
    /// 播放獎勵廣告, 關閉時回報是否看完
    /// </summary>
    public static void Show(Action<bool> onClosed)
    {
        AdNetwork.RewardedAd.Show(onClosed);
    }
}
