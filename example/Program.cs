/*
 * Reads the data folder, ads URL and app id, loads the scene and runs one frame. It then reads
 * commands one line at a time until quit or end of input, echoing each command before mapping it
 * onto GameScene's frame and input methods. Both ways of ending the run unload the host.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the game from commands, one a line from standard input: frames N, wait SECONDS, click NAME, swipe up|down,
/// drag up, key S|A, tap vinyl, show, quit. Settings: --data DIR, --ads-url URL, --app-id ID (or CLIMBER_DATA,
/// CLIMBER_ADS_URL, CLIMBER_APP_ID).
/// </summary>
public static class Program
{
    /// <summary>
    /// A flag followed by a value wins; otherwise the environment variable is used. The fallback
    /// runs only when both are missing, so LocalAdsUrl throws only then. A flag given as the last
    /// argument is ignored.
    /// </summary>
    static string Setting(string[] args, string flag, string variable, Func<string> fallback)
    {
        int i = Array.IndexOf(args, flag);
        if (i >= 0 && i + 1 < args.Length)
            return args[i + 1];
        return Environment.GetEnvironmentVariable(variable) ?? fallback();
    }

    // The stand-in for the cross-promotion server is the folder stubs/cdn of this checkout.
    public static string LocalAdsUrl()
    {
        // Walks up from the executable's folder toward the root and returns the first stubs/cdn
        // folder it finds.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string cdn = Path.Combine(dir.FullName, "stubs", "cdn");
            if (Directory.Exists(cdn))
                return new Uri(cdn + Path.DirectorySeparatorChar).AbsoluteUri;
        }
        throw new DirectoryNotFoundException("stubs/cdn not found above " + AppContext.BaseDirectory);
    }

    public static int Main(string[] args)
    {
        string data = Setting(args, "--data", "CLIMBER_DATA", () => Path.Combine(Path.GetTempPath(), "climber-data"));
        string ads = Setting(args, "--ads-url", "CLIMBER_ADS_URL", LocalAdsUrl);
        string app = Setting(args, "--app-id", "CLIMBER_APP_ID", () => "com.sandbox.climber");
        var scene = GameScene.Load(data, ads, app);
        // One frame runs before the first command so the scene has started.
        scene.Frames(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Text after # is dropped; lines that are blank once trimmed this way are skipped.
            int hash = line.IndexOf('#');
            var words = (hash >= 0 ? line.Substring(0, hash) : line).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + string.Join(" ", words));
            // The argument is empty when the command has none, and int.Parse then throws, ending
            // the run.
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "frames": scene.Frames(int.Parse(arg)); break;
                case "wait": scene.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click":
                    if (!scene.Click(arg))
                        Console.WriteLine("No visible button named " + arg);
                    break;
                // Any argument other than down swipes up: 40 px per frame over 6 frames, against 1
                // px over 90 frames for drag.
                case "swipe": scene.Swipe(arg == "down" ? -40 : 40, 6); break;
                case "drag": scene.Swipe(arg == "down" ? -1 : 1, 90); break;
                // Any key other than S is sent as A.
                case "key": scene.Key(arg == "S" ? KeyCode.S : KeyCode.A); break;
                case "tap": scene.TapVinyl(); break;
                case "show": Console.WriteLine(scene.Show()); break;
                case "quit": Host.Unload(); return 0;
                default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        }
        Host.Unload();
        return 0;
    }
}
