using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how far each part of the level was coloured, as "coloured/total" a part.
/// </summary>
public class LevelViewManager : SingletonMonobeh<LevelViewManager>
{
    [SerializeField]
    private GameObject _view;
    [SerializeField]
    private Text _progressText;

    public void SetLevelViewProgress(List<PartProgress> progresses)
    {
        _progressText.text = string.Join(" ", progresses.Select(p => p.Colorized + "/" + p.Total));
    }

    public void ShowFlashed()
    {
        _view.SetActive(true);
    }

    public void Hide()
    {
        _view.SetActive(false);
    }
}
