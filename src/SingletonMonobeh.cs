using UnityEngine;

/// <summary>
/// Base of the scene's single managers: Instance is found in the scene on first use and found
/// again once the cached one is destroyed.
/// </summary>
public class SingletonMonobeh<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}
