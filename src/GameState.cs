/// <summary>
/// What the game is showing.
/// </summary>
public enum GameState
{
    MiniLevel,
    BetweenMiniLevels,
    WinScreen,
    LoseScreen
}
