/// <summary>
/// Save data for one partner page, keyed as CooperationData_ plus the ID plus HomePageCakeGot.
/// </summary>
public class CooperationData : ISaveData
{
    private const string hash = "CooperationData_";
    private int ID = 1;

    public CooperationData(int id)
    {
        ID = id;
    }

    public bool HomePageCakeGot {
        get; set;
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        HomePageCakeGot = ES3.Load<bool>(hash + ID.ToString() + "HomePageCakeGot", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<bool>(hash + ID.ToString() + "HomePageCakeGot", HomePageCakeGot);
        isSaveing = false;
    }
}
