/// <summary>
/// Holds the player's four item counts (cat money, kanban, cake and coffee beans) and saves them
/// through ES3 under fixed keys: "ItemData_" plus the field name, with no per-instance ID. Save
/// writes all four. Each SaveX method writes one count, so changing one item touches only its key.
/// All five save methods share the isSaveing flag.
/// </summary>
public class ItemData : ISaveData
{
    private const string hash = "ItemData_";
    private int catMoney;
    private int kanban; //拉客看板
    private int cake;
    private int coffeeBeans;

    public int CatMoney {
        get {
            return catMoney;
        }
        set {
            catMoney = value;
        }
    }

    public int Kanban {
        get {
            return kanban;
        }
        set {
            kanban = value;
        }
    }

    public int Cake {
        get {
            return cake;
        }
        set {
            cake = value;
        }
    }

    public int CoffeeBeans {
        get {
            return coffeeBeans;
        }
        set {
            coffeeBeans = value;
        }
    }

    public void Load()
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        // Each count defaults to 0 when its key has never been saved, so a new game starts with
        // none of these items.
        CatMoney = ES3.Load<int>(hash + "CatMoney", 0);
        Kanban = ES3.Load<int>(hash + "Kanban", 0);
        Cake = ES3.Load<int>(hash + "Cake", 0);
        CoffeeBeans = ES3.Load<int>(hash + "CoffeeBeans", 0);
        isLoading = false;
    }

    public void Save()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + "CatMoney", CatMoney);
        ES3.Save<int>(hash + "Kanban", Kanban);
        ES3.Save<int>(hash + "Cake", Cake);
        ES3.Save<int>(hash + "CoffeeBeans", CoffeeBeans);
        isSaveing = false;
    }

    /// <summary>
    /// Writes nothing if another save on this object is in progress, since all five save methods
    /// set the same isSaveing flag.
    /// </summary>
    public void SaveCatMoney()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + "CatMoney", CatMoney);
        isSaveing = false;
    }

    public void SaveKanban()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + "Kanban", Kanban);
        isSaveing = false;
    }

    public void SaveCake()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + "Cake", Cake);
        isSaveing = false;
    }

    public void SaveCoffeeBeans()
    {
        if (isSaveing)
        {
            return;
        }

        isSaveing = true;
        ES3.Save<int>(hash + "CoffeeBeans", CoffeeBeans);
        isSaveing = false;
    }
}
