/// <summary>
/// Holds one clerk's saved state, keyed by the ID passed to the constructor, and moves it to and
/// from ES3. Every key is "ClerkData_" + ID + field name, so ID 3 uses "ClerkData_3HasClerk",
/// "ClerkData_3LoveLevels" and so on. When a key is absent, Load falls back to no clerk, two love
/// levels of 1, two exps of 0 and no new cloth. The inherited flags make a Load or Save started
/// during another return at once.
/// </summary>
public class ClerksData : ISaveData
{
    private const string hash = "ClerkData_";
    private bool hasClerk;
    private int ID = 1;

    public ClerksData(int setId)
    {
        ID = setId;
    }

    public bool HasClerk {
        get {
            return hasClerk;
        }
        set {
            hasClerk = value;
        }
    }

    public int[] LoveLevels {
        get; set;
    }

    public int[] LoveExps {
        get; set;
    }

    public bool HasNewCloth {
        get; set;
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        HasClerk = ES3.Load<bool>(hash + ID.ToString() + "HasClerk", false);
        LoveLevels = ES3.Load<int[]>(hash + ID.ToString() + "LoveLevels", new int[] { 1, 1 });
        LoveExps = ES3.Load<int[]>(hash + ID.ToString() + "LoveExps", new int[] { 0, 0 });
        HasNewCloth = ES3.Load<bool>(hash + ID.ToString() + "HasNewCloth", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<bool>(hash + ID.ToString() + "HasClerk", HasClerk);
        ES3.Save<int[]>(hash + ID.ToString() + "LoveLevels", LoveLevels);
        ES3.Save<int[]>(hash + ID.ToString() + "LoveExps", LoveExps);
        ES3.Save<bool>(hash + ID.ToString() + "HasNewCloth", HasNewCloth);
        isSaveing = false;
    }
}
