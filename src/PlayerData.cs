/*
 * Holds the player's core progress, purchase flags and choices in memory and saves them through
 * ES3 under bare keys with no prefix. Load restores every field, using defaults such as level 1
 * and clerk 1 when a key is missing, and Save writes them all back. Each smaller SaveX method
 * writes one or two keys, so frequent changes such as money or exp touch only their own entries.
 * All save methods share the inherited isSaveing flag, so a save started while another runs on the
 * same object returns at once.
 */
using SolroVio;
using System;

public class PlayerData : ISaveData
{
    /// <summary>
    /// These initial values match Load's defaults for the same keys, so an object read before Load
    /// already holds starting numbers.
    /// </summary>
    private int money;
    private int level = 1;
    private int levelExp;
    private int hPLevel = 1;
    private int eloquenceLevel = 1;
    private int apologizeCount;
    private int isTraining;
    private int nowClerkID = 1;
    private int nowDecorationID = 1;

    /// <summary>
    /// A public field rather than a property. Load fills it through LoadClerkClothIndex, and Save
    /// writes it with the other values.
    /// </summary>
    public int NowClerkClothIndex;

    #region ===== 資料相關 =====

    public int Money {
        get {
            return money;
        }
        set {
            money = value;
        }
    }

    public int Level {
        get {
            return level;
        }
        set {
            level = value;
        }
    }

    public int LevelExp {
        get {
            return levelExp;
        }
        set {
            levelExp = value;
        }
    }

    public int HPLevel {
        get {
            return hPLevel;
        }
        set {
            hPLevel = value;
        }
    }

    public int EloquenceLevel {
        get {
            return eloquenceLevel;
        }
        set {
            eloquenceLevel = value;
        }
    }

    public int ApologizeLevel {
        get; set;
    }

    public int ApologizeCount {
        get {
            return apologizeCount;
        }
        set {
            apologizeCount = value;
        }
    }

    /// <summary>
    /// Stored as an int, not a bool. Load defaults it to 0, and SaveIsTraining writes it alone.
    /// </summary>
    public int IsTraining {
        get {
            return isTraining;
        }
        set {
            isTraining = value;
        }
    }

    public int NowClerkID {
        get {
            return nowClerkID;
        }
        set {
            nowClerkID = value;
        }
    }

    public int NowDecorationID {
        get {
            return nowDecorationID;
        }
        set {
            nowDecorationID = value;
        }
    }

    /// <summary>
    /// When no value has been saved, Load sets this to the current time, so a first launch reads it
    /// as now.
    /// </summary>
    public DateTime OffLineDateTime {
        get; set;
    }

    public bool FirstHiredTalk { get; set; }
    /// <summary>
    /// Loaded from the key "isHasAds" with a default of true. IAPModel treats the ad-removal item
    /// as owned when this is false.
    /// </summary>
    public bool IsHasAds {
        get; set;
    }

    public bool IsHasCatCafeSet1 { get; set; }

    public bool IsHasNoBoss { get; set;  }

    public bool IsHasAddTap { get; set; }

    public bool IsExploredEasterEgg { get; set; }

    public bool IsCaredForUs { get; set; }

    #endregion ===== 資料相關 =====

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        Money = ES3.Load<int>("Money", 0);
        Level = ES3.Load<int>("Level", 1);
        LevelExp = ES3.Load<int>("LevelExp", 0);
        HPLevel = ES3.Load<int>("HPLevel", 1);
        EloquenceLevel = ES3.Load<int>("EloquenceLevel", 1);
        ApologizeLevel = ES3.Load<int>("ApologizeLevel", 1);
        // ApologizeCount is stored under the key "ApologizeExp". Save and SaveApologizeLevel use
        // the same key, so renaming it would stop existing saves from loading the value.
        ApologizeCount = ES3.Load<int>("ApologizeExp", 0);
        IsTraining = ES3.Load<int>("IsTraining", 0);
        NowClerkID = ES3.Load<int>("NowClerkID", 1);
        // LoadClerkClothIndex checks no isLoading flag, so calling it here inside Load still runs.
        LoadClerkClothIndex();

