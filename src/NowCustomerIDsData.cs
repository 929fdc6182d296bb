using System.Collections.Generic;

/// <summary>
/// IDs of the customers now in the shop, kept under NowCustomerIDs.
/// </summary>
public class NowCustomerIDsData : ISaveData
{
    private const string key = "NowCustomerIDs";

    public List<int> IDs {
        get; private set;
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        IDs = ES3.Load<List<int>>(key, new List<int>());
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<List<int>>(key, IDs);
        isSaveing = false;
    }
}
