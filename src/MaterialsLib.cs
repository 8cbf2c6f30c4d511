using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The paint colours a ball can take.
/// </summary>
public class MaterialsLib : ScriptableObject
{
    [SerializeField]
    private List<Material> _materials;

    public int Count => _materials.Count;

    public Material this[int index] => _materials[index];
}
