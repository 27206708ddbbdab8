// Stand-in for the Unity engine (not the engine): sprites, renderers, 2D colliders, audio sources and the
// 2D light, with just the members that the game's scripts and the start call. Nothing is drawn or played.
using System;

namespace UnityEngine
{
    /// <summary>A blank texture: sprites take their size from their rect.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { bounds = new Bounds(center, size) };
        }
    }

    internal static class WorldBounds
    {
        // Local bounds placed at the transform's position and scaled by its scale.
        internal static Bounds Of(Transform transform, Vector3 center, Vector3 size)
        {
            Vector3 s = transform.localScale;
            var scale = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return new Bounds(
                transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z),
                new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z));
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;

        public Bounds bounds => sprite == null
            ? new Bounds(transform.position, new Vector3(0f, 0f, 0f))
            : WorldBounds.Of(transform, sprite.bounds.center, sprite.bounds.size);
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract Bounds bounds { get; }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return enabled && point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal virtual void OnAdded() { }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }

        public override Bounds bounds => WorldBounds.Of(transform, offset, size);

        // The box takes the sprite's size when it is added, as the editor does.
        internal override void OnAdded()
        {
            Sprite sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite == null) return;
            size = sprite.bounds.size;
            offset = sprite.bounds.center;
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
