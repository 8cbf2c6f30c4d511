/*
 * Moves one rotating capsule at a time through a level. PlaceNewObject instantiates a capsule at
 * the start point, puts the given part inside it, starts its rotation and slides it to the game
 * point. RemoveCurrent slides the capsule to the end point and destroys it there, while
 * DestroyCurrent removes all capsules at once. The last rotation sequence is kept so it can be
 * restarted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLevelObject : SingletonMonobeh<GameLevelObject>
{
    [SerializeField]
    private Transform _startCapsulePosition;
    [SerializeField]
    private Transform _gameCapsulePosition;
    [SerializeField]
    private Transform _endCapsulePosition;
    [SerializeField]
    private Transform _flashPosition;
    [SerializeField]
    private float _timeToSlideToGame = 1f;
    [SerializeField]
    private float _timeToSlideFromGame = 0.5f;
    [SerializeField]
    private float _timeToFlash = 0.5f;
    [SerializeField]
    private AnimationCurve _slideToGameView;
    [SerializeField]
    private AnimationCurve _slideFromGameView;

    [SerializeField]
    private ObjectRotation _capsuleRotationToInstantiate;
    [SerializeField]
    private ObjectRotation _currentCapsule;

    private bool _inited;
    private RotationSequence _sequence;
    private bool _inTransition;

    void Awake()
    {
        // A capsule assigned in the scene is destroyed on wake unless a placement has already
        // happened.
        if (_currentCapsule != null &&!_inited)
        {
            Destroy(_currentCapsule.gameObject);
            _currentCapsule = null;
        }
    }

    public void StopRotateCurrent()
    {
        if (_currentCapsule != null)
        {
            _currentCapsule.StopRotation(GameManager.Instance.Config.game_settings.time_to_change_speed);
        }

    }

    /// <summary>
    /// Uses the fixed start and game points rather than the capsule's current position; the
    /// callback runs once the capsule has snapped to the game point.
    /// </summary>
    IEnumerator SlideToGameView(Transform newTr, System.Action callback = null)
    {
        _inTransition = true;
        var startTime = Time.time;
        while(true)
        {
            // Elapsed time as a fraction of the slide: 0.25 s into a 1 s slide gives 0.25, which
            // the curve then maps to a lerp factor.
            var progress = (Time.time - startTime) / _timeToSlideToGame;
            if(progress >= 1f)
            {
                newTr.position = _gameCapsulePosition.position;
                break;
            }
            var p = _slideToGameView.Evaluate(progress);
            // LerpUnclamped lets curve values outside 0 to 1 overshoot the endpoints.
            newTr.position = Vector3.LerpUnclamped(_startCapsulePosition.position, _gameCapsulePosition.position,  p);
            yield return null;
        }
        _inTransition = false;
        if(callback != null)
            callback();
    }

    public void FlashCurrentCapsuleToFront(Vector3 pos)
    {
        if (_currentCapsule != null)
        {
            _flashPosition.position = pos;
            _inTransition = true;
            StartCoroutine(Move(_currentCapsule.transform, _currentCapsule.transform.position, _flashPosition.transform.position, _timeToFlash, _slideToGameView));
        }
    }

    /// <summary>
    /// Shared by flash and removal; with needDestroy the object is destroyed after reaching to.
    /// </summary>
    IEnumerator Move(Transform tr, Vector3 from, Vector3 to, float time, AnimationCurve curve, bool needDestroy = false)
    {
        var startTime = Time.time;
        // Ends on the exact target even when no frame lands on the end time.
        while (true)
        {
            var progress = (Time.time - startTime) / time;
            if (progress >= 1f)
            {
                tr.position = to;
                break;
            }
            var p = curve.Evaluate(progress);
            tr.position = Vector3.LerpUnclamped(from, to, p);
            yield return null;
        }
        if (needDestroy)
            Destroy(tr.gameObject);
    }

    public void DestroyCurrent()
    {
        // Stops running slides, so capsules still sliding out are destroyed here instead.
        StopAllCoroutines();
        _inTransition = false;
        // Capsules are children of this object, so this also reaches ones already detached from
        // _currentCapsule by RemoveCurrent.
        foreach (Transform child in transform)
        {
            if (child.GetComponent<ObjectRotation>() != null)
                Destroy(child.gameObject);
        }
        if (_currentCapsule != null)
        {
            Destroy(_currentCapsule.gameObject);
            _currentCapsule = null;
        }
    }

    private void StartRotation(RotationSequence sequence)
    {
        // Without a current capsule nothing is applied and the stored sequence stays unchanged.
        if (_currentCapsule != null)
        {
            var timeToChangeSpeed = GameManager.Instance.Config.game_settings.time_to_change_speed;
            var timeToWait = GameManager.Instance.Config.game_settings.time_to_wait;
            _currentCapsule.SetRotationSequence(sequence, timeToChangeSpeed, timeToWait);
            this._sequence = sequence;
        }
    }

    public void ContinueCurrentSequence()
    {
        // Re-applies the last sequence stored by StartRotation, with the timing settings read
        // again.
        StartRotation(_sequence);
    }

    public void RemoveCurrent()
    {
        if (_currentCapsule != null)
        {
            var tr = _currentCapsule.transform;
            StartCoroutine(Move(tr, tr.position, _endCapsulePosition.position, _timeToSlideFromGame, _slideFromGameView, true));
            // Cleared immediately, so a new capsule can be placed while this one is still sliding
            // out.
            _currentCapsule = null;
        }
    }

    public void JustHide()
    {
    }


    public void JustShowHided()
    {
    }

    public void PlaceNewObject(Transform part, RotationSequence sequence, System.Action callback)
    {
        if (_inited && _currentCapsule != null)
        {
            RemoveCurrent();
        }
        // Rotation starts before positioning and the slide; the callback is handed to
        // SlideToGameView and runs when the slide ends.
        _currentCapsule = GetCapsule();
        StartRotation(sequence);
        _currentCapsule.transform.position = _startCapsulePosition.position;
        // Passing false for worldPositionStays and then zeroing the local position centers the
        // part inside the capsule.
        part.transform.SetParent(_currentCapsule.transform, false);
        part.transform.localPosition = Vector3.zero;
        StartCoroutine(SlideToGameView(_currentCapsule.transform, callback));

        _inited = true;
    }

    public void ShowLastObject()
    {
    }

    public bool InTransition { get { return _inTransition; } }
    public ObjectRotation CurrentCapsule { get { return _currentCapsule; } }
    public RotationSequence Sequence { get { return _sequence; } }

    /// <summary>
    /// Parented to this transform, which lets DestroyCurrent find it among the children.
    /// </summary>
    private ObjectRotation GetCapsule()
    {
        return Instantiate(_capsuleRotationToInstantiate, Vector3.zero, Quaternion.identity, transform);
    }

    private void ReturnCapsule(Transform tr)
    {
        Destroy(tr.gameObject);
    }
}
