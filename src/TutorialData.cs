using SolroVio;

/// <summary>
/// Tutorial progress as an int (TutorialState), kept under TutorialState.
/// </summary>
public class TutorialData : ISaveData
{
    public int State {
        get; private set;
    }

    /// <summary>
    /// 設定並儲存教學進度
    /// </summary>
    public void SetTutorialState(TutorialState state)
    {
        State = (int)state;
        Save();
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        // A fresh save starts at Level_1 (0).
        State = ES3.Load<int>("TutorialState", (int)TutorialState.Level_1);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("TutorialState", State);
        isSaveing = false;
    }
}
