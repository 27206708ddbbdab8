// Stand-in for the Unity engine (not the engine): time, log, input, screen, camera, saved preferences,
// resources, JSON and inspector attributes, with just the members that the game's scripts and the start call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Warnings go to standard output exactly like Log in this stub; Unity records them at
        /// warning level instead.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static int buttonDown = -1;
        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => buttonDown == button;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 2160;
        public static int height { get; private set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, while Unity also switches fullscreen
        /// mode with it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>An orthographic camera looking down +z.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// This stub returns the first enabled camera on an active object, in
        /// PlayerLoopHost.Objects order, and ignores tags, whereas Unity's Camera.main looks for
        /// the camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoopHost.Objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        private float pixelWidth => Screen.width * rect.width;
        private float pixelHeight => Screen.height * rect.height;
        public float aspect => pixelWidth / pixelHeight;

        /// <summary>
        /// This stub always projects orthographically and ignores the camera's rotation, even when
        /// orthographic is false; Unity switches to a perspective projection then and honours
        /// rotation.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 eye = transform.position;
            return new Vector3(
                eye.x + (viewport.x - 0.5f) * 2f * orthographicSize * aspect,
                eye.y + (viewport.y - 0.5f) * 2f * orthographicSize,
                eye.z + viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen) => ViewportToWorldPoint(new Vector3(
            (screen.x - rect.x * Screen.width) / pixelWidth,
            (screen.y - rect.y * Screen.height) / pixelHeight,
            screen.z));

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 eye = transform.position;
            return new Vector3(
                rect.x * Screen.width + ((world.x - eye.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth,
                rect.y * Screen.height + ((world.y - eye.y) / (2f * orthographicSize) + 0.5f) * pixelHeight,
                world.z - eye.z);
        }
    }

    /// <summary>
    /// Kept in a JSON file so values outlive the process: UNITY_PLAYERPREFS_FILE names it, else
    /// playerprefs.json beside the program.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedPath;

        private static string FilePath =>
            Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = File.Exists(loadedPath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedPath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;

        public static void SetString(string key, string value) => Values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetInt(string key, int value) => Values[key] = JsonSerializer.SerializeToElement(value);
        public static void SetFloat(string key, float value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.json or .txt beside the program; null when neither exists.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only TextAsset can load in this stub, and only from .json or .txt files on disk; any
            // other type gives null, while Unity loads assets of any type.
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file) && typeof(T) == typeof(TextAsset))
                    return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// This stub deserializes with System.Text.Json, so unlike Unity's JsonUtility it skips
        /// private [SerializeField] fields and also fills public properties.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
