using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's coins, kept in PlayerPrefs and shown in a text.
/// </summary>
public class CoinsCountView : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    public int Count => PlayerPrefs.GetInt("Coins", 0);

    public void LoadCoinsCount()
    {
        _text.text = Count.ToString();
    }

    public void AddCoins(int count)
    {
        PlayerPrefs.SetInt("Coins", Count + count);
        LoadCoinsCount();
    }

    public void RemoveCoins(int count)
    {
        AddCoins(-count);
    }
}
