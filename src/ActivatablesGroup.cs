/*
 * Shows or hides every listed Activatable, calling each one in list order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides several UI pieces together.
/// </summary>
public class ActivatablesGroup : MonoBehaviour
{
    /// <summary>
    /// Filled by the scene builder; if the list is null, both methods throw.
    /// </summary>
    [SerializeField]
    private List<Activatable> _activatables;

    public void Enable()
    {
        foreach (Activatable activatable in _activatables)
        {
            activatable.Enable();
        }
    }

    public void Disable()
    {
        foreach (Activatable activatable in _activatables)
        {
            activatable.Disable();
        }
    }
}
