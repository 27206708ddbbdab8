using System;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds the start's scene with PlayerPrefs in a temporary file, and drives it with the stand-in's
/// player loop at 30 frames a second.
/// </summary>
public abstract class SceneTest : IDisposable
{
    static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), $"bunibuni-tests-{Environment.ProcessId}.json");

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", PrefsFile);
        PlayerLoopHost.Clear();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        Screen.SetResolution(2160, 1080, true);
    }

    public void Dispose()
    {
        PlayerLoopHost.Clear();
        File.Delete(PrefsFile);
    }

    /// <summary>Builds the scene and runs its first two frames (Starts, then the startup state).</summary>
    protected void Build()
    {
        ExampleScene.Build();
        Run(2f / 30f);
    }

    protected static void SavePeriod(TimeManager.TimeOfDay period, float remainder, long secondsAgo)
    {
        PlayerPrefs.SetString("buni_timeSave", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - secondsAgo).ToString());
        PlayerPrefs.SetInt("buni_timeIdx", (int)period);
        PlayerPrefs.SetFloat("buni_timeRem", remainder);
        PlayerPrefs.Save();
    }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 30f); i++) PlayerLoopHost.Frame(1f / 30f);
    }

    /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
    protected static bool Until(Func<bool> condition, float maxSeconds)
    {
        for (int i = 0; i < maxSeconds * 30f; i++)
        {
            if (condition()) return true;
            PlayerLoopHost.Frame(1f / 30f);
        }
        return condition();
    }

    protected static void Click(Vector3 world, int button = 0)
    {
        PlayerLoopHost.Press(Camera.main.WorldToScreenPoint(world), button);
        PlayerLoopHost.Frame(1f / 30f);
    }

    protected static void ClickScreen(float x, float y, int button = 0)
    {
        PlayerLoopHost.Press(new Vector2(x, y), button);
        PlayerLoopHost.Frame(1f / 30f);
    }

    /// <summary>Steps the day with the middle button and lets the cross-fade finish.</summary>
    protected static void Step()
    {
        ClickScreen(10f, 10f, 2);
        Run(3.2f);
    }

    protected static GameObject Pet => GameObject.Find("bunibuni_0");
    protected static BunibuniMotion Motion => Pet.GetComponent<BunibuniMotion>();
    protected static Vector3 PetPosition => Pet.transform.position;
    protected static string PetSprite => Pet.GetComponent<SpriteRenderer>().sprite?.name;
    protected static TMP_Text Speech => UnityEngine.Object.FindAnyObjectByType<TMP_Text>();
    protected static TimeManager Clock => TimeManager.Instance;
}
