/// <summary>
/// Saves one click counter per ID under the key "ClickCountData_" + ID + "Count", so ID 5 uses
/// "ClickCountData_5Count". Load gives 0 when that key was never saved, and the inherited flags
/// make a nested Load or Save return without work.
/// </summary>
public class ClickCountData : ISaveData
{
    private const string hash = "ClickCountData_";
    private int ID = 1;

    public ClickCountData(int id)
    {
        ID = id;
    }

    public int ClickCount {
        get; set;
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;

        ClickCount = ES3.Load<int>(hash + ID.ToString() + "Count", 0);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + ID.ToString() + "Count", ClickCount);
        isSaveing = false;
    }
}
