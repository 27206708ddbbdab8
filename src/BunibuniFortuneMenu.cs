using System.Collections;
using UnityEngine;

/// <summary>
/// 占いUI。タップされるとぶにぶにを占い位置まで歩かせて占いを言わせ、元の位置へ歩いて戻す。
/// 占い中は他の操作（タップ移動・散歩・ごろん・おしゃべり）をすべて止める。
/// </summary>
public class BunibuniFortuneMenu : MonoBehaviour
{
    [Header("占いUI")]
    [Tooltip("占いUIの RectTransform（タップ判定の範囲）")]
    public RectTransform fortuneUiRect;

    [Header("ぶにぶに")]
    [Tooltip("占い中に動かす BunibuniMotion")]
    public BunibuniMotion bunibuniMotion;
    [Tooltip("占いをする位置の Transform")]
    public Transform fortunePoint;

    [Header("占い結果")]
    [Tooltip("占い結果セリフを表示する anchoredPosition の Y")]
    public float fortuneMessageY = 300f;
    [Tooltip("占い結果を表示してから戻り始めるまでの秒数")]
    public float fortuneShowSeconds = 3f;
    [Tooltip("占い結果のセリフ（ランダムに1つ選ぶ）")]
    public string[] fortuneMessages = { "大吉ﾜﾖｰ", "中吉ﾜﾖｰ", "小吉ﾜﾖｰ", "吉ﾜﾖｰ", "凶ﾜﾖｰ" };

    private float walkSpeed = 0.7f;  // BunibuniMotion の歩く速さに合わせる

    private static BunibuniFortuneMenu instance;

    /// <summary>
    /// 占い中は true。タップ移動・散歩・ごろん・おしゃべりはこの間すべて止まる。
    /// </summary>
    public static bool IsInteractionLocked { get; private set; }

    /// <summary>
    /// 占いの演出中は true。この間に Night2 になった帰宅は占い終了後に持ち越される。
    /// </summary>
    public static bool IsFortuneRoutineActive { get; private set; }

    /// <summary>
    /// 占いUI自身のタップ範囲に入っているか。シーンに占いUIがなければ false。
    /// </summary>
    public static bool IsPointerOverFortuneUi(Vector2 screenPosition)
    {
        if (instance == null || instance.fortuneUiRect == null) return false;
        if (!instance.fortuneUiRect.gameObject.activeInHierarchy) return false;
        return RectTransformUtility.RectangleContainsScreenPoint(instance.fortuneUiRect, screenPosition);
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    void Update()
    {
        if (IsInteractionLocked) return;

        Vector2 screenPosition;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase != TouchPhase.Began) return;
            screenPosition = touch.position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            screenPosition = Input.mousePosition;
        }
        else
        {
            return;
        }

        if (!IsPointerOverFortuneUi(screenPosition)) return;
        if (bunibuniMotion == null || fortunePoint == null)
        {
            Debug.LogWarning("[BunibuniFortuneMenu] bunibuniMotion または fortunePoint が未設定です");
            return;
        }

        // 帰宅中・夜の家の中では TimeManager が移動をロックしているので占わない
        if (bunibuniMotion.IsLocked || bunibuniMotion.IsReturningHome)
        {
            Debug.Log("[BunibuniFortuneMenu] 帰宅中・就寝中のため占いスキップ");
            return;
        }

        StartCoroutine(FortuneRoutine());
    }

    IEnumerator FortuneRoutine()
    {
        IsInteractionLocked = true;
        IsFortuneRoutineActive = true;
        Debug.Log("[BunibuniFortuneMenu] 占い開始");

        try
        {
            // 後退演出の途中なら終わるまで待つ
            while (bunibuniMotion.IsBouncingBack) yield return null;

            Vector3 startPosition = bunibuniMotion.transform.position;
            yield return StartCoroutine(WalkExternal(fortunePoint.position));

            string message = fortuneMessages[Random.Range(0, fortuneMessages.Length)];
            bunibuniMotion.GetComponent<BunibuniTalk>()?.ShowMessageAtY(message, fortuneMessageY);
            Debug.Log($"[BunibuniFortuneMenu] 占い結果: {message}");
            yield return new WaitForSeconds(fortuneShowSeconds);

            yield return StartCoroutine(WalkExternal(startPosition));
        }
        finally
        {
            IsInteractionLocked = false;
            IsFortuneRoutineActive = false;
        }

        bunibuniMotion.UnlockMovement();
        Debug.Log("[BunibuniFortuneMenu] 占い終了");
        // 占い中に Night2 になっていたら、持ち越した帰宅をここで始める
        TimeManager.Instance?.RunPendingGoHomeIfNeeded();
    }

    /// <summary>
    /// BunibuniMotion の外部歩行の手順に従い、歩く速さで目的地まで動かしてから座らせる。
    /// </summary>
    IEnumerator WalkExternal(Vector3 destination)
    {
        Transform pet = bunibuniMotion.transform;
        Vector3 target = new Vector3(destination.x, destination.y, pet.position.z);
        bunibuniMotion.PrepareExternalWalk(target.x - pet.position.x);

        while (pet.position.x != target.x || pet.position.y != target.y)
        {
            pet.position = Vector3.MoveTowards(pet.position, target, walkSpeed * Time.deltaTime);
            bunibuniMotion.UpdateExternalMoveDepthScale();
            yield return null;
        }

        bunibuniMotion.FinishExternalMoveAsSit();
    }
}
