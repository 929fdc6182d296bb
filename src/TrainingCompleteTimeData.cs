/*
 * Loads and saves the time the running training finishes, through ES3 under the key
 * TrainingCompleteTime. When nothing is saved yet, Load sets the time to the moment of loading.
 */
using System;

/// <summary>
/// Time the running training finishes, kept under TrainingCompleteTime.
/// </summary>
public class TrainingCompleteTimeData : ISaveData
{
    public DateTime CompleteTime {
        get; set;
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        CompleteTime = ES3.Load<DateTime>("TrainingCompleteTime", DateTime.Now);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<DateTime>("TrainingCompleteTime", CompleteTime);
        isSaveing = false;
    }
}
