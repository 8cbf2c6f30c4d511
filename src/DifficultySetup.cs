using UnityEngine;

/// <summary>
/// The rotation sequence index for each part number, the first entry for part 1; past the end,
/// the last one.
/// </summary>
public class DifficultySetup : ScriptableObject
{
    [SerializeField]
    private int[] _sequenceIndices;

    public int GetSeqIndex(int partCounter)
    {
        return _sequenceIndices[Mathf.Min(partCounter - 1, _sequenceIndices.Length - 1)];
    }

    /// <summary>
    /// The text of the sequence label.
    /// </summary>
    public string ToString(int partCounter)
    {
        return "Sequence " + GetSeqIndex(partCounter);
    }
}
