using System;

/// <summary>
/// Lottery tickets (at most 6) and the time the next one is due.
/// </summary>
public class LotteryData : ISaveData
{
    private const int MAX_COUNT = 6;

    public int Count {
        get; private set;
    }

    public DateTime CompleteTime {
        get; set;
    }

    /// <summary>
    /// 增減抽獎券, 保持在 0 ~ 6, 並存檔
    /// </summary>
    public void AddCount(int count)
    {
        Count = Math.Clamp(Count + count, 0, MAX_COUNT);
        Save();
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        Count = ES3.Load<int>("LotteryCount", MAX_COUNT);
        CompleteTime = ES3.Load<DateTime>("LotteryCompleteTime", DateTime.Now);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>("LotteryCount", Count);
        ES3.Save<DateTime>("LotteryCompleteTime", CompleteTime);
        isSaveing = false;
    }
}
