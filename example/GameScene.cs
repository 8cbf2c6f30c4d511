/*
 * Builds the "Game" scene in code instead of loading it from disk. Load stores the config URL,
 * registers Build under the scene name and loads the scene, so Build reads that URL when it runs.
 * Build first names the layers, because the objects made afterwards look their layers up by name.
 * It then makes the assets, the prefab templates and the scene objects. Their serialized fields,
 * most of them private, are filled through Set, which finds each field by name with reflection and
 * assigns the given value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using nl.DTT.LanguageManager.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Does what loading the game's Unity scene and its assets would: fills the layer table, makes the
/// assets, the prefabs under an inactive root, and the scene objects with their serialized fields
/// set by name, as the engine's loader sets them.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The same key is used both to register the builder and to load the scene, so the two always
    /// match.
    /// </summary>
    public const string SceneName = "Game";
    /// <summary>
    /// Written by Load and read by Build when it makes the paths asset; if the scene is built
    /// again, Build reuses the last stored URL.
    /// </summary>
    private static string _configUrl;

    /// <summary>
    /// Registers the builder as the scene's, so SceneManager.LoadScene builds it again, and loads it.
    /// </summary>
    public static void Load(string configUrl)
    {
        // Stored before LoadScene because Build, which runs from that load, reads it.
        _configUrl = configUrl;
        SceneManager.RegisterBuilder(SceneName, Build);
        SceneManager.LoadScene(SceneName);
    }

    private static void Build()
    {
        // These names go in before any NameToLayer call below; the drag plane and the part pieces
        // look up their layers by these names.
        string[] layers = LayerMask.LayerNames;
        layers[8] = "DragPlane";
        layers[9] = "ObjectForColoring";
        layers[10] = "ColorizedObject";
        layers[GlobalConstants.AimLayer] = "Aim";
        layers[GlobalConstants.LevelPartLayer] = "LevelPart";
        layers[GlobalConstants.CoinLayer] = "Coin";

        // The file is read from next to the executable, and ReadAllText throws if it is missing;
        // JsonUtility fills GameConfig by matching field names.
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json"));
        // Each tuple names a field of the asset type and the value to put in it; a name with no
        // matching field makes Set throw.
        var defaults = Asset<GameConfigDefaultValues>(("defaultGameDefaultConfig", JsonUtility.FromJson<GameConfig>(json)));
        var paths = Asset<JsonPathsAndUrls>(("jsonUrl", _configUrl));
        // The colours by index, 0 to 2; ColorsPanel names each toggle after the material at its
        // index.
        var materials = new List<Material> { new Material { name = "Red" }, new Material { name = "Green" }, new Material { name = "Blue" } };
        var lib = Asset<MaterialsLib>(("_materials", materials));
        // Per DifficultySetup.GetSeqIndex, part 1 uses index 0, part 2 uses 1, and part 3 and
        // every later part use 2, the last entry.
        var difficulty = Asset<DifficultySetup>(("_sequenceIndices", new[] { 0, 1, 2 }));
        AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // Rises from 0 to 1 at the middle of the way and falls back to 0; as the ball's y curve it
        // lifts the ball 1 unit at mid-flight.
        var arc = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

        // The root is inactive, so the templates under it are inactive in the hierarchy and don't
        // update; copies are instantiated from them.
        Transform prefabs = Obj("Prefabs", active: false).transform;
        ObjectRotation capsule = Obj("Capsule", prefabs).AddComponent<ObjectRotation>();
        GameObject ball = Obj("Ball", prefabs);
        // The renderer comes first because Projectile.Init takes it with GetComponent to set the
        // ball's colour.
        ball.AddComponent<Renderer>();
        Projectile projectile = ball.AddComponent<Projectile>();
        // ColorsPanel clones this once per colour index.
        Toggle colorToggle = Obj("ColorToggle", prefabs).AddComponent<Toggle>();
        // The tutorial level has a single part, infinite paint, and its own sequence with the one
        // speed of 45, which ObjectRotation turns into degrees per second.
        var tutorial = Asset<LevelSet>(("_parts", new List<LevelPartObject> { Part("TutorialPart", prefabs) }), ("_infinityInc", true),
            ("_isTutorial", true), ("_withCustomSequence", true), ("_customSequence", new RotationSequence { speeds = new[] { 45f } }));
        // Flags left unset stay false, so this level uses the shared sequences and counts paint.
        var level = Asset<LevelSet>(("_parts", new List<LevelPartObject> { Part("PartA", prefabs), Part("PartB", prefabs) }));

        GameObject mainCamera = Obj("Main Camera", null, new Vector3(0f, 50f, 0f));
        mainCamera.AddComponent<Camera>();
        BlurOptimized blur = mainCamera.AddComponent<BlurOptimized>();
        Obj("LanguageManager").AddComponent<SceneLanguageManager>();
        GameManager game = Obj("GameManager").AddComponent<GameManager>();
        // StartLevel picks _levels[Currentlevel % 2], so saved level 0 is the tutorial, level 1
        // the two-part level, and level 3 the two-part level again.
        Add<PhasesManager>(Obj("PhasesManager"), ("_levels", new List<LevelSet> { tutorial, level }), ("_difficultySetup", difficulty));
        Obj("BonusLevelAims").AddComponent<BonusLevelAims>();

        // The capsule slides between Start, Game and End, at x -10, 0 and 10 on the line z 5.
        Transform track = Obj("GameLevelObject").transform;
        Add<GameLevelObject>(track.gameObject, ("_startCapsulePosition", Obj("Start", track, new Vector3(-10f, 0f, 5f)).transform),
            ("_gameCapsulePosition", Obj("Game", track, new Vector3(0f, 0f, 5f)).transform),
            ("_endCapsulePosition", Obj("End", track, new Vector3(10f, 0f, 5f)).transform),
            ("_flashPosition", Obj("Flash", track, new Vector3(0f, 0f, 2f)).transform),
            ("_slideToGameView", linear), ("_slideFromGameView", linear), ("_capsuleRotationToInstantiate", capsule));

        // The spring rests at z -8 and pulls back to -10; the throw's target is in front of the capsule.
        Transform spring = Obj("Spring", null, new Vector3(0f, 0f, -8f)).transform;
        var springConfiguration = Add<SpringConfiguration>(spring.gameObject, ("_springPower", linear),
            ("_target", Obj("SpringTarget", null, new Vector3(0f, 0f, 3f)).transform));
        // The sphere is also where GameManager spawns projectiles, as set below.
        Transform sphere = Obj("Sphere", spring).transform;
        GameObject dragPlane = Obj("DragPlane", spring, new Vector3(0f, -1f, -1f));
        // Reads the layer named at the top of Build.
        dragPlane.layer = LayerMask.NameToLayer("DragPlane");
        dragPlane.AddComponent<BoxCollider>().size = new Vector3(10f, 0.1f, 10f);
        Add<InputManager>(spring.gameObject, ("_springConfiguration", springConfiguration), ("_draggable", Obj("Draggable", spring).transform),
            ("_sphere", sphere), ("_maxRange", Obj("MaxRange", spring).transform), ("_minRange", Obj("MinRange", spring).transform),
            ("_springRootCorrector", Obj("Corrector", spring).transform), ("_renderer", spring.gameObject.AddComponent<SkinnedMeshRenderer>()),
            ("_animationCurve", linear));

        Transform hints = Obj("Tutorial").transform;
        Transform dots = Obj("TrajectoryDots", hints).transform;
        // One dot per trajectory step the input manager computes.
        for (int i = 0; i < InputManager.TRAJECTORY_STEPS; i++)
        {
            Obj("Dot", dots);
        }
        Add<TutorialManager>(hints.gameObject, ("_hand", Obj("Hand", hints)), ("_trajectory", dots));

        Transform canvas = Obj("Canvas").transform;
        Text partCounter = Label("PartCounter", canvas);
        Text seqCounter = Label("SeqCounter", canvas);
        Text coins = Label("Coins", canvas);
        Text ammo = Label("Ammo", canvas);
        Button tapToNext = LabeledButton("TapToNext", canvas, "Tap to next");
        // The group holds only the Tap to next button's Activatable.
        var tapToNextGroup = Add<ActivatablesGroup>(canvas.gameObject, ("_activatables", new List<Activatable> { tapToNext.gameObject.AddComponent<Activatable>() }));
        Text amazing = Label("Amazing", canvas);
        // Hidden until AmazingDialog.Show turns it on.
        amazing.gameObject.SetActive(false);

        // Made with a RectTransform because the Set call below casts its transform to
        // RectTransform, and a plain Transform would fail that cast.
        var winScreen = new GameObject("WinScreen", typeof(RectTransform));
        winScreen.transform.SetParent(canvas, false);
        winScreen.AddComponent<Text>().text = "You win!";
        // Starts the level that PhasesManager picks from the saved progress.
        LabeledButton("Next", winScreen.transform, "Next").onClick.AddListener(() => PhasesManager.Instance.StartLevel());
        winScreen.SetActive(false);

        Transform lose = Obj("LoseWindow", canvas).transform;
        // LoseScreen.Show fills this label with the game's buyout price.
        var loseScreen = Add<LoseScreen>(lose.gameObject, ("_buyoutPrice", Label("BuyoutPrice", lose)));
        Text timerText = Label("Timer", lose);
        LabeledButton("Restart", lose, "Restart").onClick.AddListener(game.LevelRestartButton);
        LabeledButton("Continue", lose, "Watch an ad").onClick.AddListener(game.ContinueButton);
        // Buyout runs before the game continues from the last started part.
        LabeledButton("Buyout", lose, "Buyout").onClick.AddListener(() =>
        {
            game.Buyout();
            game.ContinueGameFromLastStarted();
        });
        lose.gameObject.SetActive(false);

        GameObject levelView = Obj("LevelView", canvas);
        // Starts inactive until LevelViewManager.ShowFlashed turns it on.
        GameObject progressView = Obj("LevelProgressView", levelView.transform, active: false);
        Add<LevelViewManager>(levelView, ("_view", progressView), ("_progressText", Label("LevelProgress", progressView.transform)));
        Toggle trajectoryToggle = Obj("Trajectory", canvas).AddComponent<Toggle>();
        var colorsPanel = Add<ColorsPanel>(Obj("ColorsPanel", canvas), ("_togglePrefab", colorToggle));
        canvas.gameObject.AddComponent<CoinsUiSpawner>();

        // Wired last, once every object it refers to exists; the ammo label carries both the
        // Activatable that shows and hides it and the CountSlider that writes its text.
        Set(game, ("_winScreen", (RectTransform)winScreen.transform), ("_loseWindow", loseScreen),
            ("_timerCircle", Add<TimerCircle>(timerText.gameObject, ("_text", timerText))), ("pathsAndUrls", paths),
            ("_blurOptimized", blur), ("_trajectoryToggle", trajectoryToggle), ("_defaultValues", defaults),
            ("_amazingDialog", Add<AmazingDialog>(amazing.gameObject, ("_rewardText", amazing))), ("_tapToNext", tapToNext),
            ("_partCounterText", partCounter), ("_tapToNextPartActivatables", tapToNextGroup), ("_seqCounter", seqCounter),
            ("_simpleColorsPanel", colorsPanel), ("_lib", lib), ("_toInstantiate", projectile), ("_positionToInstantiateProjectile", sphere),
            ("_debugTarget", Obj("DebugTarget").transform), ("_curveY", arc), ("_curveSpeedFade", linear),
            ("_projectilesCountActivatable", ammo.gameObject.AddComponent<Activatable>()),
            ("_missTarget", Obj("MissTarget", null, new Vector3(0f, 0f, 10f)).transform),
            ("_coinsView", Add<CoinsCountView>(coins.gameObject, ("_text", coins))),
            ("_projectilesCountSlider", Add<CountSlider>(ammo.gameObject, ("_text", ammo))));
    }

    /// <summary>
    /// A part of three stacked pieces of size 1, from y 0 to 3.
    /// </summary>
    private static LevelPartObject Part(string name, Transform parent)
    {
        // The pieces stand at y 0.5, 1.5 and 2.5 as direct children, so ColorizeLeft counts 3 at
        // the start.
        GameObject part = Obj(name, parent);
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = Obj("Piece" + i, part.transform, new Vector3(0f, 0.5f + i, 0f));
            // They start on the paintable layer; Colorize moves each one off it.
            piece.layer = LayerMask.NameToLayer("ObjectForColoring");
            // The collider lets the projectile's raycast hit the piece.
            piece.AddComponent<BoxCollider>();
            // Colorize sets the material on this renderer.
            piece.AddComponent<Renderer>();
        }
        return part.AddComponent<LevelPartObject>();
    }

    /// <summary>
    /// Parents with worldPositionStays false, and then sets the position as local to the parent; a
    /// null parent leaves the object at the root.
    /// </summary>
    private static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        // Children added later to an inactive object are inactive in the hierarchy as well.
        go.SetActive(active);
        return go;
    }

    private static Text Label(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    private static Button LabeledButton(string name, Transform parent, string label)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Text>().text = label;
        return go.AddComponent<Button>();
    }

    private static T Asset<T>(params (string Field, object Value)[] fields) where T : ScriptableObject, new()
    {
        return Set(ScriptableObject.CreateInstance<T>(), fields);
    }

    private static T Add<T>(GameObject go, params (string Field, object Value)[] fields) where T : Component, new()
    {
        return Set(go.AddComponent<T>(), fields);
    }

    private static T Set<T>(T target, params (string Field, object Value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            // GetField looks for instance fields, public or private, on the runtime type; a name
            // it does not find returns null and SetValue then throws, as does a value of the wrong
            // type.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}
