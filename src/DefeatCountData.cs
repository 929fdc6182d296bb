/// <summary>
/// Keeps three saved values for one ID: a defeat count, a blacklist flag and an appeared flag. Each
/// is stored under "DefeatCountData_" + ID + a suffix, so ID 4 keeps its count at
/// "DefeatCountData_4Count". Each value has its own load and save pair, so a caller restores or
/// writes only the value it touched.
/// </summary>
public class DefeatCountData : ISaveData
{
    private const string hash = "DefeatCountData_";
    private int ID = 1;

    public DefeatCountData(int id)
    {
        ID = id;
    }

    public int DefeatCount {
        get; set;
    }

    public bool IsBlacklist {
        get; set;
    }

    public bool HasAppeared
    {
        get; set;
    }

    /// <summary>
    /// Restores only DefeatCount, defaulting to 0. IsBlacklist and HasAppeared stay false until
    /// LoadBlacklist and LoadHasAppeared are called.
    /// </summary>
    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        DefeatCount = ES3.Load<int>(hash + ID.ToString() + "Count", 0);
        isLoading = false;
    }

    /// <summary>
    /// All three loaders share the one isLoading flag, so a loader called while another runs
    /// returns without reading. The three savers share isSaveing in the same way.
    /// </summary>
    public void LoadBlacklist()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        IsBlacklist = ES3.Load<bool>(hash + ID.ToString() + "IsBlacklist", false);
        isLoading = false;
    }

    public void LoadHasAppeared()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        HasAppeared = ES3.Load<bool>(hash + ID.ToString() + "HasAppeared", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + ID.ToString() + "Count", DefeatCount);
        isSaveing = false;
    }

    public void SaveBlacklist()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<bool>(hash + ID.ToString() + "IsBlacklist", IsBlacklist);
        isSaveing = false;
    }

    public void SaveHasAppeared()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<bool>(hash + ID.ToString() + "HasAppeared", HasAppeared);
        isSaveing = false;
    }
}
