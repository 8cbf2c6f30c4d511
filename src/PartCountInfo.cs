/// <summary>
/// Which part of how many is played, and whether the counter is shown.
/// </summary>
public class PartCountInfo
{
    public readonly int Current;
    public readonly int Total;
    public readonly bool Visible;

    public PartCountInfo(int current, int total, bool visible)
    {
        Current = current;
        Total = total;
        Visible = visible;
    }
}
