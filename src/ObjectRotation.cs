/*
 * Spins the object about its local y axis at a speed that eases between targets.
 * SetRotationSequence cycles through the sequence's speeds without end, easing to each one and
 * then holding it for timeToWait. StopRotation eases the speed to zero. Both first stop the
 * running coroutines, so only one routine drives _speed at a time.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns the capsule around y, easing to each speed of a sequence in turn and holding it.
/// </summary>
public class ObjectRotation : MonoBehaviour
{
    private float _speed;

    public void SetRotationSequence(RotationSequence sequence, float timeToChangeSpeed, float timeToWait)
    {
        StopAllCoroutines();
        StartCoroutine(PlaySequence(sequence, timeToChangeSpeed, timeToWait));
    }

    public void StopRotation(float timeToChangeSpeed)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeSpeed(0f, timeToChangeSpeed));
    }

    IEnumerator PlaySequence(RotationSequence sequence, float timeToChangeSpeed, float timeToWait)
    {
        while (true)
        {
            foreach (float speed in sequence.speeds)
            {
                yield return ChangeSpeed(speed, timeToChangeSpeed);
                yield return new WaitForSeconds(timeToWait);
            }
        }
    }

    IEnumerator ChangeSpeed(float target, float time)
    {
        // Starts from the current speed, so a new target set during an easing goes on from there;
        // from 0 to 45 over 1 s, it is 22.5 at 0.5 s.
        float from = _speed;
        float startTime = Time.time;
        while (Time.time < startTime + time)
        {
            _speed = Mathf.Lerp(from, target, (Time.time - startTime) / time);
            yield return null;
        }
        // Snaps to the target exactly, and also covers a time of 0, where the loop never runs.
        _speed = target;
    }

    void Update()
    {
        Vector3 angles = transform.localEulerAngles;
        // Degrees per second, scaled by the game's continue multiplier.
        angles.y += _speed * GameManager.Instance.ContinueMultiplier * Time.deltaTime;
        transform.localEulerAngles = angles;
    }
}
