/*
 * Moves the character sprite around the ground: a breathing scale pulse, a random walk every 10–18
 * seconds, a click walk to a target point, and a back-off walk after reaching the movement bounds
 * or stalling. ApplyDepthScale derives the scale from y and stores it in originalScale, which
 * breathing and the tap bounce scale around. Only one movement coroutine should move the object at
 * a time: WalkTo stops the idle loop, ManualWalk restarts it, and LockMovement stops every walk
 * until UnlockMovement. Outside code may drive the position itself between PrepareExternalWalk and
 * FinishExternalMoveAsSit. BunibuniSleep state blocks walks, and every sprite change goes through
 * BunibuniSpriteController.
 */
using System.Collections;
using UnityEngine;

public class BunibuniMotion : MonoBehaviour
{
    /// <summary>
    /// Bounds only the y target of WalkTo; random walks keep the anchor's y.
    /// </summary>
    private const float minY = -5f;
    private const float maxY = -0.1f;

    /// <summary>
    /// A tap grows the scale by 8% for 0.12 seconds.
    /// </summary>
    private float poyonScale = 1.08f;
    private float poyonSeconds = 0.12f;

    /// <summary>
    /// Breathing grows the scale by 3%, with a 1.5 second pause between cycles.
    /// </summary>
    private float idleScale = 1.03f;
    private float idleSeconds = 1.5f;

    private float walkWaitMin = 10f;
    private float walkWaitMax = 18f;
    private float walkDistance = 2f;   // 1歩あたりの移動距離（小さくすると細かく動く）
    /// <summary>
    /// Units per second, shared by every walk; a 2 unit random step takes about 2.9 seconds.
    /// </summary>
    private float walkSpeed = 0.7f;
    private float walkBobAmplitude = 0.04f;  // 上下方向の振れ幅
    /// <summary>
    /// Seconds per full sine bob, so the body rises and falls about 2.8 times a second.
    /// </summary>
    private float walkBobPeriod = 0.36f;
    // 移動範囲はカメラの見える範囲から自動計算する
    private float minX = -5.5f;
    /// <summary>
    /// These start values stay in use only while no main camera exists; otherwise UpdateMoveBounds
    /// overwrites both.
    /// </summary>
    private float maxX = 5.5f;

    [Header("詰まり検知")]
    // 背景の壁・机などがBunibuni側にコライダーを追加しなくても使える簡易検知
    public float stuckCheckTime = 0.4f;       // この秒数進んでも移動距離が少なければ詰まり判定
    public float stuckMinMoveDistance = 0.03f; // 移動距離がこれ未満なら「止まっている」判定
    public float stuckBackDistance = 0.8f;     // 詰まり時の後ろに下がる距離
    [Header("遠近スケール")]
    public float depthFarY = -0.1f;
    public float depthNearY = -3.5f;
    public float depthFarScale = 0.05f;
    public float depthNearScale = 0.35f;

    /// <summary>
    /// Only its z is used after Start, to keep depth while x and y are rewritten.
    /// </summary>
    private Vector3 baseScale;
    /// <summary>
    /// Resting scale for the current depth; recomputed by each ApplyDepthScale call and used as the
    /// base of the tap bounce and breathing.
    /// </summary>
    private Vector3 originalScale;
    /// <summary>
    /// Anchor of the idle walk: random destinations are measured from it and the bob oscillates
    /// around its y. Arrival, back-off, WalkTo and ForceHomeState move it.
    /// </summary>
    private Vector3 originalPosition;
    private bool isMoving = false;
    /// <summary>
    /// Set while outside code drives movement; it keeps BounceBack from switching to the sit
    /// sprite.
    /// </summary>
    private bool isExternalMoving = false;

    /// <summary>
    /// Each handle is set to null when its coroutine is stopped or finishes, so a null handle means
    /// that coroutine is not running.
    /// </summary>
    private Coroutine poyonCoroutine;
    private Coroutine idlePoyonCoroutine;
    private Coroutine idleMoveCoroutine;
    private Coroutine manualWalkCoroutine;
    private Coroutine bounceBackCoroutine;
    private BunibuniSpriteController spriteCtrl;
    private BunibuniSleep sleepCtrl;
    private BunibuniTalk talkCtrl;
    private SpriteRenderer spriteRenderer;
    private BoxCollider2D grassCollider;
    private SpriteRenderer grassRenderer;

