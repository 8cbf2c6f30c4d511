using UnityEngine;

/// <summary>
/// Shows the hand hint while the spring rests and, with the trajectory setting on, the dotted
/// trajectory while it is pulled.
/// </summary>
public class TutorialManager : SingletonMonobeh<TutorialManager>
{
    [SerializeField]
    private GameObject _hand;
    [SerializeField]
    private Transform _trajectory;

    public void SetState(TutorialState state)
    {
        _hand.SetActive(state == TutorialState.Hand);
        bool showTrajectory = GameManager.Instance.DebugTrajectoryOn.Value && state == TutorialState.Trajectory;
        _trajectory.gameObject.SetActive(showTrajectory);
        if (showTrajectory)
        {
            Vector3[] points = InputManager.Instance.GetTrajectory(out Vector3 endPoint);
            int i = 0;
            foreach (Transform dot in _trajectory)
            {
                dot.position = points[i++];
            }
        }
    }
}
