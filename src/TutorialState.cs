/// <summary>
/// Which hint the tutorial shows: the hand while the spring rests, the trajectory while it is pulled.
/// </summary>
public enum TutorialState
{
    Hand,
    Trajectory
}
