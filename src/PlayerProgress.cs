using UnityEngine;

/// <summary>
/// The player's saved progress.
/// </summary>
public class PlayerProgress
{
    public int Currentlevel
    {
        get { return PlayerPrefs.GetInt("Currentlevel", 0); }
        set { PlayerPrefs.SetInt("Currentlevel", value); }
    }
}
