using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Praise for a part finished without a miss, with its reward; it hides itself after a moment.
/// </summary>
public class AmazingDialog : MonoBehaviour
{
    [SerializeField]
    private Text _rewardText;
    [SerializeField]
    private float _showTime = 1f;

    public void Show(int reward)
    {
        gameObject.SetActive(true);
        _rewardText.text = "+" + reward;
        StartCoroutine(HideLater());
    }

    IEnumerator HideLater()
    {
        yield return new WaitForSeconds(_showTime);
        gameObject.SetActive(false);
    }
}
