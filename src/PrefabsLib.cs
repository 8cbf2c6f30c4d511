using UnityEngine;

/// <summary>
/// Asset that the scripts here only hold a reference to.
/// </summary>
public class PrefabsLib : ScriptableObject
{
}
