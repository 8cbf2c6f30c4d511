// Stand-ins for the outside packages that the game's scripts call (not the packages themselves):
// an image effect (the renderer is not here), the language manager, and the ad SDK with no network,
// whose rewarded video "plays" at once and rewards.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}

namespace nl.DTT.LanguageManager.Managers
{
    public abstract class AbstractLanguageManager : MonoBehaviour
    {
        public static AbstractLanguageManager Instance => FindObjectOfType<AbstractLanguageManager>();
    }

    /// <summary>The scene's language manager.</summary>
    public class SceneLanguageManager : AbstractLanguageManager
    {
    }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    public void showRewardedVideo()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke();
    }
}

public static class IronSourceEvents
{
    public static Action onRewardedVideoAdRewardedEvent;
}
