/// <summary>
/// How many pieces of a part are coloured, of how many.
/// </summary>
public class PartProgress
{
    public readonly int Colorized;
    public readonly int Total;

    public PartProgress(int colorized, int total)
    {
        Colorized = colorized;
        Total = total;
    }
}
