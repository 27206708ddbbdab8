/*
 * Shows short speech lines in a TextMeshPro text over the character, picked at random from a
 * message database by season, time of day and character state. Taps and a background loop every 4
 * to 8 seconds both pass the same guards (fortune menu lock, IsLocked, Night3) before choosing a
 * line. ShowMessage places the text over the projected SpeechAnchor object.
 * ShowMessageAtCurrentPosition then sets the text and restarts the one shared hide timer, which
 * clears it after showSeconds. Other components can lock talking, hide the text, or show a line at
 * a fixed Y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BunibuniTalk : MonoBehaviour
{
    [Header("テキスト（Inspector でドラッグして割り当てる）")]
    public TextMeshProUGUI talkText;

    [Header("セリフ見た目調整")]
    [Tooltip("セリフのフォントサイズ（実機で変更したい場合はここで調整）")]
    public float talkFontSize = 60f;

    [Tooltip("セリフ表示位置のY方向オフセット（正の値で上へ移動）")]
    public float speechBubbleOffsetY = 0f;

    /// <summary>
    /// Captured in Start before any repositioning. It is the fallback position when the anchor
    /// can't be projected and supplies X for ShowMessageAtY.
    /// </summary>
    private Vector2 _talkTextInitialPos;
    /// <summary>
    /// Added to speechBubbleOffsetY, so with defaults the text sits 40 + 0 = 40 canvas units above
    /// the projected anchor.
    /// </summary>
    [SerializeField] private float speechAnchorYOffset = 40f;
    private Transform speechAnchor;
    private RectTransform canvasRect;
    private Canvas canvas;
    private float showSeconds = 3f;

    /// <summary>
    /// Only one hide timer exists at a time; every new message replaces it.
    /// </summary>
    private Coroutine hideCoroutine;
    private BunibuniSleep sleepCtrl;
    private BunibuniMotion motionCtrl;
    private TimeManager timeManager;
    private SeasonManager seasonManager;
    private BunibuniMessageDatabase messageDatabase;

    /// <summary>
    /// When true, taps and the timed walking lines are ignored, but direct ShowMessage and
    /// ShowMessageAtY calls still display.
    /// </summary>
    public bool IsLocked { get; private set; }

    public void Lock()
    {
        IsLocked = true;
    }

    public void Unlock()
    {
        IsLocked = false;
    }

    public void HideMessage()
    {
        // Stopping the timer before clearing leaves hideCoroutine null, the same state as after a
        // normal timeout.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }

        talkText.text = "";
    }

    void Start()
    {
        talkText.text = "";
        talkText.fontSize = talkFontSize;
        _talkTextInitialPos = talkText.rectTransform.anchoredPosition;
        canvas = talkText.GetComponentInParent<Canvas>();
        canvasRect = canvas != null ? canvas.GetComponent<RectTransform>() : null;
        // Looked up by object name; if none exists, every message falls back to the initial text
        // position.
        var anchorObj = GameObject.Find("SpeechAnchor");
        speechAnchor = anchorObj != null ? anchorObj.transform : null;

        sleepCtrl = GetComponent<BunibuniSleep>();
        motionCtrl = GetComponent<BunibuniMotion>();
        timeManager = FindAnyObjectByType<TimeManager>();
        seasonManager = FindAnyObjectByType<SeasonManager>();
        // If this yields null, GetRandomMessage always returns null and only direct ShowMessage
        // calls produce text.
        messageDatabase = BunibuniMessageDatabase.LoadFromResources("messages");

        StartCoroutine(WalkSpeechLoop());
    }

    void OnMouseDown()
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) return;
        if (IsLocked) return;
        if (IsNight3()) return;

        // Priority order: the guards above, then the ごろん state, then moving, then the random roll
        // below.
        if (sleepCtrl != null && sleepCtrl.IsGoron)
        {
            ShowRandomMessage("ごろん");
            return;
        }

        if (motionCtrl != null && motionCtrl.IsMoving)
        {
            ShowRandomMessage(motionCtrl.IsClickMoving ? "歩行（クリック）" : "歩行（ランダム）");
            return;
        }

        // The roll is 0 to 99. A 0 (1 in 100) shows the fixed line. A 1 to 15 (15 in 100) triggers
        // goron with no message. Any other roll, or 1 to 15 when sleepCtrl is missing, shows a 通常
        // line.
        int roll = Random.Range(0, 100);
        if (roll == 0)
        {
            ShowMessage("かぼちゃの煮物ﾜﾖｰ");
            return;
        }
        if (roll <= 15 && sleepCtrl != null)
        {
            sleepCtrl.TriggerGoronFromTap();
            return;
        }

        string normalMessage = GetRandomMessage("通常");
        // With no candidates nothing is shown, and any message still on screen keeps its own
        // timer.
        if (normalMessage != null)
            ShowMessage(normalMessage);
    }

    IEnumerator WalkSpeechLoop()
    {
        while (true)
        {
            // Guards are re-read after each wait, so a skipped tick simply waits another 4 to 8
            // seconds.
            yield return new WaitForSeconds(Random.Range(4f, 8f));

            if (BunibuniFortuneMenu.IsInteractionLocked) continue;
            if (IsLocked) continue;
            if (IsNight3()) continue;

            // Only a moving character speaks from this loop; an idle one stays silent here.
            if (motionCtrl != null && motionCtrl.IsMoving)
            {
                ShowRandomMessage(motionCtrl.IsClickMoving ? "歩行（クリック）" : "歩行（ランダム）");
            }
        }
    }

    void ShowRandomMessage(string state)
    {
        string message = GetRandomMessage(state);
        if (message != null)
        {
            ShowMessage(message);
        }
    }

    string GetRandomMessage(string state)
    {
        // Night3 yields no database line at all, so a 夜3 time value never reaches FindMessages
        // from here.
        if (IsNight3()) return null;
        if (messageDatabase == null) return null;

        var candidates = messageDatabase.FindMessages(BuildMessageContext(state));
        if (candidates.Count == 0) return null;

        // Uniform pick: with 3 candidates, each has a one-in-three chance.
        return candidates[Random.Range(0, candidates.Count)];
    }

    Dictionary<string, string> BuildMessageContext(string state)
    {
        return new Dictionary<string, string>
        {
            { "季節", GetSeasonConditionValue() },
            { "時間", GetTimeConditionValue() },
            { "状態", state },
        };
    }

    string GetSeasonConditionValue()
    {
        if (seasonManager == null) return "";

        // Winter maps to 冬1 and Snow to 冬2; a missing SeasonManager gives an empty value.
        switch (seasonManager.CurrentSeason)
        {
            case SeasonManager.Season.Spring1: return "春1";
            case SeasonManager.Season.Spring2: return "春2";
            case SeasonManager.Season.Summer1: return "夏1";
            case SeasonManager.Season.Summer2: return "夏2";
            case SeasonManager.Season.Autumn1: return "秋1";
            case SeasonManager.Season.Autumn2: return "秋2";
            case SeasonManager.Season.Winter: return "冬1";
            case SeasonManager.Season.Snow: return "冬2";
            default: return "";
        }
    }

    string GetTimeConditionValue()
    {
        if (timeManager == null) return "";

        switch (timeManager.CurrentTime)
        {
            case TimeManager.TimeOfDay.Morning: return "朝";
            case TimeManager.TimeOfDay.Day: return "昼";
            case TimeManager.TimeOfDay.Evening: return "夕";
            case TimeManager.TimeOfDay.Sunset: return "夕暮れ";
            case TimeManager.TimeOfDay.Night1: return "夜1";
            case TimeManager.TimeOfDay.Night2: return "夜2";
            case TimeManager.TimeOfDay.Night3: return "夜3";
            default: return "";
        }
    }

    bool IsNight3()
    {
        // False when no TimeManager was found, so the night guards then never block.
        return timeManager != null && timeManager.CurrentTime == TimeManager.TimeOfDay.Night3;
    }

    public void ShowMessage(string msg)
    {
        UpdateTalkTextPositionFromSpeechAnchor();
        ShowMessageAtCurrentPosition(msg);
    }

    void UpdateTalkTextPositionFromSpeechAnchor()
    {
        // Any missing piece falls back to the scene-authored position instead of leaving the text
        // where the last message put it.
        if (speechAnchor == null || canvasRect == null || Camera.main == null)
        {
            talkText.rectTransform.anchoredPosition = _talkTextInitialPos;
            return;
        }

        Vector2 screenPos = Camera.main.WorldToScreenPoint(speechAnchor.position);
        // Screen Space Overlay canvases need a null camera for the conversion; other modes use the
        // canvas's world camera.
        Camera cam = (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            ? canvas.worldCamera
            : null;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, cam, out Vector2 localPoint))
        {
            localPoint.y += speechAnchorYOffset + speechBubbleOffsetY;
            talkText.rectTransform.anchoredPosition = localPoint;
        }
        else
        {
            talkText.rectTransform.anchoredPosition = _talkTextInitialPos;
        }
    }

    public void ShowMessageAtY(string msg, float anchoredY)
    {
        // Ignores the speech anchor and adds no offsets; anchoredY is used exactly as given.
        talkText.rectTransform.anchoredPosition = new Vector2(_talkTextInitialPos.x, anchoredY);
        ShowMessageAtCurrentPosition(msg);
    }

    void ShowMessageAtCurrentPosition(string msg)
    {
        talkText.text = msg;

        // A new message gets the full showSeconds. A line at t=0 followed by one at t=2 stays
        // until t=5 instead of clearing at t=3.
        if (hideCoroutine != null) StopCoroutine(hideCoroutine);
        hideCoroutine = StartCoroutine(HideMessageAfterSeconds());
    }

    IEnumerator HideMessageAfterSeconds()
    {
        yield return new WaitForSeconds(showSeconds);

        talkText.text = "";
        hideCoroutine = null;
    }
}
