/*
 * Scales a background sprite uniformly, once at Start, so it covers the main orthographic camera's
 * whole view, cropping whichever axis overflows.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BackgroundFit : MonoBehaviour
{
    [Tooltip("制作時の基準アスペクト比（横÷縦）。例: 16f/9f")]
    public float designAspect = 16f / 9f;

    private SpriteRenderer sr;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        Apply();
    }

    void Apply()
    {
        if (Camera.main == null || sr == null || sr.sprite == null) return;

        float camH = Camera.main.orthographicSize * 2f;
        float camW = camH * Camera.main.aspect;

        float spriteW = sr.sprite.bounds.size.x;
        float spriteH = sr.sprite.bounds.size.y;

        // 横幅から必要なスケール（左右余白が出ない）
        float scaleX = camW / spriteW;
        // 縦幅から必要なスケール（上下余白が出ない）
        float scaleY = camH / spriteH;

        // 大きい方を採用して画面全体を覆う
        float finalScale = Mathf.Max(scaleX, scaleY);

        // Example: orthographicSize 5 at 16:9 gives a 17.78 by 10 view; a 20 by 10 sprite gets
        // scaleX 0.889 and scaleY 1, so scale 1 crops the sides.
        transform.localScale = new Vector3(finalScale, finalScale, 1f);

        Debug.Log($"[BackgroundFit] camW={camW:F2} camH={camH:F2} → scale={finalScale:F3}");
    }
}
