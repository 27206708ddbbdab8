/*
 * The season is derived from UTC wall-clock seconds plus an offset read from PlayerPrefs once at
 * Start. It cycles through the eight Season values in fixed-length slots. Update recomputes it
 * every frame and swaps sprites only when the value changes. Grass and field have one sprite per
 * season, while road and pavement only distinguish Snow from all others. Other components read the
 * cached value through CurrentSeason.
 */
using UnityEngine;

/// <summary>
/// 現在時刻（UNIX 秒 + デバッグ用オフセット）から季節を算出し、
/// 季節ごとに草・道路・歩道・畑のスプライトを切り替える。
/// </summary>
public class SeasonManager : MonoBehaviour
{
    public enum Season
    {
        Spring1,
        Spring2,
        Summer1,
        Summer2,
        Autumn1,
        Autumn2,
        Winter,
        Snow,
    }

    [Header("Grass スプライト（季節別）")]
    public Sprite grassSpring1;
    public Sprite grassSpring2;
    public Sprite grassSummer1;
    public Sprite grassSummer2;
    public Sprite grassAutumn1;
    public Sprite grassAutumn2;
    public Sprite grassWinter;
    public Sprite grassSnow;

    [Header("grass_0 の SpriteRenderer")]
    public SpriteRenderer grassRenderer;

    [Header("Road")]
    public SpriteRenderer roadRenderer;
    public Sprite roadNormal;
    public Sprite roadSnow;

    [Header("Pavement")]
    public SpriteRenderer pavementRenderer;
    public Sprite pavementNormal;
    public Sprite pavementSnow;

    [Header("Field")]
    public SpriteRenderer fieldRenderer;
    public Sprite fieldSpring1;
    public Sprite fieldSpring2;
    public Sprite fieldSummer1;
    public Sprite fieldSummer2;
    public Sprite fieldAutumn1;
    public Sprite fieldAutumn2;
    public Sprite fieldWinter;
    public Sprite fieldSnow;

    private const string KeyDebugOffsetSeconds = "buni_seasonDebugOffsetSeconds";
    /// <summary>
    /// Each season lasts 3900 seconds (65 minutes), so a full cycle of 8 seasons takes 31200
    /// seconds.
    /// </summary>
    private const long SeasonSeconds = 3900L;
    /// <summary>
    /// Taken from the enum, so adding or reordering members changes both the cycle length and which
    /// season a given time maps to.
    /// </summary>
    private static readonly int SeasonCount = System.Enum.GetValues(typeof(Season)).Length;

    /// <summary>
    /// Holds the default Spring1 until Start runs.
    /// </summary>
    private Season currentSeason;
    private long debugOffsetSeconds;

    void Start()
    {
        debugOffsetSeconds = LoadDebugOffsetSeconds();
        currentSeason = CalculateCurrentSeason();
        ApplyAllSprites(currentSeason);
        Debug.Log($"[SeasonManager] 開始: {currentSeason}  debugOffset={debugOffsetSeconds}s");
    }

    void Update()
    {
        // Checked every frame, so a slot boundary shows on the next frame without any timer.
        ApplySeasonIfChanged();
    }

    private void ApplySeasonIfChanged()
    {
        Season next = CalculateCurrentSeason();
        if (next == currentSeason) return;

        currentSeason = next;
        ApplyAllSprites(currentSeason);
        Debug.Log($"[SeasonManager] 季節変更 → {currentSeason}");
    }

    private void ApplyAllSprites(Season season)
    {
        ApplyGrass(season);
        ApplyRoad(season);
        ApplyPavement(season);
        ApplyField(season);
    }

    private void ApplyGrass(Season season)
    {
        if (grassRenderer == null) return;
        // An unassigned sprite field sets the renderer's sprite to null.
        grassRenderer.sprite = season switch
        {
            Season.Spring1 => grassSpring1,
            Season.Spring2 => grassSpring2,
            Season.Summer1 => grassSummer1,
            Season.Summer2 => grassSummer2,
            Season.Autumn1 => grassAutumn1,
            Season.Autumn2 => grassAutumn2,
            Season.Winter => grassWinter,
            Season.Snow => grassSnow,
            _ => null
        };
    }

    private void ApplyRoad(Season season)
    {
        if (roadRenderer == null) return;
        roadRenderer.sprite = season == Season.Snow ? roadSnow : roadNormal;
    }

    private void ApplyPavement(Season season)
    {
        if (pavementRenderer == null) return;
        pavementRenderer.sprite = season == Season.Snow ? pavementSnow : pavementNormal;
    }

    private void ApplyField(Season season)
    {
        if (fieldRenderer == null) return;
        fieldRenderer.sprite = season switch
        {
            Season.Spring1 => fieldSpring1,
            Season.Spring2 => fieldSpring2,
            Season.Summer1 => fieldSummer1,
            Season.Summer2 => fieldSummer2,
            Season.Autumn1 => fieldAutumn1,
            Season.Autumn2 => fieldAutumn2,
            Season.Winter => fieldWinter,
            Season.Snow => fieldSnow,
            _ => null
        };
    }

    private Season CalculateCurrentSeason()
    {
        // Worked case: time plus offset = 1,000,000 gives 1,000,000 / 3900 = 256 (integer
        // division), and 256 % 8 = 0, which is Spring1.
        long seasonIndex = ((System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + debugOffsetSeconds) / SeasonSeconds) % SeasonCount;
        // A negative offset larger than the current time makes the dividend negative, and C# %
        // keeps the sign. For example, -5000 / 3900 = -1, -1 % 8 = -1, and adding 8 gives 7, which
        // is Snow.
        if (seasonIndex < 0) seasonIndex += SeasonCount;
        return (Season)seasonIndex;
    }

    private long LoadDebugOffsetSeconds()
    {
        // A missing key or an unparseable string both give 0, meaning real time.
        if (!PlayerPrefs.HasKey(KeyDebugOffsetSeconds)) return 0;
        return long.TryParse(PlayerPrefs.GetString(KeyDebugOffsetSeconds), out long value)
            ? value
            : 0;
    }

    private void SaveDebugOffsetSeconds()
    {
        PlayerPrefs.SetString(KeyDebugOffsetSeconds, debugOffsetSeconds.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the cached value, so a caller running before this Start sees Spring1.
    /// </summary>
    public Season CurrentSeason => currentSeason;
}