    public bool IsMoving => isMoving;
    public bool IsClickMoving { get; private set; } = false;
    public bool IsLocked { get; private set; } = false;
    public bool IsReturningHome { get; set; } = false; // お持ち帰り中のウォークを通常 WalkTo と区別
    public bool IsBouncingBack { get; private set; } = false; // 障害物検知による後退演出中

    /// <summary>
    /// Stops the idle and manual walks, any back-off and any lie-down, but leaves the breathing
    /// coroutine running; UnlockMovement restarts only what is null.
    /// </summary>
    public void LockMovement()
    {
        IsLocked = true;
        sleepCtrl?.CancelGoron();
        if (idleMoveCoroutine != null)
        {
            StopCoroutine(idleMoveCoroutine);
            idleMoveCoroutine = null;
        }

        if (manualWalkCoroutine != null)
        {
            StopCoroutine(manualWalkCoroutine);
            manualWalkCoroutine = null;
        }

        if (bounceBackCoroutine != null)
        {
            StopCoroutine(bounceBackCoroutine);
            bounceBackCoroutine = null;
        }

        // The stopped coroutines never reach their own cleanup, so their flags are cleared here.
        isMoving = false;
        IsClickMoving = false;
        spriteCtrl?.SetSit();
    }

    /// <summary>
    /// Goes further than LockMovement: the tap bounce and breathing are stopped so they cannot
    /// overwrite the scale during the outside move. isMoving is set so the idle loop and the goron
    /// roll see the character as walking. IsLocked stays true until UnlockMovement.
    /// </summary>
    public void PrepareExternalWalk(float direction)
    {
        LockMovement();

        if (poyonCoroutine != null) { StopCoroutine(poyonCoroutine); poyonCoroutine = null; }
        if (idlePoyonCoroutine != null) { StopCoroutine(idlePoyonCoroutine); idlePoyonCoroutine = null; }

        isExternalMoving = true;
        isMoving = true;
        IsClickMoving = false;

        if (direction < 0f) spriteCtrl.SetWalkLeft();
        else spriteCtrl.SetWalkRight();
        ApplyDepthScale();
    }

    /// <summary>
    /// Called by the outside mover after it changes y, so the scale follows depth.
    /// </summary>
    public void UpdateExternalMoveDepthScale()
    {
        ApplyDepthScale();
    }

    /// <summary>
    /// Leaves IsLocked set; because breathing's handle was nulled, a later UnlockMovement restarts
    /// it.
    /// </summary>
    public void FinishExternalMoveAsSit()
    {
        isExternalMoving = false;
        isMoving = false;
        IsClickMoving = false;
        ApplyDepthScale();
        spriteCtrl.SetSit();
    }

    /// <summary>
    /// Does nothing unless locked, and starts only loops whose handle is null, so a breathing loop
    /// left running by LockMovement is not started twice.
    /// </summary>
    public void UnlockMovement()
    {
        if (!IsLocked) return;

        IsLocked = false;
        if (idlePoyonCoroutine == null)
        {
            idlePoyonCoroutine = StartCoroutine(IdlePoyon());
        }

        if (idleMoveCoroutine == null)
        {
            idleMoveCoroutine = StartCoroutine(IdleMove());
        }
    }

