/*
 * Turns a tap or left click on empty scene space into a walk order for the assigned
 * BunibuniMotion. Each frame it honors the fortune menu's interaction lock, then takes a
 * just-begun first touch or a fresh mouse press, dropping it if it lies over event-system UI or
 * the fortune UI. The point is converted to world space on the z = 0 plane, and taps on the
 * character's own collider are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BunibuniClickToMove : MonoBehaviour
{
    public BunibuniMotion bunibuniMotion;
    private Collider2D bunibuniCollider;

    void Start()
    {
        if (bunibuniMotion != null)
        {
            // The collider is read once; if the motion's object has none, taps on the character
            // are not filtered out.
            bunibuniCollider = bunibuniMotion.GetComponent<Collider2D>();
        }
    }

    void Update()
    {
        if (BunibuniFortuneMenu.IsInteractionLocked) return;
        // タッチ入力
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                bool overUI = IsPointerOverUI(touch.fingerId)
                    || BunibuniFortuneMenu.IsPointerOverFortuneUi(touch.position);
                Debug.Log($"[ClickToMove] TOUCH DETECTED pos={touch.position} overUI={overUI}");
                if (!overUI)
                    HandleScreenPosition(touch.position);
            }
            // Returning here skips the mouse branch on any frame that has a touch, even one that
            // is not just beginning.
            return;
        }
        // マウス入力
        if (Input.GetMouseButtonDown(0))
        {
            bool overUI = IsPointerOverUI()
                || BunibuniFortuneMenu.IsPointerOverFortuneUi(Input.mousePosition);
            Debug.Log($"[ClickToMove] CLICK DETECTED: {Input.mousePosition}  overUI={overUI}");
            if (!overUI)
                HandleScreenPosition(Input.mousePosition);
        }
    }

    void HandleScreenPosition(Vector2 screenPosition)
    {
        if (Camera.main == null) { Debug.LogWarning("[ClickToMove] Camera.main が null です"); return; }

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPosition);
        // Depth is flattened to 0 so the target lies on the 2D play plane whatever the camera's z.
        worldPos.z = 0f;
        Debug.Log($"[ClickToMove] WORLD TARGET: {worldPos}");

        if (bunibuniMotion == null) { Debug.LogWarning("[ClickToMove] bunibuniMotion が未設定です（Inspectorを確認）"); return; }

        if (bunibuniCollider != null && bunibuniCollider.OverlapPoint(new Vector2(worldPos.x, worldPos.y)))
        {
            Debug.Log("[ClickToMove] ぶにぶに本体タップ → 移動スキップ");
            return;
        }

        Debug.Log($"[ClickToMove] CALL WalkTo  IsLocked={bunibuniMotion.IsLocked}  IsReturningHome={bunibuniMotion.IsReturningHome}");
        bunibuniMotion.WalkTo(worldPos.x, worldPos.y);
    }

    /// <summary>
    /// fingerId -1 marks the mouse path, which uses the parameterless check.
    /// </summary>
    bool IsPointerOverUI(int fingerId = -1)
    {
        if (EventSystem.current == null) return false;
        if (fingerId < 0) return EventSystem.current.IsPointerOverGameObject();
        return EventSystem.current.IsPointerOverGameObject(fingerId);
    }
}
