// Stand-in for the engine's player (not part of the game): sets the screen, builds the scene and runs
// frames at 30 a second on commands read from standard input, one a line.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public static class Program
{
    const float FrameSeconds = 1f / 30f;
    const string Usage = "usage: click X Y [BUTTON] | tap X Y | wait S | pause | resume | show";

    public static void Main(string[] args)
    {
        int width = 2160, height = 1080;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "-screen-width") width = int.Parse(args[i + 1]);
            if (args[i] == "-screen-height") height = int.Parse(args[i + 1]);
        }
        Screen.SetResolution(width, height, true);
        ExampleScene.Build();
        PlayerLoopHost.Frame(FrameSeconds);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                Console.WriteLine(Usage);
        }
        PlayerLoopHost.SendApplicationQuit();
    }

    static bool Run(string[] words)
    {
        float[] n = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1])) return false;

        switch (words[0])
        {
            case "click" when n.Length == 2 || n.Length == 3:
                PlayerLoopHost.Press(new Vector2(n[0], n[1]), n.Length == 3 ? (int)n[2] : 0);
                PlayerLoopHost.Frame(FrameSeconds);
                return true;
            case "tap" when n.Length == 2:
                PlayerLoopHost.TouchBegin(new Vector2(n[0], n[1]));
                PlayerLoopHost.Frame(FrameSeconds);
                return true;
            case "wait" when n.Length == 1:
                for (int i = 0; i < Math.Round(n[0] * 30f); i++) PlayerLoopHost.Frame(FrameSeconds);
                return true;
            case "pause" when n.Length == 0:
                PlayerLoopHost.SendApplicationPause(true);
                PlayerLoopHost.SendApplicationFocus(false);
                return true;
            case "resume" when n.Length == 0:
                PlayerLoopHost.SendApplicationPause(false);
                PlayerLoopHost.SendApplicationFocus(true);
                return true;
            case "show" when n.Length == 0:
                Show();
                return true;
            default:
                return false;
        }
    }

    /// <summary>Prints what the screen would show.</summary>
    static void Show()
    {
        Console.WriteLine($"screen {Screen.width}x{Screen.height} orientation={Screen.orientation} camera rect={Camera.main?.rect}");
        foreach (GameObject go in PlayerLoopHost.Objects)
        {
            if (!go.activeInHierarchy) continue;
            string line = $"{go.name} pos={go.transform.position} scale={go.transform.localScale}";
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null) line += $" sprite={sr.sprite?.name ?? "-"} drawn={sr.enabled} alpha={sr.color.a:F2}";
            TMP_Text text = go.GetComponent<TMP_Text>();
            if (text != null) line += $" text=\"{text.text}\" color={text.color} at={text.rectTransform.anchoredPosition}";
            Light2D light = go.GetComponent<Light2D>();
            if (light != null) line += $" intensity={light.intensity:F2} color={light.color}";
            foreach (AudioSource source in go.GetComponents<AudioSource>())
                line += $" {source.clip?.name}={source.volume:F3}";
            Console.WriteLine(line);
        }
    }
}
