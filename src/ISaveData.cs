/// <summary>
/// Base for the save classes: two flags that their Load and Save methods set to skip re-entrant
/// calls.
/// </summary>
public class ISaveData
{
    protected bool isSaveing;

    protected bool isLoading;
}
