/*
 * Plays three looping ambient layers (wind, birds, crickets) whose loudness follows the time of
 * day reported by a TimeManager. Awake creates and starts the sources, Start snaps them to the
 * current period's levels, and Update watches for period changes, which only set new target
 * volumes. Each frame UpdateFade moves every source toward its target times masterVolume at a
 * fixed rate, so changes crossfade instead of jumping. Without a TimeManager the Day levels are
 * used and the lookup is retried each frame.
 */
using UnityEngine;

public class AmbientSoundManager : MonoBehaviour
{
    [Header("Audio Clips")]
    public AudioClip windClip;
    public AudioClip birdClip;
    public AudioClip cricketClip;

    [Header("Volume"), Range(0f, 1f)] public float masterVolume = 1f;
    [Range(0f, 1f)] public float morningWindVolume = 0.2f;
    [Range(0f, 1f)] public float morningBirdVolume = 0.1f;
    [Range(0f, 1f)] public float dayWindVolume = 0.2f;
    [Range(0f, 1f)] public float dayBirdVolume = 0.06f;
    [Range(0f, 1f)] public float eveningWindVolume = 0.22f;
    [Range(0f, 1f)] public float nightWindVolume = 0.12f;
    [Range(0f, 1f)] public float nightCricketVolume = 0.12f;

    [Header("Fade"), Min(0.1f)] public float fadeSeconds = 2f;

    private AudioSource windSource;
    private AudioSource birdSource;
    private AudioSource cricketSource;
    private TimeManager timeManager;
    /// <summary>
    /// lastTime is only meaningful once hasTime is true; while hasTime is false, the next Update
    /// applies the current period.
    /// </summary>
    private TimeManager.TimeOfDay lastTime;
    private bool hasTime;
    private float targetWindVolume;
    private float targetBirdVolume;
    private float targetCricketVolume;

    private void Awake()
    {
        windSource = CreateLoopSource("Ambient Wind", windClip);
        birdSource = CreateLoopSource("Ambient Bird", birdClip);
        cricketSource = CreateLoopSource("Ambient Cricket", cricketClip);
    }

    private void Start()
    {
        timeManager = FindAnyObjectByType<TimeManager>();
        if (timeManager != null)
        {
            lastTime = timeManager.CurrentTime;
            hasTime = true;
            // The immediate apply skips the fade, so the scene starts at the right levels instead
            // of rising from the 0.01 set in CreateLoopSource.
            ApplyTime(lastTime, true);
        }
        else
        {
            Debug.LogWarning("[AmbientSoundManager] TimeManager が見つかりません。Day相当の環境音で再生します");
            ApplyTime(TimeManager.TimeOfDay.Day, true);
        }
    }

    private void Update()
    {
        if (timeManager == null)
        {
            // The lookup is retried every frame; until a TimeManager exists, the sources keep
            // fading toward the Day targets set in Start.
            timeManager = FindAnyObjectByType<TimeManager>();
            if (timeManager == null)
            {
                UpdateFade();
                return;
            }
        }

        if (!hasTime || lastTime != timeManager.CurrentTime)
        {
            lastTime = timeManager.CurrentTime;
            hasTime = true;
            ApplyTime(lastTime, false);
        }

        UpdateFade();
    }

    private AudioSource CreateLoopSource(string sourceName, AudioClip clip)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.name = sourceName;
        source.clip = clip;
        source.loop = true;
        source.playOnAwake = false;
        source.spatialBlend = 0f;
        source.mute = false;
        source.volume = 0.01f;
        // Without a clip the source is still created and returned, only silent, so later volume
        // calls work on it unchanged.
        if (clip != null) source.Play();
        else Debug.LogWarning($"[AmbientSoundManager] {sourceName} AudioSource生成 clip未設定");
        return source;
    }

    private void ApplyTime(TimeManager.TimeOfDay time, bool immediate)
    {
        // Evening and Sunset share levels, as do the three night periods; birds are silent after
        // Day and crickets play only at night. A value matching no case leaves the previous
        // targets in place.
        switch (time)
        {
            case TimeManager.TimeOfDay.Morning:
                SetTargets(morningWindVolume, morningBirdVolume, 0f);
                break;
            case TimeManager.TimeOfDay.Day:
                SetTargets(dayWindVolume, dayBirdVolume, 0f);
                break;
            case TimeManager.TimeOfDay.Evening:
            case TimeManager.TimeOfDay.Sunset:
                SetTargets(eveningWindVolume, 0f, 0f);
                break;
            case TimeManager.TimeOfDay.Night1:
            case TimeManager.TimeOfDay.Night2:
            case TimeManager.TimeOfDay.Night3:
                SetTargets(nightWindVolume, 0f, nightCricketVolume);
                break;
        }

        // Immediate writes the targets scaled by masterVolume, as the later fades do.
        if (immediate)
        {
            SetSourceVolume(windSource, targetWindVolume * masterVolume);
            SetSourceVolume(birdSource, targetBirdVolume * masterVolume);
            SetSourceVolume(cricketSource, targetCricketVolume * masterVolume);
        }
    }

    private void SetTargets(float wind, float bird, float cricket)
    {
        targetWindVolume = wind;
        targetBirdVolume = bird;
        targetCricketVolume = cricket;
    }

    private void UpdateFade()
    {
        // step is the largest volume change this frame: with fadeSeconds 2 and a 60 fps frame of
        // about 0.0167 s, step is about 0.0083, so moving from 0.2 to 0 takes about 0.4 s.
        float step = Time.deltaTime / fadeSeconds;
        FadeSource(windSource, targetWindVolume, step);
        FadeSource(birdSource, targetBirdVolume, step);
        FadeSource(cricketSource, targetCricketVolume, step);
    }

    private void FadeSource(AudioSource source, float target, float step)
    {
        if (source == null) return;
        SetSourceVolume(source, Mathf.MoveTowards(source.volume, target * masterVolume, step));
    }

    private void SetSourceVolume(AudioSource source, float volume)
    {
        if (source == null) return;
        source.volume = volume;
    }
}
