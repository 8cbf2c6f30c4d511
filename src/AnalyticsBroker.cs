using UnityEngine;

/// <summary>
/// Reports the game's analytics events. The analytics service is not part of these scripts, so
/// each event is written to the log with its values.
/// </summary>
public static class AnalyticsBroker
{
    public static void OutOfPaintAction(OutOfPaintAction action, int coins = 0)
    {
        Send("out_of_paint", action, coins);
    }

    public static void GameOver(int level, int part, string sequence)
    {
        Send("game_over", level, part, sequence);
    }

    public static void TutorialStart()
    {
        Send("tutorial_start");
    }

    public static void TutorialStepCompleted(int step)
    {
        Send("tutorial_step_completed", step);
    }

    public static void MiniLevelStart(int level, int part, string sequence)
    {
        Send("mini_level_start", level, part, sequence);
    }

    private static void Send(string eventName, params object[] values)
    {
        Debug.Log("Analytics: " + eventName + " " + string.Join(", ", values));
    }
}
