using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a count of a maximum, as "count/max".
/// </summary>
public class CountSlider : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    public void SetCount(int count, int max)
    {
        _text.text = count + "/" + max;
    }
}
