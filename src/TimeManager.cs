/*
 * Runs a repeating seven-period day cycle driven by real elapsed time. Update adds frame time to a
 * timer, and each time the timer passes timeStepSeconds, AdvanceTime starts a CrossFade coroutine:
 * it fades an upper sky layer over the base layer and blends the Global Light 2D intensity and
 * color. The period index, leftover seconds and UTC save time are written to PlayerPrefs on pause,
 * focus loss, quit and after each faded step. They are read back at Start and when the app returns
 * from the background, so time spent away also moves the cycle forward. Entering Night2 walks the
 * character home and lights the house, Night3 turns the house light off, and Morning brings the
 * character back out.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Serialization;

/// <summary>
/// 7状態（Morning / Day / Evening / Sunset / Night1 / Night2 / Night3）の一日サイクル制御。
///
/// Global Light 2D のカラー・強度も補間して滑らかな変化を実現する。
/// </summary>
public class TimeManager : MonoBehaviour
{
    /// <summary>
    /// 一日の時間帯。
    /// </summary>
    public enum TimeOfDay
    {
        /// <summary>
        /// The numeric values are used directly as indices: they are saved with PlayerPrefs.SetInt,
        /// and adding one modulo PeriodCount wraps Night3 (6) back to Morning (0). The members
        /// therefore need to stay contiguous from zero.
        /// </summary>
        Morning  = 0,
        Day      = 1,
        Evening  = 2,  // 夕方
        Sunset   = 3,  // 夕暮れ
        Night1   = 4,  // 前半の夜
        Night2   = 5,  // 家に帰る
        Night3   = 6,  // 寝る
    }

    // ----------------------------------------------------------------
    // Sky スプライト
    // ----------------------------------------------------------------
    [Header("Sky スプライト")]
    public Sprite skyMorning;
    /// <summary>
    /// Night1, Night2 and Night3 all map to skyNight in GetSprite, so five sprites cover the seven
    /// periods.
    /// </summary>
    public Sprite skyDay;
    public Sprite skyEvening;
    public Sprite skySunset;
    public Sprite skyNight;

    // ----------------------------------------------------------------
    // Sky レイヤー
    // ----------------------------------------------------------------
    [Header("Sky レイヤー (2枚重ねて配置)")]
    [Tooltip("常時表示の下レイヤー（既存の Sky オブジェクト）")]
    public SpriteRenderer skyBase;
    /// <summary>
    /// CrossFade puts the next sprite on this layer at alpha 0 and raises it to 1. It then copies
    /// that sprite into skyBase and sets this layer back to alpha 0, so outside a fade it is
    /// transparent.
    /// </summary>
    [Tooltip("フェードイン専用の上レイヤー（新規 SkyTransition オブジェクト）")]
    public SpriteRenderer skyTransition;

    // ----------------------------------------------------------------
    // Global Light 2D
    // ----------------------------------------------------------------
    [Header("Global Light 2D")]
    public Light2D globalLight;

    // ----------------------------------------------------------------
    // 設定
    // ----------------------------------------------------------------
    [Header("時間設定")]
    public TimeOfDay startTime = TimeOfDay.Morning;

    /// <summary>
    /// The same length turns wall-clock seconds into whole period steps at startup and on resume.
    /// With 60, one full seven-period cycle takes 420 real seconds, whether or not the app is
    /// running.
    /// </summary>
    [Tooltip("1時間帯の長さ（秒）。リリース用: 60 / テスト用: 10 など")]
    [FormerlySerializedAs("secondsPerPeriod")]
    public float timeStepSeconds = 60f;

    /// <summary>
    /// CrossFade divides elapsed time by this value to get the blend fraction. While a fade runs,
    /// AdvanceTime returns without starting another.
    /// </summary>
    [Min(0.1f)]
    public float fadeDuration = 3f;

    // ----------------------------------------------------------------
    // Light Intensity (時間帯別)
    // ----------------------------------------------------------------
    [Header("Light Intensity (時間帯別)")]
    [Range(0f, 1f)] public float morningIntensity   = 0.70f;
    /// <summary>
    /// These values are read through GetIntensity, both as the fade target in CrossFade and as the
    /// immediate value in ApplyLightDirect. With the defaults, Day is brightest and Night3 darkest.
    /// </summary>
    [Range(0f, 1f)] public float dayIntensity       = 0.90f;
    [Range(0f, 1f)] public float eveningIntensity   = 0.70f;
    [Range(0f, 1f)] public float sunsetIntensity    = 0.55f;
    [Range(0f, 1f)] public float night1Intensity    = 0.35f;
    [Range(0f, 1f)] public float night2Intensity    = 0.28f;
    [Range(0f, 1f)] public float night3Intensity    = 0.25f;

    // ----------------------------------------------------------------
    // Light Color (時間帯別)
    // ----------------------------------------------------------------
    [Header("Light Color (時間帯別)")]
    public Color morningColor = new Color(0.875f, 0.957f, 1.000f); // #DFF4FF
    /// <summary>
    /// Color.Lerp blends each component separately. For example, halfway from dayColor (1,1,1) to
    /// eveningColor (1,0.85,0.65) gives (1,0.925,0.825).
    /// </summary>
    public Color dayColor     = Color.white;
    public Color eveningColor = new Color(1.000f, 0.850f, 0.650f); // 暖かいオレンジ
    public Color sunsetColor  = new Color(1.000f, 0.600f, 0.300f); // 暖かい夕焼け色
    public Color night1Color  = new Color(0.650f, 0.750f, 1.000f); // 薄青
    public Color night2Color  = new Color(0.550f, 0.650f, 0.950f); // 薄青
    public Color night3Color  = new Color(0.450f, 0.550f, 0.900f); // 薄青

    // ----------------------------------------------------------------
    // セリフテキスト
    // ----------------------------------------------------------------
    [Header("セリフテキスト")]
    [Tooltip("Canvas 内の TMP_Text を割り当てる。Night 系のみ白、それ以外は黒になります。")]
    public TMP_Text speechText;

    // ----------------------------------------------------------------
    // 帰宅システム
    // ----------------------------------------------------------------
    [Header("帰宅システム")]
    public BunibuniMotion bunibuniMotion;
    /// <summary>
    /// SetCharacterVisible only enables or disables this object's SpriteRenderer and Collider2D
    /// components and never calls SetActive. Its scripts therefore keep running while it is hidden.
    /// </summary>
    [Tooltip("ぶにぶにキャラクターの GameObject（非表示切り替えに使用）")]
    public GameObject bunibuni_0;
    /// <summary>
    /// GoHome walks to this position's x and y, and ForceCharacterHomeState snaps the character
    /// here.
    /// </summary>
    [Tooltip("家の入口の Transform（帰宅先・朝の出現位置）")]
    public Transform houseEntranceTransform;
    [Tooltip("家のライト本体 GameObject")]
    public GameObject houseLight;
    [Tooltip("光漏れ用 GameObject（HouseLightglow）")]
    public GameObject houseLightGlow;
    [Tooltip("窓枠用 GameObject（HouseLightMadowaku）")]
    public GameObject houseLightMadowaku;

    // ----------------------------------------------------------------
    // ランタイム状態 / 永続化
    // ----------------------------------------------------------------
    public static TimeManager Instance { get; private set; }

    /// <summary>
    /// The timestamp is stored as a string because PlayerPrefs has no 64-bit integer setter. On
    /// read, long.TryParse treats a missing or malformed value the same as no save at all.
    /// </summary>
    const string KeyTimeSave = "buni_timeSave";   // 最終保存時刻（UTC Unix秒の文字列）
    const string KeyTimeIdx  = "buni_timeIdx";    // 最終保存時の時間帯インデックス
    const string KeyTimeRem  = "buni_timeRem";    // 最終保存時の残り秒（float）
    /// <summary>
    /// Seven, taken from the enum, so the modulo wraparound follows the member count.
    /// </summary>
    static readonly int PeriodCount = Enum.GetValues(typeof(TimeOfDay)).Length;

    /// <summary>
    /// This changes only at the end of CrossFade or in ResumeFromBackground. During a fade it still
    /// holds the previous period, and that previous period is what SaveState writes.
    /// </summary>
    TimeOfDay currentTime;
    /// <summary>
    /// Seconds already spent in the current period. Update and the resume remainder math keep it
    /// below timeStepSeconds, and it is saved under KeyTimeRem.
    /// </summary>
    float     timer;
    /// <summary>
    /// Set for the whole duration of CrossFade so that AdvanceTime cannot start overlapping fades.
    /// </summary>
    bool      isFading;

    // OnApplicationFocus / OnApplicationPause が同時に発火しても復帰処理は1回だけ
    bool _resumeApplied;

    // Start() の状態適用が終わるまでは自動進行を止める専用フラグ。
    bool _startupApplied;

    // GoHome 時に占い中だった場合に持ち越すフラグ
    bool pendingGoHomeAfterFortune;

    // ================================================================
    // 初期化
    // ================================================================

    void Awake()
    {
        // The first instance to wake becomes Instance. A later one only logs a warning; it is not
        // destroyed and still runs its own Update and saves.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Debug.LogWarning("[TimeManager] 複数の TimeManager が存在します。");
        }
    }

    void OnDestroy()
    {
        // Clearing the static reference stops other scripts from reaching a destroyed manager
        // through Instance.
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        // Start applies sky, light, text color, house light and visibility immediately, with no
        // fade, so the first frame already shows the period computed from saved and elapsed time.
        ComputeStateFromRealTime(out currentTime, out timer);
        ApplySkyDirect(currentTime);
        ApplyLightDirect(currentTime);
        ApplySpeechColor(currentTime);
        // The house light is on only in Night2, which matches HandleTimeEvent turning it off when
        // Night3 begins.
        SetHouseLight(currentTime == TimeOfDay.Night2);
        SetCharacterVisible(currentTime != TimeOfDay.Night2 && currentTime != TimeOfDay.Night3);

        // Locking and positioning the character is put off by one frame. Until that coroutine
        // finishes, _startupApplied stays false, so Update and ResumeFromBackground do nothing.
        StartCoroutine(ApplyStartupStateNextFrame());
    }

    IEnumerator ApplyStartupStateNextFrame()
    {
        yield return null;

        // Night2 and Night3 both mean the character is at home: snapped to the entrance, hidden
        // and with talking locked. Any other period shows the character and unlocks both talk and
        // movement.
        if (currentTime == TimeOfDay.Night2 || currentTime == TimeOfDay.Night3)
        {
            ForceCharacterHomeState();
            SetCharacterVisible(false);
            bunibuniMotion?.GetComponent<BunibuniTalk>()?.Lock();
        }
        else
        {
            SetCharacterVisible(true);
            bunibuniMotion?.GetComponent<BunibuniTalk>()?.Unlock();
            bunibuniMotion?.UnlockMovement();
        }

        _startupApplied = true;  // ★ この時点で初めて、起動時の自動進行が走り出してよい
        Debug.Log($"[TimeManager] 開始: {currentTime}  timer={timer:F1}s");
    }

    // ================================================================
    // 時間進行
    // ================================================================

    void Update()
    {
        if (!_startupApplied) return;  // Start()の状態適用が終わるまで自動進行を待つ

        // 中ボタンクリックでデバッグ用:次の時間帯へ即切り替え
        if (Input.GetMouseButtonDown(2))
        {
            // A middle click resets the timer and asks for the next period. If a fade is already
            // running, AdvanceTime returns, so the click only resets the timer.
            timer = 0f;
            AdvanceTime();
            return;
        }

        timer += Time.deltaTime;
        // Subtracting the step, rather than zeroing, keeps the overshoot. For example, with a 60 s
        // step, 59.98 + 0.03 gives 60.01, so the timer becomes 0.01 and one advance happens. At
        // most one step is taken per frame.
        if (timer >= timeStepSeconds)
        {
            timer -= timeStepSeconds;
            AdvanceTime();
        }
    }

    // ----------------------------------------------------------------
    // 復帰処理（アプリ再表示時に経過時間分を反映）
    //
    // ★ _resumeApplied フラグで二重適用を防ぐ。
    // ----------------------------------------------------------------
    void OnApplicationPause(bool paused)
    {
        // Going into the background clears _resumeApplied, so the next resume signal is applied
        // once, and saves the current state as the reference point.
        if (paused)
        {
            _resumeApplied = false;
            SaveState();
        }
        else
        {
            ResumeFromBackground();
        }
    }

    /// <summary>
    /// Some platforms send both focus and pause events. Whichever resume signal comes second
    /// returns early because _resumeApplied is already true.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            _resumeApplied = false;
            SaveState();
        }
        else
        {
            ResumeFromBackground();
        }
    }

    void OnApplicationQuit()
    {
        SaveState();
    }

    void ResumeFromBackground()
    {
        // Resume is ignored until the startup coroutine has finished, so the state computed in
        // Start is not applied twice.
        if (!_startupApplied) return;
        if (_resumeApplied) return;
        _resumeApplied = true;

        if (!PlayerPrefs.HasKey(KeyTimeSave) ||
            !long.TryParse(PlayerPrefs.GetString(KeyTimeSave), out long lastSaveSeconds))
            return;

        long  now     = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // A clock that moved backwards clamps to zero. A zero gap returns before SaveState, so
        // nothing changes or is written.
        long  elapsed = Math.Max(0L, now - lastSaveSeconds);
        if (elapsed == 0) return;

        // If the index or remainder key is missing, the live values are used instead.
        int   savedIdx = PlayerPrefs.GetInt(KeyTimeIdx, (int)currentTime);
        float savedRem = PlayerPrefs.GetFloat(KeyTimeRem, timer) + elapsed;

        // Worked example: step 60, saved index 1 (Day), saved remainder 20 and 130 s away give
        // savedRem 150. That yields total 2 and timer 30, so the new period is (1+2)%7 = 3
        // (Sunset).
        int total = Mathf.FloorToInt(savedRem / timeStepSeconds);
        timer = savedRem - total * timeStepSeconds;

        // With no whole step, only the timer moves. ApplyTimeStateDirect jumps straight to the new
        // period without CrossFade or HandleTimeEvent, so the GoHome and WakeUp sequences are not
        // played.
        if (total > 0)
        {
            // Several full cycles fold away in the modulo. For example, 15 steps from Day give
            // (1+15)%7 = 2 (Evening).
            var newTime = (TimeOfDay)((savedIdx + total) % PeriodCount);
            ApplyTimeStateDirect(newTime);
            currentTime = newTime;
        }

        // Saving again means the next resume measures its gap from now instead of from the earlier
        // save.
        SaveState();
        Debug.Log($"[TimeManager] 復帰: elapsed={elapsed}s  steps={total}  → {currentTime}  timer={timer:F1}s");
    }

    void AdvanceTime()
    {
        // A step that arrives while a fade is running is dropped here. Update has already
        // subtracted its seconds from the timer.
        if (isFading) return;

        var next = (TimeOfDay)(((int)currentTime + 1) % PeriodCount);
        Debug.Log($"[TimeManager] {currentTime} → {next}");
        StartCoroutine(CrossFade(next));
    }

    // ================================================================
    // クロスフェード
    // ================================================================

    IEnumerator CrossFade(TimeOfDay next)
    {
        isFading = true;

        // skyTransition に次フレームスプライトをセット（alpha = 0）
        if (skyTransition != null)
        {
            // The next sprite starts fully transparent above the base layer, which still shows the
            // old sky until the loop raises the alpha.
            skyTransition.sprite = GetSprite(next);
            skyTransition.color  = new Color(1f, 1f, 1f, 0f);
        }

        // The starting values are read from the light itself, so the fade begins from whatever is
        // on screen. Without a light, these defaults are never used.
        float fromIntensity = globalLight != null ? globalLight.intensity : 1f;
        float toIntensity   = GetIntensity(next);
        Color fromColor     = globalLight != null ? globalLight.color : Color.white;
        Color toColor       = GetLightColor(next);

        float t = 0f;
        while (t < fadeDuration)
        {
            t += Time.deltaTime;
            // The last frame can overshoot, so the fraction is clamped. For example, with
            // fadeDuration 3 and t = 3.02, the fraction is 1.
            float lerp = Mathf.Clamp01(t / fadeDuration);

            if (skyTransition != null)
                skyTransition.color = new Color(1f, 1f, 1f, lerp);

            if (globalLight != null)
            {
                globalLight.intensity = Mathf.Lerp(fromIntensity, toIntensity, lerp);
                globalLight.color     = Color.Lerp(fromColor, toColor, lerp);
            }

            yield return null;
        }

        // skyBase のスプライトを更新し、skyTransition を透明に戻す
        if (skyBase != null)
            skyBase.sprite = GetSprite(next);

        if (skyTransition != null)
            skyTransition.color = new Color(1f, 1f, 1f, 0f);

        // The exact target values are set in case the loop's final frame stopped short of them.
        if (globalLight != null)
        {
            globalLight.intensity = toIntensity;
            globalLight.color     = toColor;
        }

        // The text color switches only after the fade, not gradually during it.
        ApplySpeechColor(next);
        // The period is updated last, so HandleTimeEvent and SaveState both see the new period and
        // the fade guard is already cleared.
        currentTime = next;
        isFading    = false;

        HandleTimeEvent(next);
        SaveState();
    }

    // ================================================================
    // 帰宅・起床アニメーション
    // ================================================================

    void HandleTimeEvent(TimeOfDay time)
    {
        // HandleTimeEvent is called only from CrossFade, so these events fire only for steps that
        // were played with a fade.
        if (time == TimeOfDay.Night2)
        {
            // 占い中なら帰宅は占い終了後に持ち越す
            if (BunibuniFortuneMenu.IsFortuneRoutineActive)
            {
                // The walk home is only recorded here. It runs when RunPendingGoHomeIfNeeded is
                // called and the period is still Night2.
                pendingGoHomeAfterFortune = true;
                return;
            }
            StartCoroutine(GoHome());
        }
        else if (time == TimeOfDay.Night3)
        {
            // Night3 では家のライトを消灯する
            SetHouseLight(false);
        }
        else if (time == TimeOfDay.Morning)
        {
            StartCoroutine(WakeUp());
        }
    }

    /// <summary>
    /// 占い中で持ち越した帰宅を、占い終了後に実行する。
    /// </summary>
    public void RunPendingGoHomeIfNeeded()
    {
        if (!pendingGoHomeAfterFortune) return;

        // 時間帯が Night2 でなくなっていたら帰宅しない
        if (currentTime != TimeOfDay.Night2)
        {
            pendingGoHomeAfterFortune = false;
            return;
        }

        // The flag is cleared before the coroutine starts, so a repeated call cannot start a
        // second walk.
        pendingGoHomeAfterFortune = false;
        StartCoroutine(GoHome());
    }

    IEnumerator GoHome()
    {
        // Without the motion component or the entrance, the character stays where it is and the
        // house light is not turned on by this path.
        if (bunibuniMotion == null || houseEntranceTransform == null)
        {
            Debug.LogWarning("[TimeManager] GoHome: bunibuniMotion または houseEntranceTransform が未設定です");
            yield break;
        }

        var talk = bunibuniMotion.GetComponent<BunibuniTalk>();
        var spriteController = bunibuniMotion.GetComponent<BunibuniSpriteController>();

        // 操作をロックし、入口方向の歩きスプライトにする
        talk?.Lock();
        bunibuniMotion.LockMovement();

        // Facing is chosen by comparing x positions only. An entrance exactly level on x gets the
        // right-facing walk.
        if (houseEntranceTransform.position.x < bunibuniMotion.transform.position.x)
            spriteController?.SetWalkLeft();
        else
            spriteController?.SetWalkRight();

        talk?.ShowMessage("そろそろ帰るﾜﾖｰ");
        Debug.Log("[TimeManager] 帰宅開始");

        // The character stands still with the message showing for one second before walking.
        yield return new WaitForSeconds(1f);

        // IsReturningHome stays true from just before WalkTo until the wait loop ends. Movement is
        // unlocked only for this scripted walk.
        bunibuniMotion.IsReturningHome = true;
        bunibuniMotion.UnlockMovement();
        bunibuniMotion.WalkTo(houseEntranceTransform.position.x, houseEntranceTransform.position.y);

        // WalkTo 直後だと IsMoving はまだ false のため、一度だけ待ってから歩行完了を監視する
        yield return null;

        // 念のためタイムアウト（20秒）で抜け出す
        float timeout = 20f;
        float elapsed = 0f;
        // The loop ends when IsMoving turns false or after 20 s of frame time, about 1200 frames
        // at 60 fps. Either way the character is then snapped to the entrance.
        while (bunibuniMotion.IsMoving && elapsed < timeout)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

        // IsReturningHome を false に戻してからロック・非表示
        bunibuniMotion.IsReturningHome = false;
        // Locking again keeps the hidden character from moving while it is at home.
        bunibuniMotion.LockMovement();

        talk?.HideMessage();
        ForceCharacterHomeState();
        SetCharacterVisible(false);
        SetHouseLight(true);
        Debug.Log("[TimeManager] 帰宅完了・ライト ON");
    }

    IEnumerator WakeUp()
    {
        Debug.Log("[TimeManager] 起床");
        // Turning the house light off here covers both a normal Morning step and any case where
        // the light was still on.
        SetHouseLight(false);

        // 入口の座標へ確定させてから表示し、メッセージを出す。
        ForceCharacterHomeState();
        if (bunibuniMotion != null)
        {
            // The character is first snapped to the entrance. Its x and z are then kept while y is
            // replaced by a fixed value, not the entrance height.
            Vector3 exitPos = bunibuniMotion.transform.position;
            exitPos.y = -0.12f;  // 足を地面に接地させる
            bunibuniMotion.ForceHomeState(exitPos);
        }
        SetCharacterVisible(true);

        // There is no yield before yield break, so the whole wake-up runs inside the
        // StartCoroutine call.
        var talk = bunibuniMotion?.GetComponent<BunibuniTalk>();
        talk?.ShowMessage("おはようﾜﾖｰ");
        talk?.Unlock();
        bunibuniMotion?.UnlockMovement();
        yield break;
    }

    // ================================================================
    // 帰宅システム ヘルパー
    // ================================================================

    /// <summary>
    /// 家のライト本体・光漏れ・窓枠 の3つをまとめて ON/OFF する。
    /// </summary>
    void SetHouseLight(bool on)
    {
        if (houseLight       != null) houseLight.SetActive(on);
        if (houseLightGlow   != null) houseLightGlow.SetActive(on);
        if (houseLightMadowaku != null) houseLightMadowaku.SetActive(on);
    }

    void SetCharacterVisible(bool visible)
    {
        // Both the renderer and every Collider2D are toggled, so a hidden character cannot be
        // clicked or touched.
        if (bunibuni_0 == null) return;
        var sr = bunibuni_0.GetComponent<SpriteRenderer>();
        if (sr != null) sr.enabled = visible;

        // Collider2D も合わせて ON/OFF する
        foreach (var c2d in bunibuni_0.GetComponents<Collider2D>())
            c2d.enabled = visible;
    }

    /// <summary>
    /// キャラを家の入口の位置へ戻す。BunibuniMotion 側の帰還処理に委譲する。
    /// BunibuniMotion が未設定の場合は transform のみ更新する。
    /// </summary>
    void ForceCharacterHomeState()
    {
        // Without an entrance, nothing is moved, even when bunibuniMotion is set.
        if (houseEntranceTransform == null) return;

        if (bunibuniMotion != null)
        {
            bunibuniMotion.ForceHomeState(houseEntranceTransform.position);
        }
        else if (bunibuni_0 != null)
        {
            // The fallback copies x and y from the entrance and keeps the character's own z.
            Vector3 entryPos = houseEntranceTransform.position;
            bunibuni_0.transform.position = new Vector3(entryPos.x, entryPos.y, bunibuni_0.transform.position.z);
        }
    }

    /// <summary>
    /// 起動時に経過時間を計算し、対応する時間帯と timer 初期値を返す。
    /// 状態がなければ startTime・timer=0 で返す。
    /// </summary>
    void ComputeStateFromRealTime(out TimeOfDay time, out float remainder)
    {
        remainder = 0f;

        // With no valid save, startup begins at startTime with a zero timer.
        if (!PlayerPrefs.HasKey(KeyTimeSave) ||
            !long.TryParse(PlayerPrefs.GetString(KeyTimeSave), out long lastSaveSeconds))
        {
            time = startTime;
            return;
        }

        long  now     = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        long  elapsed = Math.Max(0L, now - lastSaveSeconds);

        int   savedIdx = PlayerPrefs.GetInt(KeyTimeIdx, (int)startTime);
        // Unlike resume, startup has no early return for a zero gap. Worked example: step 60,
        // saved index 6 (Night3), remainder 50 and 20 s elapsed give 70, one step, remainder 10
        // and period (6+1)%7 = 0 (Morning).
        float savedRem = PlayerPrefs.GetFloat(KeyTimeRem, 0f) + elapsed;

        int total = Mathf.FloorToInt(savedRem / timeStepSeconds);
        remainder  = savedRem - total * timeStepSeconds;
        time       = (TimeOfDay)((savedIdx + total) % PeriodCount);

        Debug.Log($"[TimeManager] 起動時 elapsed={elapsed}s  steps={total}  → {time}  残り={remainder:F1}s");
    }

    void SaveState()
    {
        // The UTC Unix seconds, the period index and the timer are written together, and Save
        // flushes them so a later launch can read them.
        PlayerPrefs.SetString(KeyTimeSave, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        PlayerPrefs.SetInt(KeyTimeIdx, (int)currentTime);
        PlayerPrefs.SetFloat(KeyTimeRem, timer);
        PlayerPrefs.Save();
    }

    void ApplyTimeStateDirect(TimeOfDay time)
    {
        ApplySkyDirect(time);
        ApplyLightDirect(time);
        ApplySpeechColor(time);
        SetHouseLight(time == TimeOfDay.Night2);
        // Night2 and Night3 put the character at home, hidden and with talking locked. Movement is
        // not locked here.
        if (time == TimeOfDay.Night2 || time == TimeOfDay.Night3)
        {
            ForceCharacterHomeState();
            SetCharacterVisible(false);
            bunibuniMotion?.GetComponent<BunibuniTalk>()?.Lock();
        }
        else
        {
            // Control is restored only when movement was locked, as after leaving a night period.
            // A daytime-to-daytime resume does not move the character.
            if (bunibuniMotion != null && bunibuniMotion.IsLocked)
            {
                ForceCharacterHomeState();
                bunibuniMotion.GetComponent<BunibuniTalk>()?.Unlock();
                bunibuniMotion.UnlockMovement();
            }
            SetCharacterVisible(true);
        }
    }

    // ================================================================
    // 即時ヘルパー
    // ================================================================

    void ApplySkyDirect(TimeOfDay time)
    {
        if (skyBase != null)
        {
            skyBase.sprite = GetSprite(time);
            // Both layers are set to their resting state: the base opaque white with the new
            // sprite, the transition layer transparent.
            skyBase.color  = Color.white;
        }
        if (skyTransition != null)
            skyTransition.color = new Color(1f, 1f, 1f, 0f);
    }

    void ApplyLightDirect(TimeOfDay time)
    {
        // Without a light, only the sky and text change.
        if (globalLight == null) return;
        globalLight.intensity = GetIntensity(time);
        globalLight.color     = GetLightColor(time);
    }

    // ================================================================
    // ゲッター
    // ================================================================

    Sprite GetSprite(TimeOfDay time) => time switch
    {
        TimeOfDay.Morning => skyMorning,
        TimeOfDay.Day     => skyDay,
        TimeOfDay.Evening => skyEvening,
        TimeOfDay.Sunset  => skySunset,
        TimeOfDay.Night1  => skyNight,
        TimeOfDay.Night2  => skyNight,
        TimeOfDay.Night3  => skyNight,
        _ => null
    };

    /// <summary>
    /// The default arms in these getters cover values outside the seven members. Any index reduced
    /// modulo PeriodCount from a non-negative number is one of the seven.
    /// </summary>
    float GetIntensity(TimeOfDay time) => time switch
    {
        TimeOfDay.Morning => morningIntensity,
        TimeOfDay.Day     => dayIntensity,
        TimeOfDay.Evening => eveningIntensity,
        TimeOfDay.Sunset  => sunsetIntensity,
        TimeOfDay.Night1  => night1Intensity,
        TimeOfDay.Night2  => night2Intensity,
        TimeOfDay.Night3  => night3Intensity,
        _ => 1f
    };

    Color GetLightColor(TimeOfDay time) => time switch
    {
        TimeOfDay.Morning => morningColor,
        TimeOfDay.Day     => dayColor,
        TimeOfDay.Evening => eveningColor,
        TimeOfDay.Sunset  => sunsetColor,
        TimeOfDay.Night1  => night1Color,
        TimeOfDay.Night2  => night2Color,
        TimeOfDay.Night3  => night3Color,
        _ => Color.white
    };

    /// <summary>
    /// セリフテキストの色をセットする。
    /// Night（Night1 / Night2 / Night3）では白、それ以外では黒。
    /// </summary>
    void ApplySpeechColor(TimeOfDay time)
    {
        if (speechText == null) return;
        bool isNight = time == TimeOfDay.Night1
                    || time == TimeOfDay.Night2
                    || time == TimeOfDay.Night3;
        // The color is picked so the text stays readable against the darker night sky and light.
        speechText.color = isNight ? Color.white : Color.black;
    }

    /// <summary>
    /// During a fade this still reports the period that is fading out.
    /// </summary>
    public TimeOfDay CurrentTime => currentTime;
}
