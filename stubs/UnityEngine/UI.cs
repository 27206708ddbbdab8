// Stand-in for the Unity engine (not the engine): a screen-space overlay canvas, rect transforms, the
// event system and TextMeshPro texts, with just the members that the game's scripts and the start call.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    /// <summary>
    /// Anchors and pivot sit at the centre of the parent: a canvas covers the screen, and a child's
    /// centre is its parent's centre plus anchoredPosition.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal Vector2 ScreenCenter => GetComponent<Canvas>() != null || !(parent is RectTransform parentRect)
            ? new Vector2(Screen.width / 2f, Screen.height / 2f)
            : parentRect.ScreenCenter + anchoredPosition;

        internal Vector2 ScreenSize => GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height) : sizeDelta;
    }

    /// <summary>For a screen-space overlay canvas, whose camera is null.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.ScreenCenter;
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 local = screenPoint - rect.ScreenCenter;
            Vector2 size = rect.ScreenSize;
            return Math.Abs(local.x) <= size.x / 2f && Math.Abs(local.y) <= size.y / 2f;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>Null while the scene has no event system.</summary>
        public static EventSystem current { get; set; }

        void Awake() => current = this;

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>True when the pointer lies on an active UI rect other than a canvas.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 point = pointerId >= 0 && Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            return PlayerLoopHost.Objects.Where(go => go.activeInHierarchy && go.GetComponent<Canvas>() == null)
                .Select(go => go.transform as RectTransform)
                .Any(rect => rect != null && RectTransformUtility.RectangleContainsScreenPoint(rect, point));
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
