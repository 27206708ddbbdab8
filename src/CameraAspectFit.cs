/*
 * Runs once in Awake, shrinking the camera viewport on one axis and centring it so the black
 * background shows as bars. Later screen size changes are not re-applied.
 */
using UnityEngine;

/// <summary>
/// 表示領域の縦横比に関わらず、制作時のビュー（既定 2160x1080 = 2.0 アスペクト）と
/// 同じ見た目になるように起動時にカメラの viewport rect を調整する
/// （上下または左右に黒帯がはいる）。
///
/// カメラの「Size」は変更しない。
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraAspectFit : MonoBehaviour
{
    [Tooltip("制作時の基準アスペクト比（横÷縦）。開発時の Game ビュー 2160x1080 に合わせて 2.0")]
    public float designAspect = 2.0f;

    private Camera cam;

    void Awake()
    {
        cam = GetComponent<Camera>();
        cam.backgroundColor = Color.black;
        Apply();
    }

    void Apply()
    {
        float screenAspect = (float)Screen.width / Screen.height;

        if (screenAspect > designAspect)
        {
            // 画面が横長 → 左右に黒帯
            float spanX = designAspect / screenAspect;
            // For 2400x1080 (aspect 2.222): spanX = 2 / 2.222 = 0.9, so offX = 0.05, a 5% bar on
            // each side.
            float offX = (1f - spanX) / 2f;
            cam.rect = new Rect(offX, 0f, spanX, 1f);
        }
        else if (screenAspect < designAspect)
        {
            // 画面が縦長 → 上下に黒帯
            float spanY = screenAspect / designAspect;
            // For 1920x1080 (aspect 1.778): spanY = 0.889, so offY ≈ 0.056 top and bottom.
            float offY = (1f - spanY) / 2f;
            cam.rect = new Rect(0f, offY, 1f, spanY);
        }
        else
        {
            cam.rect = new Rect(0f, 0f, 1f, 1f);
        }

        Debug.Log($"[CameraAspectFit] screen={Screen.width}x{Screen.height} " +
                  $"aspect={screenAspect:F3}  rect={cam.rect}");
    }
}
