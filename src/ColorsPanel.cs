using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle for each paint colour; turning one on raises OnToggled with its colour index.
/// </summary>
public class ColorsPanel : MonoBehaviour
{
    [SerializeField]
    private Toggle _togglePrefab;

    public event Action<int> OnToggled;

    public void InitByIndices(List<int> indices, MaterialsLib lib)
    {
        foreach (int index in indices)
        {
            Toggle toggle = Instantiate(_togglePrefab, transform.position, Quaternion.identity, transform);
            toggle.name = lib[index].name;
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    OnToggled?.Invoke(index);
                }
            });
        }
    }
}
