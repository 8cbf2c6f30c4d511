using UnityEngine;

/// <summary>
/// A UI piece shown and hidden as a whole.
/// </summary>
public class Activatable : MonoBehaviour
{
    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
