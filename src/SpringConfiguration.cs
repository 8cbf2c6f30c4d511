using UnityEngine;

/// <summary>
/// Where the spring rests and how far it pulls, along z from its own position, and the heights a
/// throw reaches, along y from its target, as the game settings give them.
/// </summary>
public class SpringConfiguration : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve _springPower;
    [SerializeField]
    private Transform _target;

    public AnimationCurve SpringPower => _springPower;
    public Vector3 SpringStartPosition => transform.position + Vector3.forward * Settings.springStartTarget;
    public Vector3 SpringEndPosition => transform.position + Vector3.forward * Settings.springEndTarget;
    public Vector3 TopPosition => _target.position + Vector3.up * Settings.topTarget;
    public Vector3 BotPosition => _target.position + Vector3.up * Settings.botTarget;

    private GameSettings Settings => GameManager.Instance.Config.game_settings;
}
