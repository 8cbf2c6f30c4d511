using System;
using UnityEngine;

/// <summary>
/// The game config: settings and rotation sequences, mapped from JSON by field name.
/// </summary>
[Serializable]
public class GameConfig
{
    public GameSettings game_settings;
    public RotationSequence[] sequences;

    public string JsonTextData => JsonUtility.ToJson(this);

    /// <summary>
    /// The sequence at level + index; past the end, the last one.
    /// </summary>
    public RotationSequence GetSequenceByIndex(int level, int index)
    {
        return sequences[Mathf.Min(level + index, sequences.Length - 1)];
    }
}
