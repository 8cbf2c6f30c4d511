using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window shown when the paint runs out, with the price of a buyout.
/// </summary>
public class LoseScreen : MonoBehaviour
{
    [SerializeField]
    private Text _buyoutPrice;

    public void Show()
    {
        gameObject.SetActive(true);
        _buyoutPrice.text = GameManager.Instance.BuyoutPrice.ToString();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
