using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine player's part: loads the scene, runs frames and hands typed lines to the game
/// (pull F, wait S, press NAME, toggle NAME, menu TEXT), printing every active text after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine(Start(args.Length > 0 ? args[0] : null));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Execute(line));
        }
    }

    /// <summary>
    /// Loads the scene and runs until the first part has slid in.
    /// </summary>
    public static string Start(string configUrl)
    {
        GameScene.Load(configUrl);
        return Execute("wait 1.5");
    }

    /// <summary>
    /// Carries out one line; input is followed by a frame, as in the engine.
    /// </summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        string note = "";
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                return Screen();
            case "pull":
                note = Pull(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "press":
                Button button = GameObject.Find(argument)?.GetComponent<Button>();
                if (button == null)
                {
                    return "no button shown named " + argument;
                }
                button.onClick.Invoke();
                break;
            case "toggle":
                Toggle toggle = GameObject.Find(argument)?.GetComponent<Toggle>();
                if (toggle == null)
                {
                    return "no toggle shown named " + argument;
                }
                toggle.isOn = !toggle.isOn;
                break;
            case "menu":
                note = CallMenu(argument);
                break;
            default:
                return "unknown command: " + line;
        }
        EngineLoop.Frame();
        return note + Screen();
    }

    /// <summary>
    /// Puts the pointer on the spring at a fraction of its way from rest to full pull, drags for a
    /// frame and lets go.
    /// </summary>
    private static string Pull(float fraction)
    {
        InputManager input = InputManager.Instance;
        Input.mousePosition = Vector3.LerpUnclamped(input.TopPosOnScreen, input.BotPosOnScreen, fraction);
        var eventData = new PointerEventData();
        input.OnBeginDrag(eventData);
        input.OnDrag(eventData);
        EngineLoop.Frame();
        string note = GameObject.Find("TrajectoryDots") != null ? "trajectory dots shown" + Environment.NewLine : "";
        input.OnEndDrag(eventData);
        return note;
    }

    /// <summary>
    /// Calls the [ContextMenu] method with that text, as the editor does.
    /// </summary>
    private static string CallMenu(string item)
    {
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
            if (method != null)
            {
                method.Invoke(behaviour, null);
                return "";
            }
        }
        return "no menu item " + item + Environment.NewLine;
    }

    /// <summary>
    /// Every active text, then where the capsule is and how much of its part is coloured.
    /// </summary>
    public static string Screen()
    {
        List<string> lines = Object.FindObjectsOfType<Text>().Select(t => t.name + ": " + t.text).ToList();
        ObjectRotation capsule = GameLevelObject.Instance.CurrentCapsule;
        if (capsule != null)
        {
            PartProgress progress = GameManager.Instance.CurrentPart.GetProgressReal();
            lines.Add(FormattableString.Invariant(
                $"Capsule at {capsule.transform.position}, turned {capsule.transform.localEulerAngles.y:F0}, coloured {progress.Colorized}/{progress.Total}"));
        }
        return string.Join(Environment.NewLine, lines);
    }
}
