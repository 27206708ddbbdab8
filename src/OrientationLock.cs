/*
 * Forces landscape. Start allows only the two landscape autorotations, and Update resets any other
 * orientation every frame.
 */
using UnityEngine;

/// <summary>
/// 横画面固定。
/// 横向き 2 方向を許可し、縦向きへの自動回転は無効にする。
/// </summary>
public class OrientationLock : MonoBehaviour
{
    void Start()
    {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        // Starts in left landscape; turning to right landscape afterwards is allowed.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    void Update()
    {
        // 他の向きになっていたら左横向きに戻す
        if (Screen.orientation != ScreenOrientation.LandscapeLeft &&
            Screen.orientation != ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
