using UnityEngine;

/// <summary>
/// Scene component that the scripts here only hold a reference to.
/// </summary>
public class Coin : MonoBehaviour
{
}
