// Stand-in for the engine's scene file (not part of the game): builds the objects that the scripts
// expect and wires them as their inspector fields and lookups ask. Every sprite and clip is a blank
// placeholder named after its field.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public static class ExampleScene
{
    /// <summary>Builds the garden scene for the current Screen size.</summary>
    public static void Build()
    {
        var cameraObject = new GameObject("Main Camera", typeof(Camera));
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.GetComponent<Camera>().orthographicSize = 5f;
        cameraObject.AddComponent<CameraAspectFit>();

        SpriteRenderer sky = Renderer("Sky", new Vector3(0f, 0f, 10f), Blank("skyMorning", 2160, 1080));
        sky.gameObject.AddComponent<BackgroundFit>();
        SpriteRenderer skyTransition = Renderer("SkyTransition", new Vector3(0f, 0f, 9f), null);
        SpriteRenderer grass = Renderer("grass_0", new Vector3(0f, -2.5f, 5f), Blank("grassSpring1", 2000, 500));
        grass.gameObject.AddComponent<BoxCollider2D>();
        SpriteRenderer road = Renderer("road", new Vector3(0f, -4.7f, 4f), null);
        SpriteRenderer pavement = Renderer("pavement", new Vector3(0f, -4.3f, 4f), null);
        SpriteRenderer field = Renderer("field", new Vector3(-6f, 1f, 4f), null);
        Light2D globalLight = new GameObject("Global Light 2D").AddComponent<Light2D>();

        // The pet: its sprite is set before the collider, which takes the sprite's size.
        SpriteRenderer petRenderer = Renderer("bunibuni_0", new Vector3(0f, -2f, 0f), Blank("sitSprite", 400, 400));
        GameObject pet = petRenderer.gameObject;
        pet.AddComponent<BoxCollider2D>();
        Fill(pet.AddComponent<BunibuniSpriteController>(), 400, 400);
        BunibuniMotion motion = pet.AddComponent<BunibuniMotion>();
        pet.AddComponent<BunibuniSleep>();
        BunibuniTalk talk = pet.AddComponent<BunibuniTalk>();
        var speechAnchor = new GameObject("SpeechAnchor");
        speechAnchor.transform.SetParent(pet.transform);
        speechAnchor.transform.localPosition = new Vector3(0f, 1f, 0f);

        var canvasObject = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvasObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        var textObject = new GameObject("TalkText", typeof(RectTransform));
        textObject.transform.SetParent(canvasObject.transform);
        ((RectTransform)textObject.transform).anchoredPosition = new Vector2(0f, 300f);
        ((RectTransform)textObject.transform).sizeDelta = new Vector2(900f, 120f);
        talk.talkText = textObject.AddComponent<TextMeshProUGUI>();
        // The fortune UI sits in the top-right corner of the canvas.
        var fortuneUi = new GameObject("FortuneUi", typeof(RectTransform));
        fortuneUi.transform.SetParent(canvasObject.transform);
        var fortuneRect = (RectTransform)fortuneUi.transform;
        fortuneRect.sizeDelta = new Vector2(240f, 160f);
        fortuneRect.anchoredPosition = new Vector2(Screen.width / 2f - 160f, Screen.height / 2f - 110f);

        var entrance = new GameObject("HouseEntrance");
        entrance.transform.position = new Vector3(7f, -0.12f, 0f);
        SpriteRenderer houseLight = Renderer("HouseLight", new Vector3(7f, 1f, 3f), Blank("houseLight", 200, 200));
        SpriteRenderer houseLightGlow = Renderer("HouseLightglow", new Vector3(7f, 1f, 2.9f), Blank("houseLightGlow", 300, 300));
        SpriteRenderer houseLightMadowaku = Renderer("HouseLightMadowaku", new Vector3(7f, 1f, 2.8f), Blank("houseLightMadowaku", 200, 200));
        var fortunePoint = new GameObject("FortunePoint");
        fortunePoint.transform.position = new Vector3(-3f, -1.5f, 0f);

        TimeManager time = new GameObject("TimeManager").AddComponent<TimeManager>();
        Fill(time, 2160, 1080);
        time.skyBase = sky;
        time.skyTransition = skyTransition;
        time.globalLight = globalLight;
        time.startTime = TimeManager.TimeOfDay.Morning;
        time.timeStepSeconds = 10f;
        time.fadeDuration = 3f;
        time.speechText = talk.talkText;
        time.bunibuniMotion = motion;
        time.bunibuni_0 = pet;
        time.houseEntranceTransform = entrance.transform;
        time.houseLight = houseLight.gameObject;
        time.houseLightGlow = houseLightGlow.gameObject;
        time.houseLightMadowaku = houseLightMadowaku.gameObject;

        SeasonManager season = new GameObject("SeasonManager").AddComponent<SeasonManager>();
        Fill(season, 2000, 500);
        season.grassRenderer = grass;
        season.roadRenderer = road;
        season.pavementRenderer = pavement;
        season.fieldRenderer = field;

        // Its clips must be set before Awake, which runs when the object becomes active.
        var ambientObject = new GameObject("AmbientSoundManager");
        ambientObject.SetActive(false);
        Fill(ambientObject.AddComponent<AmbientSoundManager>(), 0, 0);
        ambientObject.SetActive(true);

        new GameObject("ClickToMove").AddComponent<BunibuniClickToMove>().bunibuniMotion = motion;
        BunibuniFortuneMenu fortune = new GameObject("FortuneMenu").AddComponent<BunibuniFortuneMenu>();
        fortune.fortuneUiRect = fortuneRect;
        fortune.bunibuniMotion = motion;
        fortune.fortunePoint = fortunePoint.transform;
        new GameObject("OrientationLock").AddComponent<OrientationLock>();
    }

    static SpriteRenderer Renderer(string name, Vector3 position, Sprite sprite)
    {
        SpriteRenderer renderer = new GameObject(name).AddComponent<SpriteRenderer>();
        renderer.transform.position = position;
        renderer.sprite = sprite;
        return renderer;
    }

    static Sprite Blank(string name, int width, int height)
    {
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
        sprite.name = name;
        return sprite;
    }

    /// <summary>Sets every public Sprite and AudioClip field to a blank placeholder named after the field.</summary>
    static void Fill(Component component, int width, int height)
    {
        foreach (FieldInfo field in component.GetType().GetFields())
        {
            if (field.FieldType == typeof(Sprite)) field.SetValue(component, Blank(field.Name, width, height));
            if (field.FieldType == typeof(AudioClip)) field.SetValue(component, AudioClip.Create(field.Name, 44100, 1, 44100, false));
        }
    }
}
