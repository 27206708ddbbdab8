/*
 * Switches the character's sprite between sit, lying and looping left or right walk animations.
 * Each setter stops any running walk animation first, so only one frame loop changes the renderer
 * at a time.
 */
using System.Collections;
using UnityEngine;

public class BunibuniSpriteController : MonoBehaviour
{
    // Inspector でスプライトを割り当てる
    [Header("通常スプライト")]
    public Sprite sitSprite;
    public Sprite goronSprite;

    [Header("歩行アニメスプライト")]
    public Sprite leftWalk1;
    public Sprite leftWalk2;
    public Sprite leftSprite;
    public Sprite rightWalk1;
    public Sprite rightWalk2;
    public Sprite rightSprite;

    private float walkFrameInterval = 0.3f;

    private SpriteRenderer spriteRenderer;
    private Coroutine walkAnimCoroutine;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sitSprite;
    }

    public void SetSit()
    {
        StopWalkAnim();
        spriteRenderer.sprite = sitSprite;
    }

    public void SetGoron()
    {
        StopWalkAnim();
        spriteRenderer.sprite = goronSprite;
    }

    public void SetWalkLeft()
    {
        StopWalkAnim();
        walkAnimCoroutine = StartCoroutine(WalkAnim(new Sprite[] { leftWalk1, leftSprite, leftWalk2, leftSprite }));
    }

    public void SetWalkRight()
    {
        StopWalkAnim();
        walkAnimCoroutine = StartCoroutine(WalkAnim(new Sprite[] { rightWalk1, rightSprite, rightWalk2, rightSprite }));
    }

    private void StopWalkAnim()
    {
        if (walkAnimCoroutine != null)
        {
            StopCoroutine(walkAnimCoroutine);
            walkAnimCoroutine = null;
        }
    }

    private IEnumerator WalkAnim(Sprite[] frames)
    {
        int i = 0;
        while (true)
        {
            // Frames cycle walk1, stand, walk2, stand, changing every 0.3 seconds until
            // StopWalkAnim; the modulo wraps the index back to the first frame.
            spriteRenderer.sprite = frames[i % frames.Length];
            i++;
            yield return new WaitForSeconds(walkFrameInterval);
        }
    }
}
