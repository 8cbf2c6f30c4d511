using UnityEngine;

/// <summary>
/// Counts the throws of a bonus round; with none left, as by default, it is stopped and the
/// level's own paint is used.
/// </summary>
public class BonusLevelAims : SingletonMonobeh<BonusLevelAims>
{
    [SerializeField]
    private int _throwsCount;
    private int _throwsLeft;

    public bool Stopped => _throwsLeft == 0;

    void Awake()
    {
        _throwsLeft = _throwsCount;
    }

    public bool TryGetSpawn()
    {
        return !Stopped;
    }

    /// <summary>
    /// Counts a bonus throw down; the last one ends the round.
    /// </summary>
    public void UpdateProjectilesCount()
    {
        if (Stopped)
        {
            return;
        }
        _throwsLeft--;
        GameManager.Instance.SetBallsCount(_throwsLeft, _throwsCount);
        if (Stopped)
        {
            GameManager.Instance.OnFinish(true);
        }
    }
}
