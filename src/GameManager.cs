/*
 * Runs a level as a chain of parts and owns the throw loop for each part. LevelStart(LevelSet)
 * stores the set and calls LevelStart(), which resets state and calls TryChangePart; that method
 * instantiates the next part, hands it to GameLevelObject with a rotation sequence, and sizes the
 * projectile budget from the part's remaining colorize count. Each frame TrySpawn creates a
 * projectile once the previous one is thrown and SpawnTime has passed, and takes one from the
 * budget. When the budget runs out in a limited set, the lose flow starts. Finishing a part
 * enables a tap-to-next button that calls TryChangePart again, and when the set has no more parts,
 * OnFinishLevel shows the win screen. _inTransition blocks spawning between these phases, and the
 * rewarded-video continue resumes the same part.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using nl.DTT.LanguageManager.Managers;

public class GameManager : SingletonMonobeh<GameManager>
{
    [SerializeField]
    private AnimationCurvesSet _set;


    [SerializeField]
    private PrefabsLib _prefabsLib;
    private LevelSet _levelSet;
    public PrefabsLib PrefabsLib => _prefabsLib;

    [SerializeField]
    private RectTransform _winScreen;
    [SerializeField]
    private LoseScreen _loseWindow;
    [SerializeField]
    private TimerCircle _timerCircle;
    [SerializeField]
    private JsonPathsAndUrls pathsAndUrls;
    /// <summary>
    /// Index of the next part to fetch; TryChangePart post-increments it, so after a part loads the
    /// current part's index is _currentPartIndex - 1.
    /// </summary>
    private int _currentPartIndex = 0;
    private string _currentScenarioSequenceText = "";
    public JsonPathsAndUrls PathsAndUrls => pathsAndUrls;
    [SerializeField]
    private BlurOptimized _blurOptimized;
    private Coin _currentCoin;
    private LevelPartObject _currentPart;
    private bool _inTransition;
    public Coin CurrentCoin => _currentCoin;
    public LevelPartObject CurrentPart => _currentPart;
    public Projectile CurrentProjectile => _current;
    public GameConfig Config => _config;
    public int PartCounter => _partCounter;

    [SerializeField] 
    private Toggle _trajectoryToggle;
    private bool? _debugTrajectoryOn;
    /// <summary>
    /// Read lazily from PlayerPrefs key "Trajectory" (missing key gives 0, i.e. off); the first
    /// read also registers the toggle listener and syncs the toggle, so the toggle has no effect
    /// until something reads this property.
    /// </summary>
    public bool? DebugTrajectoryOn
    {
        get
        {
            if (!_debugTrajectoryOn.HasValue)
            {
                _debugTrajectoryOn = Convert.ToBoolean(PlayerPrefs.GetInt("Trajectory", 0));
                _trajectoryToggle.onValueChanged.AddListener(OnChangeTrajectory);
                _trajectoryToggle.isOn = _debugTrajectoryOn.Value;
            }

            return _debugTrajectoryOn;
        }
    }

    private GameConfig _config = new GameConfig();
    [SerializeField]
    private GameConfigDefaultValues _defaultValues;
    private int _countOfInc;
    [SerializeField] 
    private AmazingDialog _amazingDialog;
    private int _partCounter;
    [SerializeField]
    private Button _tapToNext;
    [SerializeField]
    private Text _partCounterText;
    [SerializeField]
    private ActivatablesGroup _tapToNextPartActivatables;
    /// <summary>
    /// Reuses the shared _progresses list, adding full progress for each part in the set and then
    /// the current part's real progress.
    /// </summary>
    public List<PartProgress> GetFullyColorizedState()
    {
        _progresses.Clear();
        int partsCount = _levelSet.PartsCount;
        for (int i = 0; i < partsCount; i++)
        {
            LevelPartObject levelPart = _levelSet.GetByIndex(i);
            _progresses.Add(levelPart.GetProgressAsFull());
        }
        _progresses.Add(_currentPart.GetProgressReal());

        return _progresses;
    }
    /// <summary>
    /// Reports earlier parts as fully colored and the current part as its real progress, again
    /// filling the shared _progresses list.
    /// </summary>
    public List<PartProgress> GetColorizedState()
    {
        _progresses.Clear();

        // _partCounter is 1-based for the current part, so on the third part (counter 3) indices 0
        // and 1 are reported as full.
        int partsCount = _partCounter - 1;
        for (int i = 0; i < partsCount; i++)
        {
            LevelPartObject levelPart = _levelSet.GetByIndex(i);
            _progresses.Add(levelPart.GetProgressAsFull());
        }
        _progresses.Add(_currentPart.GetProgressReal());

        return _progresses;
    }
    [SerializeField]
    private ParticleSystem _confetti;
    /// <summary>
    /// Guards the lose flow so it starts once per budget; SetIncCount clears it when a new budget
    /// is given.
    /// </summary>
    private bool _losed = false;
    private int _continuePressedCount = 0;

    int _targetParts = 0;
    int _maxCountOfInc;
    [SerializeField]
    Text _seqCounter;

    public event Action<PartCountInfo> OnPartChanged;

    public void LevelRestartButton()
    {
        PhasesManager.Instance.StartLevel();
        AnalyticsBroker.OutOfPaintAction(OutOfPaintAction.Replay);
    }
    /// <summary>
    /// Resets counters and UI for a fresh run; StopAllCoroutines also cancels a pending GameOver
    /// delay.
    /// </summary>
    public void LevelStart()
    {
        TurnOffBlur();
        _partCounter = 0;

        _tapToNextPartActivatables.Disable();
        StopAllCoroutines();
        _winScreen.gameObject.SetActive(false);
        _loseWindow.Hide();
        _currentPartIndex = 0;
        GameLevelObject.Instance.DestroyCurrent();
        // Must come after the index and counter resets: it loads part 0 and raises _partCounter
        // from 0 to 1.
        TryChangePart();
    }
    public void RestartGame()
    {
        // Moves the language manager's objects into this scene, so they are unloaded together with
        // it when the scene reloads.
        SceneManager.MergeScenes(AbstractLanguageManager.Instance.gameObject.scene, gameObject.scene);
        SceneManager.LoadScene(gameObject.scene.name);
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, including the Trajectory flag, and then reloads the scene.
    /// </summary>
    [ContextMenu("Clear progress")]
    public void ClearAllProgress()
    {
        PlayerPrefs.DeleteAll();
        RestartGame();
    }

    /// <summary>
    /// A set with InfinityInc hides the projectile count display, since its budget never ends the
    /// level.
    /// </summary>
    public void LevelStart(LevelSet levelSet)
    {
        if (levelSet.InfinityInc)
        {
            ProjectilesCountActivatable.Disable();
        }
        else
        {
            ProjectilesCountActivatable.Enable();
        }
        // _levelSet must be assigned before LevelStart, because TryChangePart reads it.
        _levelSet = levelSet;
        _targetParts = levelSet.PartsCount;
        LevelStart();
    }
    private void TurnOnBlur()
    {
        _blurOptimized.enabled = true;
    }
    private void TurnOffBlur()
    {
        _blurOptimized.enabled = false;
    }

    public event Action OnFinishLevel;

    public void DestroyCurrentCoin()
    {
        if (_currentCoin != null)
        {
            Destroy(_currentCoin.gameObject);
            _currentCoin = null;
        }
    }
    public void SpawnCoin()
    {
    }
    public void UpdateByConfig()
    {
        // When LoadFromInternet is set, GameConfigBuilder builds the config from the default
        // config; otherwise the defaults are used as they are.
        if (_defaultValues.LoadFromInternet)
        {
            _config = GameConfigBuilder.InitFromWebJson(_defaultValues.DefaultConfig);
        }
        else
        {
            _config = _defaultValues.DefaultConfig;
        }
    }

    void Awake()
    {
        // Loads coins and config before anything reads _config, such as the reward and budget
        // values.
        LoadCoinsCount();
        UpdateByConfig();
        _tapToNext.onClick.AddListener(OnTapToNext);
        OnFinishLevel += OnFinishGameWin;
        // A granted rewarded video resumes the current part through OnContinueSuccess.
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnContinueSuccess;
        TurnOffBlur();
        Application.targetFrameRate = 60;
    }
    private void OnChangeTrajectory(bool val)
    {
        // Persists the choice as 0 or 1 under the same key that DebugTrajectoryOn reads.
        PlayerPrefs.SetInt("Trajectory", Convert.ToInt32(val));
        _trajectoryToggle.isOn = val;
        _debugTrajectoryOn = val;
    }

    private void OnDestroy()
    {
        _tapToNext.onClick.RemoveAllListeners();
        // The ad event is static and would keep calling this destroyed instance if it were not
        // removed here.
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnContinueSuccess;
    }
    public void OnFinishPart()
    {
        // Shows the tap-to-next controls; the next part loads only when the player taps them.
        _tapToNextPartActivatables.Enable();
        OnFinish();
    }
    public void OnFinish(bool fromBonus = false)
    {
        StopAllCoroutines();
        // Stops TrySpawn from creating a projectile until SetIncCount clears the flag on the next
        // part.
        _inTransition = true;
        GameLevelObject.Instance.StopRotateCurrent();
        // The "amazing" coin reward is given only for a part finished normally with no missed
        // throw; OnProjectileResult sets _missedThisTime.
        if (!fromBonus && !_missedThisTime)
        {
            _amazingDialog.Show(_config.game_settings.reward_for_amazing);
            AddCoinsCount(_config.game_settings.reward_for_amazing);
        }

        DestroyCurrent();
        RemoveCurrentProjectile();
        PhasesManager.Instance.SetState(GameState.BetweenMiniLevels);
    }

    public void PlayConfetti()
    {
        _confetti.Play();
    }

    private void DestroyCurrent()
    {
        if (_current != null)
        {
            Destroy(_current.gameObject);
            _current = null;
        }
    }

    void OnTapToNext()
    {
        _tapToNextPartActivatables.Disable();
        TryChangePart();
    }

    void OnFinishGameWin()
    {
        _winScreen.gameObject.SetActive(true);
        TurnOnBlur();
        PhasesManager.Instance.SetState(GameState.WinScreen);
    }
    void OnFinishGameLose()
    {
        // Running out of budget is detected every frame in TrySpawn, so this flag keeps GameOver
        // from starting again each frame.
        if (!_losed)
        {
            StartCoroutine(GameOver());

            OnPartChanged?.Invoke(new PartCountInfo(0, 0, false));

            _losed = true;
        }
    }

    /// <summary>
    /// Is 1 until the first continue in the current part, then 1 + speed_change_after_buyout; for
    /// example, 0.25 gives 1.25. TryChangePart resets it through ClearContinueCounter.
    /// </summary>
    public float ContinueMultiplier
    {
        get
        {
            return 1f + (_continuePressedCount > 0 ? _config.game_settings.speed_change_after_buyout : 0f);
        }
    }

    public void ContinueButton()
    {
        IronSource.Agent.showRewardedVideo();
    }

    public void OnContinueSuccess()
    {
        AnalyticsBroker.OutOfPaintAction(OutOfPaintAction.WatchAds);
        ContinueGameFromLastStarted();
    }
    public void ContinueGameFromLastStarted()
    {
        _continuePressedCount++;
        PhasesManager.Instance.RotateCameraFront();
        InputManager.Instance.Show();
        Instance.ProjectilesCountActivatable.Enable();
        // Each continue doubles the next BuyoutPrice for this part.
        _buyOutTimes++;
        GameLevelObject.Instance.JustShowHided();
        LevelViewManager.Instance.Hide();

        TurnOffBlur();
        _tapToNextPartActivatables.Disable();
        StopAllCoroutines();
        _winScreen.gameObject.SetActive(false);
        _loseWindow.Hide();
        GameLevelObject.Instance.ContinueCurrentSequence();
        // A continue grants the part's remaining colorize count plus 2 projectiles, without the
        // config multiplier.
        UpdateColorizeCountContinue();

        // Uses _currentPartIndex - 1 because the index was already advanced past the current part
        // when it loaded.
        OnPartChanged?.Invoke(new PartCountInfo(_currentPartIndex - 1, _targetParts, true));
    }
    IEnumerator GameOver()
    {
        // Enters the lose state and sets _inTransition at once, so no projectile spawns during
        // game_over_delay.
        PhasesManager.Instance.SetState(GameState.LoseScreen);
        _inTransition = true;
        yield return new WaitForSeconds(_config.game_settings.game_over_delay);
        InputManager.Instance.Hide();
        Instance.ProjectilesCountActivatable.Disable();
        _loseWindow.Show();
        AnalyticsBroker.GameOver(PhasesManager.Instance.Progress.Currentlevel, _partCounter, _currentScenarioSequenceText);
        GameLevelObject.Instance.StopRotateCurrent();
        GameLevelObject.Instance.JustHide();
        LevelViewManager.Instance.SetLevelViewProgress(GetColorizedState());
        LevelViewManager.Instance.ShowFlashed();
        PhasesManager.Instance.RotateCameraBack();
        // If nothing else ends the lose screen, the level restarts once the 15-second timer
        // finishes.
        _timerCircle.StartTimer(15f, () =>
        {
            PhasesManager.Instance.StartLevel();
        });
    }

    bool CheckWin()
    {
        return false;
    }

    /// <summary>
    /// Consumes one projectile from the budget; with 3 left it shows 3 of max, leaves 2 and returns
    /// true, and at 0 it returns false without decrementing.
    /// </summary>
    bool TryGetInc()
    {
        if (_countOfInc == 0)
        {
            _projectilesCountSlider.SetCount(0, _maxCountOfInc);
            return false;
        }
        _projectilesCountSlider.SetCount(_countOfInc, _maxCountOfInc);
        _countOfInc--;
        return true;
    }

    void UpdatePartCounter()
    {
        // Incremented before the null and end-of-set checks, so it also rises on the call that
        // finds no more parts.
        _partCounter++;
        OnPartChanged?.Invoke(new PartCountInfo(_currentPartIndex, _targetParts, true));
        _partCounterText.text = "Level " + _partCounter;
    }

    
    /// <summary>
    /// Loads the next part of the set, or finishes the level when TryGetPart returns null for the
    /// advanced index.
    /// </summary>
    void TryChangePart()
    {
        if (_current != null)
        {
            Destroy(_current.gameObject);
            _current = null;
        }
        UpdatePartCounter();
        if (_levelSet == null)
        {
            Debug.Log("_levelSet == null");
            return;
        }

        // The tutorial step that just ended is the previous index, so completion is logged for
        // _currentPartIndex - 1.
        if (_levelSet.IsTutorial && _currentPartIndex != 0)
        {
            AnalyticsBroker.TutorialStepCompleted(_currentPartIndex - 1);
        }

        LevelPartObject levelPartObject = _levelSet.TryGetPart(_currentPartIndex++);

        // Past the last part: raises the win flow and reports a zeroed, inactive part info.
        if (levelPartObject == null)
        {
            OnFinishLevel?.Invoke();
            OnPartChanged?.Invoke(new PartCountInfo(0, 0, false));

            return;
        }

        PhasesManager.Instance.SetState(GameState.MiniLevel);

        _currentPart = Instantiate(levelPartObject);

        // Miss flag and buyout count apply per part and start over here.
        _missedThisTime = false;
        _buyOutTimes = 0;
        if (_levelSet.IsTutorial && _currentPartIndex - 1 == 0)
        {
            AnalyticsBroker.TutorialStart();
        }

        RotationSequence rotationSequence;
        // A custom sequence from the set takes priority; otherwise the config picks one by current
        // level and the difficulty setup's index for this part number.
        if (_levelSet.WithCustomSequence)
        {
            rotationSequence = _levelSet.CustomSequence;
        }
        else
        {
            int index = PhasesManager.Instance.DifficultySetup.GetSeqIndex(PartCounter);
            rotationSequence = Config.GetSequenceByIndex(PhasesManager.Instance.Progress.Currentlevel, index);
        }
        _currentScenarioSequenceText = "";

        PlayerProgress currentProgress = PhasesManager.Instance.Progress;

        ClearContinueCounter();
        string seqText = PhasesManager.Instance.DifficultySetup.ToString(PartCounter);
        _seqCounter.text = seqText;
        _currentScenarioSequenceText = seqText;

        AnalyticsBroker.MiniLevelStart(currentProgress.Currentlevel, _currentPartIndex - 1, _currentScenarioSequenceText);

        // Once GameLevelObject places the part, the callback destroys any coin left from before
        // and calls SpawnCoin.
        GameLevelObject.Instance.PlaceNewObject(_currentPart.transform, rotationSequence, () =>
        {
            DestroyCurrentCoin();
            SpawnCoin();
        });

        // Runs last because it needs the instantiated _currentPart.
        UpdateColorizeCount();
    }

    private void ClearContinueCounter()
    {
        _continuePressedCount = 0;
    }

    void UpdateColorizeCount()
    {
        // Budget is the remaining colorize count scaled and rounded up; for example, 7 left × 1.5
        // = 10.5 gives 11.
        int countOfInc = (int)Math.Ceiling(_currentPart.ColorizeLeft() * _config.game_settings.color_multiplicator);
        SetIncCount(countOfInc);
    }
    void UpdateColorizeCountContinue()
    {
        int countOfInc = _currentPart.ColorizeLeft() + 2;
        SetIncCount(countOfInc);
    }
    /// <summary>
    /// Gives a new budget and clears the lose and transition flags, which lets TrySpawn run again.
    /// </summary>
    void SetIncCount(int count)
    {
        _losed = false;
        _inTransition = false;
        _maxCountOfInc = count;
        _countOfInc = _maxCountOfInc;
        _projectilesCountSlider.SetCount(_countOfInc + 1, _maxCountOfInc);
    }

    public void ClearTransition()
    {
        _inTransition = false;
    }
    
    public void SetBallsCount(int count, int max)
    {
        _projectilesCountSlider.SetCount(count, max);
    }

    public void ThrowWithPower(Vector3 position)
    {
        if (_current != null)
        {
            _debugTarget.position = position;
            _current.Throw(position, _config.game_settings.fly_time, _missTarget.position.z, OnProjectileResult);
            // Stamping the throw time makes TrySpawn wait SpawnTime before creating the next
            // projectile.
            _lastUseTime = Time.time;
            // Only the reference is dropped; the thrown projectile keeps flying and reports back
            // through OnProjectileResult.
            RemoveCurrentProjectile();
            BonusLevelAims.Instance.UpdateProjectilesCount();
        }
    }

    /// <summary>
    /// Caches Camera.main on first use and looks it up again if the cached camera is destroyed.
    /// </summary>
    public Camera Camera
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

    [SerializeField]
    private ColorsPanel _simpleColorsPanel;
    private int _currentColorIndex;
    [SerializeField]
    private MaterialsLib _lib;

    [SerializeField]
    private Projectile _toInstantiate;

    [SerializeField]
    private Transform _positionToInstantiateProjectile;

    [SerializeField]
    private Projectile _current;

    /// <summary>
    /// Minimum gap in seconds between a throw and the next spawn.
    /// </summary>
    private float SpawnTime => 0.1f;

    private float _lastUseTime;

    [SerializeField]
    BezierCurve _bezierCurve;

    [SerializeField]
    private Transform _debugTarget;

    [SerializeField]
    AnimationCurve _scaleCurve;
    [SerializeField]
    AnimationCurve _speedCurve;
    /// <summary>
    /// Number of continues in the current part; it is the exponent in BuyoutPrice.
    /// </summary>
    private int _buyOutTimes = 0;

    private float _lastShootedTime;

    [SerializeField]
    private AnimationCurve _curveY;
    [SerializeField]
    private AnimationCurve _curveSpeedFade;
    private Camera _camera;

    [SerializeField]
    Activatable _projectilesCountActivatable;
    bool _missedThisTime;
    [SerializeField]
    private Transform _missTarget;
    [SerializeField]
    private CoinsCountView _coinsView;
    [SerializeField]
    private CountSlider _projectilesCountSlider;
    /// <summary>
    /// Builds a new list of indices 0 to _lib.Count - 1 on each read.
    /// </summary>
    List<int> SimplePanelIndices
    {
        get
        {
            List<int> result = new List<int>();
            for (int i = 0; i < _lib.Count; i++)
            {
                result.Add(i);
            }
            return result;
        }
    }

    /// <summary>
    /// Returns a new random material index in [0, _lib.Count) on each read.
    /// </summary>
    private int CurrentSelectedColor
    {
        get
        {
            return _colorsRandom.Next(0, _lib.Count);
        }
    }

    void OnColorIndexChanged(int index)
    {
        _currentColorIndex = index;
        UpdateColorOfCurrent();
    }

    void UpdateColorOfCurrent()
    {
        if (_current != null)
        {
            _current.Init(CurrentSelectedColor, _lib, _curveY, _curveSpeedFade);
        }
    }


    void Start()
    {
        UpdateColorOfCurrent();
        _simpleColorsPanel.OnToggled += OnColorIndexChanged;
        _simpleColorsPanel.InitByIndices(SimplePanelIndices, _lib);
    }
    public event Action<bool> OnProjectileAchieve;
    void OnProjectileResult(bool achieved)
    {
        // Any single miss in a part sets the flag, which then cancels the amazing reward for that
        // part.
        if (!achieved)
        {
            _missedThisTime = true;
        }
        OnProjectileAchieve?.Invoke(achieved);
    }
    void Update()
    {
        TrySpawn();
    }

    void TrySpawn()
    {
        // Spawns only when no projectile is held, SpawnTime has passed since the last throw or
        // spawn, and no transition is running.
        if (_current == null && _lastUseTime + SpawnTime < Time.time && !_inTransition)
        {
            // While bonus aims are active they decide whether to spawn, and the projectile budget
            // is not used.
            if (!BonusLevelAims.Instance.Stopped)
            {
                if (BonusLevelAims.Instance.TryGetSpawn())
                {
                    Spawn();
                }
            }
            else
            {
                // TryGetInc runs first and decrements on success, so a spawn always costs one
                // projectile; an empty budget ends the level only when the set is not InfinityInc.
                if (!TryGetInc() && !CheckWin() && !_levelSet.InfinityInc)
                {
                    OnFinishGameLose();
                }
                else
                {
                    Spawn();
                }
            }

        }
    }
    void Spawn()
    {
        // Spawned at the launch point; InputManager then moves it onto the spring's sphere each
        // frame.
        _current = Instantiate(_toInstantiate, _positionToInstantiateProjectile.position, Quaternion.identity);
        UpdateColorOfCurrent();
        _lastUseTime = Time.time;
    }
    void RemoveCurrentProjectile()
    {
        _current = null;
    }

    public GameConfigDefaultValues DefaultValuesConfig => _defaultValues;

    public AnimationCurvesSet AnimationsSet => _set;

    public AnimationCurve CurveY => _curveY;
    public AnimationCurve CurveSpeedFade => _curveSpeedFade;

    public LevelSet CurrentLevelSet => _levelSet;
    public int ContinuePressedCount => _continuePressedCount;

    public void Buyout()
    {
        // Charges the coins and logs the action; it does not resume play by itself.
        int price = BuyoutPrice;
        AnalyticsBroker.OutOfPaintAction(OutOfPaintAction.Coins, price);
        RemoveCoinsCount(price);
    }

    public int BuyoutPrice
    {
        get
        {
            // start_buyout doubled per continue in this part; for example, 100 after two continues
            // gives 400, with the product truncated to an int.
            return (int)(_config.game_settings.start_buyout * Mathf.Pow(2, _buyOutTimes));
        }
    }

    public Activatable ProjectilesCountActivatable => _projectilesCountActivatable;

    private void LoadCoinsCount()
    {
        _coinsView.LoadCoinsCount();
    }

    public void AddCoinsCount(int count)
    {
        // The coin UI spawner gets the view's AddCoins as its callback, instead of the count being
        // added here directly.
        CoinsUiSpawner.Instance.SpawnCoins(count, _coinsView.AddCoins);
    }

    void RemoveCoinsCount(int count)
    {
        _coinsView.RemoveCoins(count);
    }

    public int CoinsCollected => _coinsView.Count;

    System.Random _colorsRandom = new System.Random();
    /// <summary>
    /// Shared by both state getters, so a list they returned is overwritten by the next call.
    /// </summary>
    List<PartProgress> _progresses = new List<PartProgress>();
}
