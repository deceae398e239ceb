// The start: does Unity's part and no more. Loads "Intro" like the first scene, steps the player
// loop at 30 frames per game second and feeds it the device input read from standard input.
//
//   dotnet run --project host -- 60     plays on its own for 60 game seconds, printing the HUD
//   dotnet run --project host < input   runs the input lines (none at all: plays on its own)
//
// Input lines: tap <object path> | key escape | wait <seconds> | scroll <dy> | pause | resume | screen
// ('#' starts a comment). Saves go to the GAME_PERSISTENT_DATA_PATH setting.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    const float DefaultPlaySeconds = 60f;

    public static int Main(string[] args)
    {
        Device.Start();

        float seconds;
        if (args.Length > 0 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            PlayOnItsOwn(seconds);
        }
        else
        {
            bool anyInput = false;
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                anyInput = true;
                Run(line);
            }
            if (!anyInput)
                PlayOnItsOwn(DefaultPlaySeconds);
        }

        Device.Quit();
        return 0;
    }

    /// <summary>Plays for that many game seconds, printing the HUD each second; like a player it
    /// follows the tutorial's prompts.</summary>
    static void PlayOnItsOwn(float seconds)
    {
        int start = PlayerLoop.frameCount;
        int total = (int)Math.Round(seconds * Device.FramesPerSecond);
        int printed = 0;
        while (!Application.quitRequested && PlayerLoop.frameCount - start < total)
        {
            if ((PlayerLoop.frameCount - start) % 10 != 0 || !Device.AdvanceTutorial())
                Device.Frame();
            int second = (PlayerLoop.frameCount - start) / Device.FramesPerSecond;
            if (second > printed)
            {
                printed = second;
                Console.WriteLine("[{0,4}s] {1}", second, Device.Hud());
            }
        }
    }

    static void Run(string line)
    {
        Console.WriteLine("> " + line);
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        try
        {
            switch (command)
            {
                case "tap":
                    if (!Device.Tap(arg)) Console.WriteLine("  (disabled)");
                    break;
                case "key":
                    Device.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "scroll":
                    Device.Scroll(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "pause":
                    Device.Pause(true);
                    break;
                case "resume":
                    Device.Pause(false);
                    break;
                case "screen":
                    foreach (var label in Device.ActiveLabels())
                        Console.WriteLine("  {0} = {1}", label.Key, label.Value);
                    break;
                default:
                    Console.WriteLine("  unknown command (tap, key, wait, scroll, pause, resume, screen)");
                    break;
            }
        }
        catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("  " + e.Message);
        }
    }

    /// <summary>Game time passes; while the app is paused no frame runs and the time passes on the
    /// clock instead (the game measures time away with the system clock).</summary>
    static void Wait(float seconds)
    {
        if (Device.isPaused)
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
        else
            Device.Step(seconds);
    }
}
