/// <summary>
/// A plain pair of love level and experience values with no load or save logic of its own.
/// </summary>
public class LoveData
{
    public int LoveLevel {
        get; set;
    }

    public int LoveExp {
        get; set;
    }

}
