using System;

/// <summary>
/// Hands coins won on to the coins view.
/// </summary>
public class CoinsUiSpawner : SingletonMonobeh<CoinsUiSpawner>
{
    public void SpawnCoins(int count, Action<int> onArrived)
    {
        onArrived(count);
    }
}
