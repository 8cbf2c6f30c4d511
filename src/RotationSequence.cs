using System;

/// <summary>
/// Rotation speeds in degrees a second, played in order and looped; the sign is the direction.
/// </summary>
[Serializable]
public class RotationSequence
{
    public float[] speeds;
}
