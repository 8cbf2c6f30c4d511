/*
 * Flies a paint ball from where it is to a target over flyTime, then casts a ray forward to colour
 * the piece in front of it. Init has to run before Throw, since Fly uses the material and the
 * curves that Init stores. onResult reports whether a piece was coloured, and the ball then
 * destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A paint ball: flies to its target on the trajectory's path, then colours the piece ahead of
/// it, if one is still to colour.
/// </summary>
public class Projectile : MonoBehaviour
{
    private Material _material;
    private AnimationCurve _curveY;
    private AnimationCurve _curveSpeedFade;

    public void Init(int colorIndex, MaterialsLib lib, AnimationCurve curveY, AnimationCurve curveSpeedFade)
    {
        _material = lib[colorIndex];
        GetComponent<Renderer>().material = _material;
        _curveY = curveY;
        _curveSpeedFade = curveSpeedFade;
    }

    public void Throw(Vector3 target, float flyTime, float missZ, Action<bool> onResult)
    {
        StartCoroutine(Fly(target, flyTime, missZ, onResult));
    }

    IEnumerator Fly(Vector3 target, float flyTime, float missZ, Action<bool> onResult)
    {
        Vector3 start = transform.position;
        float startTime = Time.time;
        while (true)
        {
            // Capped at 1, so the last frame puts the ball at the curve's end.
            float progress = Mathf.Min((Time.time - startTime) / flyTime, 1f);
            float way = _curveSpeedFade.Evaluate(progress);
            // The fade curve turns the share of time gone into the share of the way covered;
            // LerpUnclamped keeps curve values above 1 too.
            Vector3 position = Vector3.LerpUnclamped(start, target, way);
            position.y += _curveY.Evaluate(way);
            transform.position = position;
            if (progress >= 1f)
            {
                break;
            }
            yield return null;
        }

        bool colorized = false;
        // The ray runs from the ball up to the miss line: from z 3 with missZ 10 it is 7 long. The
        // layer check means that pieces already coloured don't count.
        if (Physics.Raycast(new Ray(transform.position, Vector3.forward), out RaycastHit hit, missZ - transform.position.z, GlobalConstants.ColorizableMask)
            && hit.collider.gameObject.layer == LayerMask.NameToLayer("ObjectForColoring"))
        {
            hit.collider.GetComponentInParent<LevelPartObject>().Colorize(hit.collider.gameObject, _material);
            colorized = true;
        }
        onResult(colorized);
        Destroy(gameObject);
    }
}
