/// <summary>
/// What the player chose when the paint ran out.
/// </summary>
public enum OutOfPaintAction
{
    Replay,
    Coins,
    WatchAds
}