    /// <summary>
    /// Teleports to home keeping z, cancels the returning-home state, and leaves movement locked
    /// with breathing stopped.
    /// </summary>
    public void ForceHomeState(Vector3 homePosition)
    {
        LockMovement();
        IsReturningHome = false;

        if (poyonCoroutine != null) { StopCoroutine(poyonCoroutine); poyonCoroutine = null; }
        if (idlePoyonCoroutine != null) { StopCoroutine(idlePoyonCoroutine); idlePoyonCoroutine = null; }

        transform.position = new Vector3(homePosition.x, homePosition.y, transform.position.z);
        originalPosition = transform.position;
        // Taking absolute values makes x positive, so ApplyDepthScale then keeps a positive
        // facing.
        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y), baseScale.z);
        ApplyDepthScale();
        spriteCtrl?.SetSit();
    }

    void Start()
    {
        // Captured before ApplyDepthScale rewrites localScale.
        baseScale = transform.localScale;
        originalPosition = transform.position;
        spriteCtrl = GetComponent<BunibuniSpriteController>();
        sleepCtrl = GetComponent<BunibuniSleep>();
        talkCtrl = GetComponent<BunibuniTalk>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Looked up by object name; if it is absent, UpdateMoveBounds limits x by the camera
        // alone.
        GameObject grassObj = GameObject.Find("grass_0");
        if (grassObj != null)
        {
            grassCollider = grassObj.GetComponent<BoxCollider2D>();
            grassRenderer = grassObj.GetComponent<SpriteRenderer>();
        }

        ApplyDepthScale();
        UpdateMoveBounds();

        idlePoyonCoroutine = StartCoroutine(IdlePoyon());
        idleMoveCoroutine = StartCoroutine(IdleMove());
    }

    private void OnMouseDown()
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) return;
        // Restoring the rest scale before restarting keeps repeated taps from compounding the 8%
        // growth.
        if (poyonCoroutine != null)
        {
            StopCoroutine(poyonCoroutine);
            transform.localScale = originalScale;
        }

        poyonCoroutine = StartCoroutine(Poyon());
    }

    private IEnumerator Poyon()
    {
        transform.localScale = originalScale * poyonScale;
        yield return new WaitForSeconds(poyonSeconds);
        transform.localScale = originalScale;
        poyonCoroutine = null;
    }

    private IEnumerator IdlePoyon()
    {
        while (true)
        {
            yield return new WaitForSeconds(idleSeconds);

            // Breathing is skipped while walking, and a walk that starts mid-cycle ends the cycle,
            // because walking rewrites scale through ApplyDepthScale; one cycle lasts 2.4 s (1.2 s
            // up, 1.2 s down).
            if (!isMoving)
            {
                float duration = 1.2f;
                float timer = 0f;
                Vector3 bigScale = originalScale * idleScale;

                while (timer < duration && !isMoving)
                {
                    timer += Time.deltaTime;
                    transform.localScale = Vector3.Lerp(originalScale, bigScale, timer / duration);
                    yield return null;
                }

                timer = 0f;
                while (timer < duration && !isMoving)
                {
                    timer += Time.deltaTime;
                    transform.localScale = Vector3.Lerp(bigScale, originalScale, timer / duration);
                    yield return null;
                }

                // Snaps to the exact rest scale, which also resets a cycle cut short by a walk.
                transform.localScale = originalScale;
            }
        }
    }

    private IEnumerator IdleMove()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(walkWaitMin, walkWaitMax));

            // Each skipped turn waits a fresh random interval before trying again.
            if (IsLocked) continue;
            if (BunibuniFortuneMenu.IsInteractionLocked) continue;
            if (IsReturningHome) continue;
            if (sleepCtrl != null && sleepCtrl.IsGoron) continue;

            if (!isMoving)
            {
                UpdateMoveBounds();
                // 移動範囲を歩行可能エリアから計算し、ランダム目的地を一度だけ決定する
                float direction = (Random.Range(0, 2) == 0) ? -1f : 1f;
                // The destination is always walkDistance from the anchor, not from the current x.
                // Example: anchor 4.5, maxX 5.0, direction +1 clamps to 5.0; at current x 4.8 the
                // gap 0.2 is under 0.5, so the direction flips and the target becomes 2.5.
                float targetX = Mathf.Clamp(originalPosition.x + direction * walkDistance, minX, maxX);
                if (Mathf.Abs(targetX - transform.position.x) < 0.5f)
                {
                    direction = -direction;
                    targetX = Mathf.Clamp(originalPosition.x + direction * walkDistance, minX, maxX);
                }

                float dist = Mathf.Abs(targetX - transform.position.x);
                // Even after the flip the target can still be too close, for example when the
                // bounds are narrow; the turn is then skipped.
                if (dist < 0.5f)
                {
                    Debug.Log($"[IdleMove] 目的地が近すぎるためスキップ dist={dist:F2}");
                    continue;
                }

                Debug.Log($"[IdleMove] ランダム散歩開始 現在地=({transform.position.x:F2},{transform.position.y:F2}) 目的地X={targetX:F2} 距離={dist:F2}");

                isMoving = true;

                float walkBobTimer = 0f;
                Vector3 target = new Vector3(targetX, originalPosition.y, originalPosition.z);

                if (direction < 0) spriteCtrl.SetWalkLeft();
                else spriteCtrl.SetWalkRight();
                ApplyDepthScale();

                // 端到達または詰まりを検知したら後退演出へ移る
                float stuckElapsed = 0f;
                float stuckTimer = 0f;
                Vector3 stuckCheckPos = transform.position;
                bool needBounce = false;
                while (Mathf.Abs(transform.position.x - target.x) > 0.01f)
                {
                    walkBobTimer += Time.deltaTime;
                    stuckElapsed += Time.deltaTime;

                    float bobY = Mathf.Sin(walkBobTimer * Mathf.PI * 2f / walkBobPeriod) * walkBobAmplitude;
                    float nextX = Mathf.MoveTowards(transform.position.x, target.x, walkSpeed * Time.deltaTime);
                    float newX = Mathf.Clamp(nextX, minX, maxX);
                    transform.position = new Vector3(newX, originalPosition.y + bobY, transform.position.z);

                    // The target was already clamped into the bounds, so the clamp changes the
                    // step only while the current x lies outside them.
                    if (!Mathf.Approximately(newX, nextX))
                    {
                        needBounce = true;
                        Debug.Log($"[IdleMove] 端到達 pos=({transform.position.x:F2},{transform.position.y:F2})");
                        break;
                    }

                    // The first 0.6 seconds are ignored and the checkpoint follows the body;
                    // afterwards every stuckCheckTime seconds the distance since the checkpoint is
                    // compared. At 0.7 units per second a 0.4 second window normally covers 0.28,
                    // far above the 0.03 limit.
                    if (stuckElapsed >= 0.6f)
                    {
                        stuckTimer += Time.deltaTime;
                        if (stuckTimer >= stuckCheckTime)
                        {
                            if (Vector2.Distance(transform.position, stuckCheckPos) < stuckMinMoveDistance)
                            {
                                needBounce = true;
                                Debug.Log($"[IdleMove] 詰まり検知（障害物）pos=({transform.position.x:F2},{transform.position.y:F2})");
                                break;
                            }
                            stuckTimer = 0f;
                            stuckCheckPos = transform.position;
                        }
                    }
                    else
                    {
                        stuckCheckPos = transform.position;
                    }
                    yield return null;
                }

                if (needBounce)
                {
                    // The back-off runs in the opposite direction, and isMoving stays true until
                    // it ends, so breathing and the goron roll keep waiting.
                    bounceBackCoroutine = StartCoroutine(BounceBack(-direction));
                    yield return bounceBackCoroutine;
                    isMoving = false;
                }
                else
                {
                    Debug.Log($"[IdleMove] 到着 pos=({transform.position.x:F2},{transform.position.y:F2})");
                    // Removes the bob offset and moves the anchor, so the next random walk is
                    // measured from here.
                    transform.position = new Vector3(target.x, originalPosition.y, transform.position.z);
                    originalPosition = new Vector3(target.x, originalPosition.y, originalPosition.z);
                    spriteCtrl.SetSit();
                    isMoving = false;
                }
            }
        }
    }

    // 進行方向に歩行アニメを表示しながら指定座標まで移動してから座り状態に戻す。
    public void WalkTo(float targetX, float targetY)
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) return;
        if (IsLocked) return;
        if (sleepCtrl != null && sleepCtrl.IsGoron) return;
        UpdateMoveBounds();
        // hitsWall is true when the requested x lay outside the bounds; ManualWalk then backs off
        // after reaching the clamped x. The y clamp is never reported.
        float clampedX = Mathf.Clamp(targetX, minX, maxX);
        float clampedY = Mathf.Clamp(targetY, minY, maxY);
        bool hitsWall = !Mathf.Approximately(clampedX, targetX);
        Debug.Log($"[WalkTo] 目的地: x={clampedX:F2} y={clampedY:F2} 端={hitsWall}");
        // The idle loop and any back-off are stopped here and the loop is restarted by ManualWalk
        // when it finishes, so they never move the object at the same time.
        if (idleMoveCoroutine != null) StopCoroutine(idleMoveCoroutine);
        if (manualWalkCoroutine != null) StopCoroutine(manualWalkCoroutine);
        if (bounceBackCoroutine != null) StopCoroutine(bounceBackCoroutine);
        isMoving = false;
        // ManualWalk starts its y from this anchor.
        originalPosition = new Vector3(transform.position.x, transform.position.y, originalPosition.z);
        manualWalkCoroutine = StartCoroutine(ManualWalk(clampedX, clampedY, hitsWall));
    }

    /// <summary>
    /// x and y each move toward the target at walkSpeed on their own, so a diagonal walk is faster
    /// than walkSpeed overall and one axis can finish first. The loop measures distance with the
    /// unbobbed y, so the bob cannot keep it from ending.
    /// </summary>
    private IEnumerator ManualWalk(float targetX, float targetY, bool hitsWall)
    {
        if (BunibuniFortuneMenu.IsInteractionLocked)
        {
            manualWalkCoroutine = null;
            yield break;
        }
        isMoving = true;
        IsClickMoving = true;

        float walkBobTimer = 0f;
        float naturalY = originalPosition.y;
        // Facing is chosen once at the start and does not change along the way.
        float walkDir = (targetX >= transform.position.x) ? 1f : -1f;

        // 進行方向に応じた歩行アニメを表示
        if (walkDir < 0f) spriteCtrl.SetWalkLeft();
        else spriteCtrl.SetWalkRight();

        // 障害物による詰まり検知
        float stuckElapsed = 0f;
        float stuckTimer = 0f;
        Vector3 stuckCheckPos = transform.position;
        bool stuckDetected = false;

        while (Vector2.Distance(new Vector2(transform.position.x, naturalY), new Vector2(targetX, targetY)) > 0.01f)
        {
            if (BunibuniFortuneMenu.IsInteractionLocked)
            {
                isMoving = false;
                IsClickMoving = false;
                manualWalkCoroutine = null;
                // Leaves the sprite to whoever holds the lock; the restarted idle loop waits the
                // lock out itself.
                idleMoveCoroutine = StartCoroutine(IdleMove());
                yield break;
            }
            walkBobTimer += Time.deltaTime;
            stuckElapsed += Time.deltaTime;
            float bobY = Mathf.Sin(walkBobTimer * Mathf.PI * 2f / walkBobPeriod) * walkBobAmplitude;
            float newX = Mathf.MoveTowards(transform.position.x, targetX, walkSpeed * Time.deltaTime);
            naturalY = Mathf.MoveTowards(naturalY, targetY, walkSpeed * Time.deltaTime);
            transform.position = new Vector3(newX, naturalY + bobY, transform.position.z);
            // Updated every frame because y changes during the walk.
            ApplyDepthScale();

            // 詰まり検知（背景の壁・机など）
            if (stuckElapsed >= 0.6f)
            {
                stuckTimer += Time.deltaTime;
                if (stuckTimer >= stuckCheckTime)
                {
                    if (Vector2.Distance(transform.position, stuckCheckPos) < stuckMinMoveDistance)
                    {
                        stuckDetected = true;
                        Debug.Log($"[ManualWalk] 詰まり検知（障害物）pos=({transform.position.x:F2},{transform.position.y:F2})");
                        break;
                    }
                    stuckTimer = 0f;
                    stuckCheckPos = transform.position;
                }
            }
            else
            {
                stuckCheckPos = transform.position;
            }
            yield return null;
        }

        // With hitsWall the back-off starts after the clamped x is reached, and the position is
        // not snapped to the target.
        if (stuckDetected || hitsWall)
        {
            bounceBackCoroutine = StartCoroutine(BounceBack(-walkDir));
            yield return bounceBackCoroutine;
        }
        else
        {
            transform.position = new Vector3(targetX, targetY, transform.position.z);
            originalPosition = new Vector3(targetX, targetY, originalPosition.z);
            ApplyDepthScale();
            // A returning-home walk keeps the walk sprite and does not restart the idle loop.
            if (!IsReturningHome)
            {
                spriteCtrl.SetSit();
            }
        }
        isMoving = false;
        IsClickMoving = false;
        manualWalkCoroutine = null;
        if (!IsReturningHome)
        {
            idleMoveCoroutine = StartCoroutine(IdleMove());
        }
    }

    // 壁・机に詰まった時の後ろ引き返し演出
    private IEnumerator BounceBack(float bounceDir)
    {
        IsBouncingBack = true;
        try
        {
            talkCtrl?.ShowMessage("怪しいﾜﾖｰ");
            // The recover point is stuckBackDistance behind the current x, clamped; at x = 5.0
            // with direction -1 it is 4.2. The walk back runs at the anchor's y.
            float recoverX = Mathf.Clamp(transform.position.x + bounceDir * stuckBackDistance, minX, maxX);
            float recoverY = originalPosition.y;
            Debug.Log($"[BounceBack] 後退開始 dir={bounceDir:F0} 目標X={recoverX:F2}");

            // 元の方向の逆、つまり壁から離れる方向へ歩く
            if (bounceDir < 0f) spriteCtrl.SetWalkLeft();
            else spriteCtrl.SetWalkRight();
            ApplyDepthScale();

            float bobTimer = 0f;
            while (Mathf.Abs(transform.position.x - recoverX) > 0.01f)
            {
                bobTimer += Time.deltaTime;
                float bobY = Mathf.Sin(bobTimer * Mathf.PI * 2f / walkBobPeriod) * walkBobAmplitude;
                float newX = Mathf.MoveTowards(transform.position.x, recoverX, walkSpeed * Time.deltaTime);
            transform.position = new Vector3(newX, recoverY + bobY, transform.position.z);
                yield return null;
            }

            transform.position = new Vector3(recoverX, recoverY, transform.position.z);
            originalPosition = new Vector3(recoverX, recoverY, originalPosition.z);
            // When returning home or moving externally, the sit sprite is left to the caller.
            if (!IsReturningHome && !isExternalMoving)
            {
                spriteCtrl.SetSit();
            }
            Debug.Log($"[BounceBack] 後退完了 pos={transform.position}");
        }
        finally
        {
            IsBouncingBack = false;
        }
    }

    private void ApplyDepthScale()
    {
        float depthT = Mathf.InverseLerp(depthFarY, depthNearY, transform.position.y);
        float scale = Mathf.Lerp(depthFarScale, depthNearScale, depthT);
        originalScale = new Vector3(scale, scale, baseScale.z);
        // Keeps the current horizontal flip sign while the magnitude follows depth.
        float facing = transform.localScale.x < 0f ? -1f : 1f;
        transform.localScale = new Vector3(facing * scale, scale, baseScale.z);
    }

    /// <summary>
    /// カメラの表示範囲と草コライダーから移動範囲を更新する
    /// </summary>
    private void UpdateMoveBounds()
    {
        // extents.x is half the sprite's width, so the body's edge stays inside the bounds.
        float spriteWidth = spriteRenderer != null && spriteRenderer.sprite != null
            ? spriteRenderer.bounds.extents.x
            : 0.5f;

        if (Camera.main != null)
        {
            // カメラのビューポート左端・右端をワールド座標に変換
            Vector3 leftWorld  = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.5f, Camera.main.nearClipPlane));
            Vector3 rightWorld = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f, Camera.main.nearClipPlane));

            // The camera edges get a 0.5 unit margin beyond the half width. Example: edges at ±8.9
            // and a half width of 0.6 give -7.8 to 7.8.
            minX = leftWorld.x  + spriteWidth + 0.5f;
            maxX = rightWorld.x - spriteWidth - 0.5f;

            // 草コライダーがある場合はその範囲で制限する
            if (grassCollider != null)
            {
                // The grass narrows the range further without the extra margin; grass from -6 to 6
                // with a half width of 0.6 gives -5.4 to 5.4.
                minX = Mathf.Max(minX, grassCollider.bounds.min.x + spriteWidth);
                maxX = Mathf.Min(maxX, grassCollider.bounds.max.x - spriteWidth);
            }

            Debug.Log($"[BunibuniMotion] 移動範囲をカメラから設定: minX={minX:F2} maxX={maxX:F2}");
        }
        else
        {
            Debug.LogWarning($"[BunibuniMotion] カメラが見つかりません。フォールバック値を使用: minX={minX} maxX={maxX}");
        }
    }
}