        NowDecorationID = ES3.Load<int>("NowDecorationID", 1);
        // DateTime.Now is read afresh on each Load, so this default differs from call to call.
        OffLineDateTime = ES3.Load<DateTime>("OffLineDateTime", DateTime.Now);
        FirstHiredTalk = ES3.Load<bool>("FirstHiredTalk", false);
        IsHasAds = ES3.Load<bool>("isHasAds", true);
        IsHasCatCafeSet1 = ES3.Load<bool>("IsHasCatCafeSet1", false);
        IsHasNoBoss = ES3.Load<bool>("IsHasNoBoss", false);
        IsHasAddTap = ES3.Load<bool>("IsHasAddTap", false);
        IsExploredEasterEgg = ES3.Load<bool>("IsExploredEasterEgg", false);
        IsCaredForUs = ES3.Load<bool>("IsCaredForUs", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        // Writes every field Load reads, under the same keys, so a Save followed by a Load gives
        // back the same values.
        ES3.Save<int>("Money", Money);
        ES3.Save<int>("Level", Level);
        ES3.Save<int>("LevelExp", LevelExp);
        ES3.Save<int>("HPLevel", HPLevel);
        ES3.Save<int>("EloquenceLevel", EloquenceLevel);
        ES3.Save<int>("ApologizeLevel", ApologizeLevel);
        ES3.Save<int>("ApologizeExp", ApologizeCount);
        ES3.Save<int>("IsTraining", IsTraining);
        ES3.Save<int>("NowClerkID", NowClerkID);
        ES3.Save<int>("NowClerkClothIndex", NowClerkClothIndex);
        ES3.Save<int>("NowDecorationID", NowDecorationID);
        ES3.Save<DateTime>("OffLineDateTime", OffLineDateTime);
        ES3.Save<bool>("FirstHiredTalk", FirstHiredTalk);
        ES3.Save<bool>("isHasAds", IsHasAds);
        ES3.Save<bool>("IsHasCatCafeSet1", IsHasCatCafeSet1);
        ES3.Save<bool>("IsHasNoBoss", IsHasNoBoss);
        ES3.Save<bool>("IsHasAddTap", IsHasAddTap);
        ES3.Save<bool>("IsExploredEasterEgg", IsExploredEasterEgg);
        ES3.Save<bool>("IsCaredForUs", IsCaredForUs);
        isSaveing = false;
    }

    /// <summary>
    /// 儲存金錢
    /// </summary>
    public void SaveMoney()
    {
        // Every partial save shares isSaveing with Save, so one called while another save runs on
        // this object writes nothing.
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("Money", Money);
        isSaveing = false;
    }

    /// <summary>
    /// 儲存經驗值
    /// </summary>
    public void SaveExp()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("LevelExp", LevelExp);
        isSaveing = false;
    }

    /// <summary>
    /// 儲存等級
    /// </summary>
    public void SaveLevel()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("Level", Level);
        isSaveing = false;
    }

    //=========== 店員著裝資料 ===========
    public void LoadClerkClothIndex()
    {
        // Defaults to 0 when nothing was saved. Unlike the other loaders, it checks no flag.
        NowClerkClothIndex = ES3.Load<int>("NowClerkClothIndex", 0);
    }

    public void SaveClerkClothIndex()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("NowClerkClothIndex", NowClerkClothIndex);
        isSaveing = false;
    }

    //=========== 用於存放訓練中升級的 ==========
    public void SaveIsTraining()
    {
        if (isSaveing)
        {
            return;
        }
        isSaveing = true;
        ES3.Save<int>("IsTraining", IsTraining);
        isSaveing = false;
    }

    /// <summary>
    /// 存店員體力的等級
    /// </summary>
    public void SaveHpLevel()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("HPLevel", HPLevel);
        isSaveing = false;
    }

    /// <summary>
    /// 存店員技巧的等級
    /// </summary>
    public void SaveEloquenceLevel()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("EloquenceLevel", EloquenceLevel);
        isSaveing = false;
    }

    /// <summary>
    /// 存店員體力道歉的等級
    /// </summary>
    public void SaveApologizeLevel()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        // Writes the apology count and then the level, under the same keys Save uses.
        ES3.Save<int>("ApologizeExp", ApologizeCount);
        ES3.Save<int>("ApologizeLevel", ApologizeLevel);
        isSaveing = false;
    }

    public void SaveIsCaredForUs()
    {
        if (isSaveing) {
            return;
        }
        isSaveing = true;
        ES3.Save<bool>("IsCaredForUs", IsCaredForUs);
        isSaveing = false;
    }

    public void SaveIsExploredEasterEgg()
    {
        if (isSaveing) {
            return;
        }
        isSaveing = true;
        ES3.Save<bool>("IsExploredEasterEgg", IsExploredEasterEgg);
        isSaveing = false;
    }

}
