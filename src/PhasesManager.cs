using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the level to play from the saved progress, advances it when a level is won, and turns
/// the camera and the spring for each game state.
/// </summary>
public class PhasesManager : SingletonMonobeh<PhasesManager>
{
    [SerializeField]
    private List<LevelSet> _levels;
    [SerializeField]
    private DifficultySetup _difficultySetup;
    private PlayerProgress _progress = new PlayerProgress();

    public DifficultySetup DifficultySetup => _difficultySetup;
    public PlayerProgress Progress => _progress;

    void Start()
    {
        GameManager.Instance.OnFinishLevel += OnFinishLevel;
        StartLevel();
    }

    void OnFinishLevel()
    {
        _progress.Currentlevel++;
    }

    public void StartLevel()
    {
        GameManager.Instance.LevelStart(_levels[_progress.Currentlevel % _levels.Count]);
    }

    public void SetState(GameState state)
    {
        Debug.Log("State: " + state);
        if (state == GameState.MiniLevel)
        {
            InputManager.Instance.Show();
        }
    }

    public void RotateCameraFront()
    {
        RotateCamera(0f);
    }

    public void RotateCameraBack()
    {
        RotateCamera(180f);
    }

    private void RotateCamera(float angle)
    {
        Transform cameraTransform = Camera.main.transform;
        Vector3 angles = cameraTransform.localEulerAngles;
        angles.y = angle;
        cameraTransform.localEulerAngles = angles;
    }
}
