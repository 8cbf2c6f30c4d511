/*
 * Turns drag input on a slingshot spring into throws. OnDrag raycasts the pointer onto the
 * "DragPlane" layer and clamps the handle along local z between the min (rest) and max range
 * markers. On release, Way maps the pull through the SpringPower curve, and a pull of at least 0.1
 * throws the current projectile through GameManager.ThrowWithPower; a recoil animation follows
 * either way. Update snaps the handle back to rest when not dragging, keeps the held projectile on
 * the sphere, and bends the spring mesh through its blend shape. GetTrajectory samples the
 * predicted flight path for drawing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : SingletonMonobeh<InputManager>, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [SerializeField]
    private SpringConfiguration _springConfiguration;

    [SerializeField]
    private Transform _draggable;

    [SerializeField]
    private Transform _sphere;

    [SerializeField]
    private Transform _maxRange;

    [SerializeField]
    private Transform _minRange;

    [SerializeField]
    private Transform _hidedTarget;

    [SerializeField]
    private Transform _springRootCorrector;

    private bool _onDrag;

    /// <summary>
    /// Blend-shape weight, in percent, of the spring at rest; the drag stretches it from here to
    /// 100.
    /// </summary>
    [SerializeField]
    float _springCowardWayPercent = 20;

    float _lastThrowStrength;

    [SerializeField]
    float _timeToCoward = 0.2f;

    private Camera _camera;

    [SerializeField]
    SkinnedMeshRenderer _renderer;
    [SerializeField]
    AnimationCurve _animationCurve;


    /// <summary>
    /// The handle stays hidden until Show is called.
    /// </summary>
    void Awake()
    {
        _draggable.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also hides the projectile being held, so it does not float in view while input is off.
    /// </summary>
    public void Hide()
    {
        _draggable.gameObject.SetActive(false);
        Projectile proj = GameManager.Instance.CurrentProjectile;
        if (proj != null)
        {
            proj.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        _draggable.gameObject.SetActive(true);
        Projectile proj = GameManager.Instance.CurrentProjectile;
        if (proj != null)
        {
            proj.gameObject.SetActive(true);
        }
        // Returns the spring to rest: no offset, no drag, rest blend weight, handle at the start
        // position.
        _springRootCorrector.localPosition = default;
        _onDrag = false;
        _renderer.SetBlendShapeWeight(0, _springCowardWayPercent);
        _draggable.position = _springConfiguration.SpringStartPosition;
    }

    void UpdateTargets()
    {
        _minRange.position = _springConfiguration.SpringStartPosition;
        _maxRange.position = _springConfiguration.SpringEndPosition;
    }

    Vector3 GetPosition(float way)
    {
        return Vector3.Lerp(_springConfiguration.TopPosition, _springConfiguration.BotPosition, way);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _onDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _onDrag = false; float way = Way;
        // A full pull (way 1) gives strength 0, which GetPosition maps to TopPosition; a light
        // pull aims nearer BotPosition.
        _lastThrowStrength = 1 - way;
        // Pulls under 0.1 of the curved range do not throw, but the recoil animation still plays.
        if (way >= 0.1f)
        {
            GameManager.Instance.ThrowWithPower(GetPosition(_lastThrowStrength));
        }
        StartInertiaAnimation();
    }

    public Vector2 TopPosOnScreen => Camera.WorldToScreenPoint(_springConfiguration.SpringStartPosition);

    public Vector2 BotPosOnScreen => Camera.WorldToScreenPoint(_springConfiguration.SpringEndPosition);

    Camera Camera
    {
        get
        {
            if (_camera == null)
            {
                _camera = Camera.main;
            }
            return _camera;
        }
    }

    /// <summary>
    /// 0 with the handle at the min (rest) marker, 1 at the max marker, measured on local z.
    /// </summary>
    float RelativeWay
    {
        get
        {
            float entireDistance = (_minRange.localPosition.z - _maxRange.localPosition.z);
            return (_minRange.localPosition.z - _draggable.localPosition.z) / entireDistance;
        }
    }

    float Way
    {
        get
        {
            return _springConfiguration.SpringPower.Evaluate(RelativeWay);
        }
    }

    public SpringConfiguration Configuration => _springConfiguration;

    void UpdateSpring()
    {
        if (_onDrag)
        {
            // Maps the pull 0–1 onto the rest weight through 100; with a rest weight of 20, half a
            // pull gives 60.
            _renderer.SetBlendShapeWeight(0, _springCowardWayPercent + RelativeWay * (100 - _springCowardWayPercent));
        }
    }

    void StartInertiaAnimation()
    {
        _renderer.SetBlendShapeWeight(0, _springCowardWayPercent);
        StartCoroutine(CowardSpring());
    }

    /// <summary>
    /// Recoil after release: the handle swings past the start, away from the end position, by an
    /// amount scaled by the pull, then the blend weight returns to rest.
    /// </summary>
    IEnumerator CowardSpring()
    {
        float strengthMult = 1 - _lastThrowStrength;
        // 1 - _lastThrowStrength equals the pull Way; with 20 percent the overshoot is 0.4 of the
        // spring length times that pull.
        Vector3 targetPos = _springConfiguration.SpringStartPosition + (_springConfiguration.SpringStartPosition - _springConfiguration.SpringEndPosition) * _springCowardWayPercent * 0.02f * strengthMult;
        float timeWhenStart = Time.time;
        // Runs for _timeToCoward seconds, easing the handle and the blend weight through
        // _animationCurve.
        while (timeWhenStart + _timeToCoward > Time.time)
        {
            float remain = timeWhenStart + _timeToCoward - Time.time;
            float factor = remain / _timeToCoward;
            _draggable.position = Vector3.Lerp(_springConfiguration.SpringStartPosition, targetPos, _animationCurve.Evaluate(1 - factor));
            float current = _springCowardWayPercent - _animationCurve.Evaluate(1 - factor) * _springCowardWayPercent * strengthMult;
            _renderer.SetBlendShapeWeight(0, current);
            yield return null;
        }
        _renderer.SetBlendShapeWeight(0, _springCowardWayPercent);
    }

    void Update()
    {
        // Keeps the range markers in step with the configuration, since RelativeWay and OnDrag
        // read them.
        UpdateTargets();
        if (!_onDrag)
        {
            _draggable.position = _minRange.position;
            _sphere.position = _draggable.position;
            TutorialManager.Instance.SetState(TutorialState.Hand);
        }
        else
        {
            TutorialManager.Instance.SetState(TutorialState.Trajectory);
        }

        UpdateProjectile();
        UpdateSpring();
    }
    /// <summary>
    /// The held projectile follows the sphere, which follows the handle.
    /// </summary>
    void UpdateProjectile()
    {

        Projectile projectile = GameManager.Instance.CurrentProjectile;
        if (projectile)
        {
            projectile.transform.position = _sphere.position;
        }
    }

    public const int TRAJECTORY_STEPS = 15;

    /// <summary>
    /// Shared buffer that each GetTrajectory call overwrites and returns.
    /// </summary>
    Vector3[] _vectors = new Vector3[TRAJECTORY_STEPS];
    public Vector3[] GetTrajectory(out Vector3 endPoint)
    {
        // Fractional part of time × 1.5, so the sample points slide along the path and wrap every
        // 2/3 s.
        float originWay = (Time.time * 1.5f);
        originWay -= (int)(originWay);
        float step = 1f / TRAJECTORY_STEPS;

        Vector3 startPoint = _sphere.position;
        // Same target that OnEndDrag would throw at for the current pull.
        endPoint = GetPosition(1 - Way);

        var curveY = GameManager.Instance.CurveY;
        var curveSpeedFade = GameManager.Instance.CurveSpeedFade;
        for (int i = 0; i < TRAJECTORY_STEPS; i++)
        {
            // Samples i/15 plus a shifting offset below 1/15, so the points cover progress from 0
            // up to almost 1.
            float calculateWay = (step * i) + (step * originWay);
            _vectors[i] = GetPointBetween(startPoint, endPoint, calculateWay, curveY, curveSpeedFade);
        }
        return _vectors;
    }

    Vector3 GetPointBetween(Vector3 start, Vector3 end, float way, AnimationCurve curveY, AnimationCurve curveSpeedFade)
    {

        // Progress is first remapped by the speed-fade curve, then the y curve adds height to a
        // straight unclamped lerp.
        way = curveSpeedFade.Evaluate(way);
        Vector3 linearTarget = Vector3.LerpUnclamped(start, end, way);
        float fromCurve = curveY.Evaluate(way);
        linearTarget.y += fromCurve;
        return linearTarget;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Reads Input.mousePosition rather than eventData, and only hits within 200 units on the
        // "DragPlane" layer move the handle.
        if (Physics.Raycast(Camera.ScreenPointToRay(Input.mousePosition), out RaycastHit raycastHit, 200, LayerMask.GetMask("DragPlane")))
        {
            Vector3 newPos = raycastHit.point;
            // x is locked to the rest marker, so the handle moves only in its y/z plane.
            newPos.x = _minRange.position.x;
            _draggable.position = newPos;
            Vector3 localPos = _draggable.localPosition;
            // The max marker has the smaller local z, so these checks clamp z into [max, min].
            if (_draggable.localPosition.z < _maxRange.localPosition.z)
            {
                localPos.z = _maxRange.localPosition.z;
            }
            if (_draggable.localPosition.z > _minRange.localPosition.z)
            {
                localPos.z = _minRange.localPosition.z;
            }
            _draggable.localPosition = localPos;
            _sphere.position = _draggable.position;
        }
    }

}
