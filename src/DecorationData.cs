/// <summary>
/// Records whether the decoration with the given ID is owned, stored as "DecorationData_" + ID +
/// "IsHas" (ID 2 gives "DecorationData_2IsHas") and read back as false when nothing was saved. The
/// inherited isLoading and isSaveing flags make a nested Load or Save return immediately.
/// </summary>
public class DecorationData : ISaveData
{
    private const string hash = "DecorationData_";
    private bool isHas;
    private int ID = 1;

    public DecorationData(int setId)
    {
        ID = setId;
    }

    public bool IsHas {
        get {
            return isHas;
        }
        set {
            isHas = value;
        }
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        IsHas = ES3.Load<bool>(hash + ID.ToString() + "IsHas", false);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<bool>(hash + ID.ToString() + "IsHas", IsHas);
        isSaveing = false;
    }
}
