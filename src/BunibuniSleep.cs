/*
 * Lays the character down from time to time: every checkInterval seconds GoronLoop rolls against
 * goronChance and, if the character is idle, runs DoGoron, which shows the lying sprite and a
 * message for goronDuration seconds and then sits again. BunibuniMotion reads IsGoron to skip
 * walks, and its LockMovement calls CancelGoron. A tap can start DoGoron directly, outside the
 * loop.
 */
using System.Collections;
using UnityEngine;

public class BunibuniSleep : MonoBehaviour
{
    [Header("ごろん設定")]
    [Tooltip("何秒ごとにごろん抽選をするか")]
    public float checkInterval = 30f;       // 30秒ごとに抽選

    [Tooltip("抽選に当たる確率（0〜100）")]
    [Range(0, 100)]
    public int goronChance = 15;           // 15% の確率

    [Tooltip("ごろん状態を何秒続けるか")]
    public float goronDuration = 20f;      // 20秒間ごろんのまま

    private BunibuniSpriteController spriteCtrl;
    private BunibuniTalk talkCtrl;
    private BunibuniMotion motionCtrl;
    private Coroutine goronLoopCoroutine;
    private Coroutine goronCoroutine;

    public bool IsGoron { get; private set; } = false;

    void Start()
    {
        spriteCtrl = GetComponent<BunibuniSpriteController>();
        talkCtrl   = GetComponent<BunibuniTalk>();
        motionCtrl = GetComponent<BunibuniMotion>();
        goronLoopCoroutine = StartCoroutine(GoronLoop());
    }

    private IEnumerator GoronLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(checkInterval);

            if (IsGoron) continue;
            if (BunibuniFortuneMenu.IsInteractionLocked) continue;
            if (motionCtrl != null && motionCtrl.IsLocked) continue;
            if (motionCtrl != null && motionCtrl.IsMoving) continue; // 歩行中はごろんしない

            // Random.Range with ints excludes the maximum, so the roll is 0 to 99 and a chance of
            // 15 hits 15 of 100 values.
            if (Random.Range(0, 100) < goronChance)
            {
                goronCoroutine = StartCoroutine(DoGoron());
                // The loop waits until the lie ends, so the next 30 second wait starts only after
                // that.
                yield return goronCoroutine;
            }
        }
    }

    /// <summary>
    /// Stops the canceled DoGoron, from the loop or a tap, and restarts the loop so the timer starts
    /// again from zero.
    /// </summary>
    public void CancelGoron()
    {
        // Acts only while lying; otherwise the loop and its timer are left alone.
        if (!IsGoron) return;

        if (goronLoopCoroutine != null)
        {
            StopCoroutine(goronLoopCoroutine);
            goronLoopCoroutine = null;
        }

        if (goronCoroutine != null)
        {
            StopCoroutine(goronCoroutine);
            goronCoroutine = null;
        }

        spriteCtrl?.SetSit();
        IsGoron = false;
        goronLoopCoroutine = StartCoroutine(GoronLoop());
    }

    public void TriggerGoronFromTap()
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) return;
        if (IsGoron) return;
        // Unlike the loop, a tap is not blocked by a movement lock.
        if (motionCtrl != null && motionCtrl.IsMoving) return;

        // Runs outside GoronLoop; CancelGoron stops it through its handle.
        goronCoroutine = StartCoroutine(DoGoron());
    }

    private IEnumerator DoGoron()
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) yield break;
        IsGoron = true;

        spriteCtrl.SetGoron();
        talkCtrl.ShowMessage("ごろんﾜﾖｰ……");

        yield return new WaitForSeconds(goronDuration);

        // When the menu locks during the lie, the flag is cleared but the sprite is left for the
        // lock holder.
        if (BunibuniFortuneMenu.IsInteractionLocked)
        {
            IsGoron = false;
            yield break;
        }

        spriteCtrl.SetSit();
        IsGoron = false;
    }
}
