using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level: its parts in order, whether its paint is infinite, whether it is the tutorial, and
/// a rotation sequence of its own.
/// </summary>
public class LevelSet : ScriptableObject
{
    [SerializeField]
    private List<LevelPartObject> _parts;
    [SerializeField]
    private bool _infinityInc;
    [SerializeField]
    private bool _isTutorial;
    [SerializeField]
    private bool _withCustomSequence;
    [SerializeField]
    private RotationSequence _customSequence;

    public int PartsCount => _parts.Count;
    public bool InfinityInc => _infinityInc;
    public bool IsTutorial => _isTutorial;
    public bool WithCustomSequence => _withCustomSequence;
    public RotationSequence CustomSequence => _customSequence;

    public LevelPartObject GetByIndex(int index)
    {
        return _parts[index];
    }

    /// <summary>
    /// Null past the last part.
    /// </summary>
    public LevelPartObject TryGetPart(int index)
    {
        return index < _parts.Count ? _parts[index] : null;
    }
}
