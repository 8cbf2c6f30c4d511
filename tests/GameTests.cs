/*
 * Drives the game through Program's typed commands and checks the returned screen text,
 * PlayerPrefs and GameManager state. Begin wipes PlayerPrefs, seeds the level and coins, and
 * starts the program. Play and Throw then feed command lines in order. Tests that play a level
 * call Begin first, because all saved values and the loaded scene are shared statics. The config
 * and cookie tests use a loopback TestServer to serve, replace or spoil the downloaded settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the scene as Program does and plays it with Program's typed lines.
/// </summary>
public class GameTests
{
    private static GameManager Game => GameManager.Instance;

    /// <summary>
    /// DeleteAll runs first so saved keys such as Trajectory or JsonSettings from an earlier test
    /// cannot leak in. The url goes to Program.Start unchanged, and only the config test passes
    /// one.
    /// </summary>
    private static string Begin(int level = 0, int coins = 0, string url = null)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("Currentlevel", level);
        PlayerPrefs.SetInt("Coins", coins);
        return Program.Start(url);
    }

    /// <summary>
    /// Only the screen after the last line is returned; earlier screens are dropped, and with no
    /// lines the result is an empty string.
    /// </summary>
    private static string Play(params string[] lines)
    {
        string screen = "";
        foreach (string line in lines)
        {
            screen = Program.Execute(line);
        }
        return screen;
    }

    /// <summary>
    /// Each throw is a pull of the given fraction followed by a 0.3 wait. For example,
    /// Throw("0.15", 4) sends eight lines, alternating pull 0.15 and wait 0.3.
    /// </summary>
    private static string Throw(string fraction, int times)
        => Play(Enumerable.Repeat(new[] { "pull " + fraction, "wait 0.3" }, times).SelectMany(l => l).ToArray());

    /// <summary>One piece coloured, then the four balls left miss, and the lose delay passes.</summary>
    private static string LoseWithOnePieceColoured()
    {
        // At level 1 the ammo starts at 5/5, so one throw at 0.3 plus four at 0.15 uses every
        // ball. The later LevelProgress 1/3 shows that the 0.15 throws colour nothing.
        Throw("0.3", 1);
        Throw("0.15", 4);
        return Play("wait 1");
    }

    /// <summary>
    /// Formats each entry as Colorized/Total, so one coloured piece out of three gives "1/3".
    /// </summary>
    private static string[] Counts(List<PartProgress> progresses) => progresses.Select(p => p.Colorized + "/" + p.Total).ToArray();

    [Fact]
    public void StartPlacesTheTutorialPartAndTurnsTheCapsule()
    {
        string screen = Begin(coins: 30);
        Assert.Contains("PartCounter: Level 1", screen);
        Assert.Contains("SeqCounter: Sequence 0", screen);
        Assert.Contains("Coins: 30", screen);
        Assert.DoesNotContain("Ammo", screen);
        // The pattern only needs a non-zero first digit after "turned", so it passes for any angle
        // that does not start with 0.
        Assert.Matches(@"Capsule at \(0\.00, 0\.00, 5\.00\), turned [1-9]", screen);
    }

    [Fact]
    public void ColouringEveryPieceFinishesThePartAndTapToNextPlacesTheNext()
    {
        Begin(level: 1);
        string screen = Throw("0.3", 1);
        Assert.Contains("Ammo: 4/5", screen);
        Assert.Contains("coloured 1/3", screen);
        screen = Play("pull 0.65", "wait 0.5", "pull 0.9", "wait 0.5");
        Assert.Contains("Amazing: +50", screen);
        Assert.Contains("Coins: 50", screen);
        Assert.Contains("TapToNext: Tap to next", screen);
        // The capsule is kept before the press and is expected to be gone only after a further
        // one-second wait, not straight after the next part is placed.
        ObjectRotation old = GameLevelObject.Instance.CurrentCapsule;
        screen = Play("press TapToNext");
        Assert.Contains("PartCounter: Level 2", screen);
        Assert.Contains("coloured 0/3", screen);
        Play("wait 1");
        Assert.True(old == null);
    }

    [Fact]
    public void TheLastPartWinsAndNextStartsTheNextLevel()
    {
        Begin();
        Play("pull 0.3", "wait 0.5", "pull 0.65", "wait 0.5", "pull 0.9", "wait 0.5");
        Assert.Contains("WinScreen: You win!", Play("press TapToNext"));
        // The saved level has already moved from 0 to 1 by the time the win screen shows, before
        // Next is pressed.
        Assert.Equal(1, PlayerPrefs.GetInt("Currentlevel"));
        string screen = Play("press Next", "wait 0.2");
        Assert.Contains("Ammo: 5/5", screen);
        Assert.DoesNotContain("You win!", screen);
    }

    [Fact]
    public void RunningOutOfPaintShowsTheLoseWindowThenTheTimerRestarts()
    {
        Begin(level: 1);
        string screen = LoseWithOnePieceColoured();
        Assert.Contains("BuyoutPrice: 50", screen);
        Assert.Contains("LevelProgress: 1/3", screen);
        Assert.Contains("Timer: 15", screen);
        // While the lose window is up, the Draggable object is absent; after the 15-second timer
        // it is back and the level restarts with full ammo.
        Assert.Null(GameObject.Find("Draggable"));
        screen = Play("wait 15");
        Assert.NotNull(GameObject.Find("Draggable"));
        Assert.DoesNotContain("BuyoutPrice", screen);
        Assert.Contains("Ammo: 5/5", screen);
        Assert.Contains("coloured 0/3", screen);
    }

    [Fact]
    public void BuyoutAndAdContinueResumeWithPaintForThePiecesLeft()
    {
        Begin(level: 1, coins: 80);
        LoseWithOnePieceColoured();
        string screen = Play("press Buyout", "wait 0.2");
        // Starting with 80 coins, the 50 buyout price leaves 30.
        Assert.Contains("Coins: 30", screen);
        Assert.Contains("Ammo: 4/4", screen);
        Assert.DoesNotContain("BuyoutPrice", screen);
        Assert.Equal(1.5f, Game.ContinueMultiplier);
        Throw("0.15", 4);
        // The second buyout price is 100 rather than the first 50.
        Assert.Contains("BuyoutPrice: 100", Play("wait 1"));
        screen = Play("press Continue", "wait 0.2");
        Assert.Contains("Ammo: 4/4", screen);
        // Continuing costs no coins: the balance stays at 30 even though the price shown had risen
        // to 100.
        Assert.Contains("Coins: 30", screen);
    }

    [Fact]
    public void RestartReplaysTheLevelAndClearProgressStartsOver()
    {
        Begin(level: 1, coins: 80);
        LoseWithOnePieceColoured();
        string screen = Play("press Restart", "wait 0.2");
        Assert.Contains("Ammo: 5/5", screen);
        Assert.Contains("coloured 0/3", screen);
        screen = Play("menu Clear progress");
        Assert.Contains("Coins: 0", screen);
        Assert.DoesNotContain("Ammo", screen);
        Assert.Equal(0, PlayerPrefs.GetInt("Currentlevel"));
    }

    [Fact]
    public void TrajectoryToggleIsSavedAndShowsTheDotsAndColourTogglesRaiseThePanelEvent()
    {
        Begin();
        Assert.DoesNotContain("trajectory dots shown", Play("pull 0.3"));
        Play("wait 0.3", "toggle Trajectory");
        Assert.Equal(1, PlayerPrefs.GetInt("Trajectory"));
        // Dots appear on a pull only once the saved toggle is on, and StartsWith requires that
        // message to head the screen.
        Assert.StartsWith("trajectory dots shown", Play("pull 0.3"));
        int picked = -1;
        Object.FindObjectOfType<ColorsPanel>().OnToggled += index => picked = index;
        Play("toggle Green");
        // Green is expected to reach OnToggled subscribers as index 1.
        Assert.Equal(1, picked);
    }

    [Fact]
    public void AWeakPullThrowsNothingAndAPullPastTheEndIsHeldThere()
    {
        Begin(level: 1);
        Assert.Contains("Ammo: 5/5", Play("pull 0.05", "wait 0.5"));
        Assert.Contains("Ammo: 4/5", Play("pull 1.5", "wait 0.5"));
        // The last child of the current part is taken as the piece an over-long pull hits, and it
        // must now sit on the ColorizedObject layer.
        Transform top = Game.CurrentPart.transform.Cast<Transform>().Last();
        Assert.Equal(LayerMask.NameToLayer("ColorizedObject"), top.gameObject.layer);
    }

    [Fact]
    public void ConfigIsDownloadedAndSavedElseTheSavedCopyElseTheBuiltIn()
    {
        using var server = new TestServer();
        Begin();
        // The first Begin has no url, so the built-in JSON is read here and used as the template
        // for the served copy with start_buyout changed from 50 to 77.
        string builtIn = Game.DefaultValuesConfig.DefaultConfig.JsonTextData;
        server.Body = builtIn.Replace("\"start_buyout\":50", "\"start_buyout\":77");
        Begin(url: server.Url);
        Assert.Equal(77, Game.Config.game_settings.start_buyout);
        Assert.Equal(server.Body, PlayerPrefs.GetString("JsonSettings"));

        // Unparsable text keeps the saved copy (77). Once PlayerPrefs is cleared, the built-in
        // config (50) is used and saved again.
        server.Body = "not json";
        Game.UpdateByConfig();
        Assert.Equal(77, Game.Config.game_settings.start_buyout);
        PlayerPrefs.DeleteAll();
        Game.UpdateByConfig();
        Assert.Equal(50, Game.Config.game_settings.start_buyout);
        Assert.Equal(builtIn, PlayerPrefs.GetString("JsonSettings"));
        Assert.ThrowsAny<Exception>(() => GameConfigBuilder.InitFromWebJson(null));

        // The private field is set by reflection, so its name must match GameConfigDefaultValues;
        // with it set, Config is the very built-in object while the server is still running.
        typeof(GameConfigDefaultValues).GetField("_noLoadFromInternetAnyway", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(Game.DefaultValuesConfig, true);
        Game.UpdateByConfig();
        Assert.Same(Game.DefaultValuesConfig.DefaultConfig, Game.Config);
    }

    [Fact]
    public void WebClientExSendsBackACookieTheServerSet()
    {
        using var server = new TestServer();
        var client = new WebClientEx(new CookieContainer());
        // The first response sets the cookie in the shared CookieContainer, and only the second
        // request can send it back.
        client.DownloadString(server.Url);
        client.DownloadString(server.Url);
        Assert.Equal("session=abc", server.LastCookie);
    }

    [Fact]
    public void ColorizedStatesCountFullPartsBeforeTheCurrentOne()
    {
        Begin(level: 1);
        Throw("0.3", 1);
        Assert.Equal(new[] { "1/3" }, Counts(Game.GetColorizedState()));
        // GetColorizedState holds only the current part, while GetFullyColorizedState lists two
        // full 3/3 parts ahead of it.
        Assert.Equal(new[] { "3/3", "3/3", "1/3" }, Counts(Game.GetFullyColorizedState()));
        Play("pull 0.65", "wait 0.5", "pull 0.9", "wait 0.5", "press TapToNext", "wait 1");
        Assert.Equal(new[] { "3/3", "0/3" }, Counts(Game.GetColorizedState()));
    }

    [Fact]
    public void CoinsPerRingPastTheArrayEndAreZero()
    {
        var settings = new GameSettings { coins_per_ring_from_center = new[] { 10, 5 } };
        Assert.Equal(5, settings.GetCoinsCountForRing(1));
        // Index 2 lies past the end of the two-element array and gives 0 instead of throwing.
        Assert.Equal(0, settings.GetCoinsCountForRing(2));
    }

    [Fact]
    public void LayersReachGrandchildrenAndTheColourMaskHoldsBothLayers()
    {
        Begin();
        var root = new GameObject("Root");
        var grandchild = new GameObject("Grandchild");
        // Grandchild is created before Child, so the layer must follow the hierarchy and not
        // creation order.
        var child = new GameObject("Child");
        child.transform.SetParent(root.transform, false);
        grandchild.transform.SetParent(child.transform, false);
        root.SetLayerRecursive(5);
        Assert.Equal(5, grandchild.layer);
        // Each named layer contributes one bit, 1 shifted by its index, and the mask is the OR of
        // the two bits.
        int both = (1 << LayerMask.NameToLayer("ObjectForColoring")) | (1 << LayerMask.NameToLayer("ColorizedObject"));
        Assert.Equal(both, GlobalConstants.ColorizableMask);
    }
}
