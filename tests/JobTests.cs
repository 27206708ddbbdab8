/*
 * Runs each pet job end to end on the built scene. A test builds it, feeds world-space clicks,
 * screen taps or saved period state, and advances simulated time with Run, Until and Step. It then
 * checks the pet's position, sprite name, scale and speech text. Until is always wrapped in
 * Assert.True, so its second argument is the time within which a behaviour must happen.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, through the scene that the start builds.</summary>
public class JobTests : SceneTest
{
    /// <summary>
    /// Walking sprites cycle through these names, so a check at an arbitrary moment of a walk only
    /// needs the current sprite to be one of them.
    /// </summary>
    static readonly string[] WalkFrames = { "rightWalk1", "rightSprite", "rightWalk2" };

    [Fact]
    public void J1_ClickOnTheGroundWalksThereGrowingNearerTheBottomThenSits()
    {
        Build();
        float farScale = Pet.transform.localScale.y;

        // The start scale is read before the click, so arriving at this low target within 8 s must
        // leave the pet drawn larger than where it began.
        Click(new Vector3(3f, -3f, 0f));
        Run(0.5f);
        Assert.Contains(PetSprite, WalkFrames);

        Assert.True(Until(() => PetSprite == "sitSprite", 8f));
        Assert.Equal(3f, PetPosition.x, 2);
        Assert.Equal(-3f, PetPosition.y, 2);
        Assert.True(Pet.transform.localScale.y > farScale);
    }

    [Fact]
    public void J2_WalkingIntoTheEdgeBacksOffAndSits()
    {
        Build();
        // A target at x 9.9 ends in the 怪しいﾜﾖｰ line and a back-off that leaves the pet sitting
        // between x 8 and 8.5.
        Click(new Vector3(9.9f, -2f, 0f));

        Assert.True(Until(() => Speech.text == "怪しいﾜﾖｰ", 15f));
        Assert.True(Motion.IsBouncingBack);
        Assert.True(Until(() => PetSprite == "sitSprite", 3f));
        Assert.False(Motion.IsBouncingBack);
        Assert.InRange(PetPosition.x, 8f, 8.5f);

        // A new tap or a lock ends the back-off at once: nothing else moves the pet meanwhile.
        Click(new Vector3(9.9f, -2f, 0f));
        Assert.True(Until(() => Motion.IsBouncingBack, 5f));
        // No frame runs between this click and the check, so a new tap has to end the back-off
        // inside its own handling; the pet then walks to x 3 instead.
        Click(new Vector3(3f, -2f, 0f));
        Assert.False(Motion.IsBouncingBack);
        Assert.True(Until(() => PetSprite == "sitSprite", 10f));
        Assert.Equal(3f, PetPosition.x, 2);

        Click(new Vector3(9.9f, -2f, 0f));
        Assert.True(Until(() => Motion.IsBouncingBack, 12f));
        float x = PetPosition.x;
        Motion.LockMovement();
        Run(0.5f);
        Assert.Equal(x, PetPosition.x);
    }

    [Fact]
    public void J3_TappingThePetBouncesItAndItSaysALineOfItsState()
    {
        Build();
        Vector3 scale = Pet.transform.localScale;

        Click(PetPosition);
        // The tap stretches the height by 8% at once, and Run(0.2f) shows the squash is over
        // within 0.2 s.
        Assert.Equal(scale.y * 1.08f, Pet.transform.localScale.y, 4);
        Assert.Contains(Speech.text, new[] { "こんにちはﾜﾖｰ", "ぶにぶにﾜﾖｰ", "なでてﾜﾖｰ", "いい朝ﾜﾖｰ", "春ﾜﾖｰ", "暑いﾜﾖｰ", "落ち葉ﾜﾖｰ", "寒いﾜﾖｰ", "雪ﾜﾖｰ" });
        Run(0.2f);
        Assert.Equal(scale.y, Pet.transform.localScale.y, 4);
    }

    [Fact]
    public void J4_IdleBreathesAndStrollsAboutTwoUnitsAlongItsRow()
    {
        Build();
        // Raising timeStepSeconds is meant to hold the period through the waits below; J8 shows
        // that 10 s of plain time otherwise moves Day to Evening.
        Clock.timeStepSeconds = 600f;
        Vector3 start = PetPosition;
        float rest = Pet.transform.localScale.y;

        Run(2.5f);
        Assert.True(Pet.transform.localScale.y > rest);

        // The idle stroll must start within 17 s and end within 4 s more, covering exactly 2 units
        // of x in either direction while y stays put.
        Assert.True(Until(() => Motion.IsMoving, 17f));
        Assert.True(Until(() => !Motion.IsMoving, 4f));
        Assert.Equal(2f, Math.Abs(PetPosition.x - start.x), 2);
        Assert.Equal(start.y, PetPosition.y, 3);
    }

    [Fact]
    public void J5_ItLiesDownForTwentySecondsUntilMovementIsLocked()
    {
        Build();
        Clock.timeStepSeconds = 600f;
        var sleep = Pet.GetComponent<BunibuniSleep>();
        // A chance of 100 makes the lie-down certain at the next roll, which the 61 s wait must
        // reach.
        sleep.goronChance = 100;

        Assert.True(Until(() => sleep.IsGoron, 61f));
        Assert.Equal("goronSprite", PetSprite);
        Assert.Equal("ごろんﾜﾖｰ……", Speech.text);
        // Still lying at 19.5 s and up at 20.1 s brackets the 20 s length of a lie-down.
        Run(19.5f);
        Assert.True(sleep.IsGoron);
        Run(0.6f);
        Assert.False(sleep.IsGoron);
        Assert.Equal("sitSprite", PetSprite);

        Assert.True(Until(() => sleep.IsGoron, 61f));
        Motion.LockMovement();
        Assert.False(sleep.IsGoron);
        Assert.Equal("sitSprite", PetSprite);

        // A cancelled lie-down, from the timer or a tap, does not end a later one early.
        Run(5f);
        // Trace from here: a tap lie-down starts at t = 5, the lock cancels it at t = 10, a second
        // one starts at t = 15, and at t = 31 it must still hold. A leftover 20 s timer from
        // either cancelled lie-down would have ended it by t = 25.
        Motion.UnlockMovement();
        sleep.TriggerGoronFromTap();
        Run(5f);
        Motion.LockMovement();
        Motion.UnlockMovement();
        Run(5f);
        sleep.TriggerGoronFromTap();
        Run(16f);
        Assert.True(sleep.IsGoron);
        Assert.Equal("goronSprite", PetSprite);
    }

    [Fact]
    public void J6_ItChattersWhileWalking()
    {
        Build();
        Click(new Vector3(-8f, -1f, 0f));

        Assert.True(Until(() => Speech.text != "", 8.1f));
        Assert.Contains(Speech.text, new[] { "そっちに行くﾜﾖｰ", "てくてくﾜﾖｰ" });
    }

    [Fact]
    public void J8_TheDayStepsEachPeriodCrossFadingSkyAndLight()
    {
        Build();
        var light = UnityEngine.Object.FindAnyObjectByType<Light2D>();
        var sky = GameObject.Find("Sky").GetComponent<SpriteRenderer>();

        Step();
        Assert.Equal(TimeManager.TimeOfDay.Day, Clock.CurrentTime);
        Assert.Equal("skyDay", sky.sprite.name);
        Assert.Equal(Clock.dayIntensity, light.intensity);

        Run(10f);
        Assert.Equal(TimeManager.TimeOfDay.Evening, Clock.CurrentTime);
        Assert.Equal(Clock.eveningColor, light.color);
        Assert.Equal(Color.black, Speech.color);

        Step();
        Step();
        Assert.Equal(TimeManager.TimeOfDay.Night1, Clock.CurrentTime);
        Assert.Equal(Color.white, Speech.color);
    }

    [Fact]
    public void J9_AtNight2ItWalksHomeAndAtMorningWakesAtTheDoor()
    {
        // Saving Night1 with nothing left and nothing elapsed makes the scene open at Night1, so
        // the first Step gives Night2.
        SavePeriod(TimeManager.TimeOfDay.Night1, 0f, 0);
        Build();
        Clock.timeStepSeconds = 600f;
        Vector3 door = GameObject.Find("HouseEntrance").transform.position;

        Step();
        Assert.Equal("そろそろ帰るﾜﾖｰ", Speech.text);
        Assert.True(Until(() => !Pet.GetComponent<SpriteRenderer>().enabled, 20f));
        Assert.Equal(door.x, PetPosition.x, 2);
        Assert.NotNull(GameObject.Find("HouseLight"));

        // Night3 removes the glow and Morning brings the pet back, visible at the same door x,
        // with its greeting.
        Step();
        Assert.Null(GameObject.Find("HouseLightglow"));
        Step();
        Assert.True(Pet.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(door.x, PetPosition.x, 2);
        Assert.Equal("おはようﾜﾖｰ", Speech.text);
    }

    [Fact]
    public void J10_PeriodsThatPassedWhileAwayAreAppliedOnce()
    {
        // Here 5 s left in Day plus 25 s away carry through Evening and Sunset, so the scene opens
        // at Night1.
        SavePeriod(TimeManager.TimeOfDay.Day, 5f, 25);
        Build();
        Assert.Equal(TimeManager.TimeOfDay.Night1, Clock.CurrentTime);

        // The stored values are rewritten as 10 s away before the resume and 20 s before the focus
        // return; ending at Night2 shows that only one catch-up was applied.
        PlayerLoopHost.SendApplicationPause(true);
        PlayerLoopHost.SendApplicationFocus(false);
        SavePeriod(TimeManager.TimeOfDay.Night1, 0f, 10);
        PlayerLoopHost.SendApplicationPause(false);
        SavePeriod(TimeManager.TimeOfDay.Night1, 0f, 20);
        PlayerLoopHost.SendApplicationFocus(true);
        Assert.Equal(TimeManager.TimeOfDay.Night2, Clock.CurrentTime);
        Assert.False(Pet.GetComponent<SpriteRenderer>().enabled);

        Run(3f);
        // Quitting must overwrite these just-written values with the live state, so the saved
        // index stays Night2.
        SavePeriod(TimeManager.TimeOfDay.Night1, 0f, 20);
        PlayerLoopHost.SendApplicationQuit();
        Assert.Equal((int)TimeManager.TimeOfDay.Night2, PlayerPrefs.GetInt("buni_timeIdx"));
        Assert.InRange(PlayerPrefs.GetFloat("buni_timeRem"), 2.9f, 4.1f);
    }

    [Fact]
    public void J11_TheSeasonComesFromTheClockPlusTheSavedOffset()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Worked: now + offset = now - now % 31200 + 29250, which is whole 31200 s cycles plus
        // 29250; 29250 / 3900 = 7.5 gives index 7, mid-season, so a passing second cannot cross a
        // boundary.
        long offset = 7 * 3900 + 1950 - now % 31200;
        PlayerPrefs.SetString("buni_seasonDebugOffsetSeconds", offset.ToString());
        Build();

        Assert.Equal(SeasonManager.Season.Snow, UnityEngine.Object.FindAnyObjectByType<SeasonManager>().CurrentSeason);
        Assert.Equal("grassSnow", GameObject.Find("grass_0").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("roadSnow", GameObject.Find("road").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("pavementSnow", GameObject.Find("pavement").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("fieldSnow", GameObject.Find("field").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void J12_AmbientLoopsFadeToEachPeriodsMix()
    {
        Build();
        var sources = UnityEngine.Object.FindAnyObjectByType<AmbientSoundManager>().GetComponents<AudioSource>();
        Assert.All(sources, source => Assert.True(source.isPlaying && source.loop));

        Step();
        Step();
        Step();
        Step();
        Run(2f);
        Assert.Equal(TimeManager.TimeOfDay.Night1, Clock.CurrentTime);
        // Index 0, 1 and 2 are the wind, bird and cricket loops, as the mixes in RuleTests show,
        // so at Night1 the birds fall silent after a 2 s fade.
        Assert.Equal(new[] { 0.12f, 0f, 0.12f }, sources.Select(source => (float)Math.Round(source.volume, 3)));
    }

    [Fact]
    public void J13_TheViewKeepsTwoToOneWithBarsTheSkyCoversItAndLandscapeIsKept()
    {
        Screen.SetResolution(2400, 1080, true);
        Build();

        Rect rect = Camera.main.rect;
        // Worked: 2400 x 1080 is wider than 2:1, so the viewport keeps 0.9 of the width, 2160 by
        // 1080 px, with a 120 px black bar (x = 0.05) on each side.
        Assert.Equal(0.05f, rect.x, 4);
        Assert.Equal(0.9f, rect.width, 4);
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        Assert.Equal(2f, Camera.main.aspect, 4);
        Bounds sky = GameObject.Find("Sky").GetComponent<SpriteRenderer>().bounds;
        Assert.True(sky.size.x >= 20f - 1e-4f && sky.size.y >= 10f - 1e-4f);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void J14_TheFortuneUiSendsThePetToTellAFortuneAndBack()
    {
        Build();
        Clock.timeStepSeconds = 600f;
        Vector3 start = PetPosition;
        Vector3 spot = GameObject.Find("FortunePoint").transform.position;

        // Screen point (2000, 970) is the fortune UI; while it holds the lock, a ground click and
        // a tap on the pet must both leave the speech empty.
        ClickScreen(2000f, 970f);
        Assert.True(BunibuniFortuneMenu.IsInteractionLocked);
        Click(new Vector3(3f, -3f, 0f));
        Click(PetPosition);
        Assert.Equal("", Speech.text);

        Assert.True(Until(() => Speech.text != "", 10f));
        Assert.Contains(Speech.text, UnityEngine.Object.FindAnyObjectByType<BunibuniFortuneMenu>().fortuneMessages);
        // The fortune is spoken at FortunePoint with the bubble raised to y 300; within 15 s the
        // pet returns to its start and releases both locks.
        Assert.Equal(300f, Speech.rectTransform.anchoredPosition.y);
        Assert.Equal(spot.x, PetPosition.x, 3);
        Assert.Equal("sitSprite", PetSprite);

        Assert.True(Until(() => !BunibuniFortuneMenu.IsInteractionLocked, 15f));
        Assert.Equal(start.x, PetPosition.x, 3);
        Assert.Equal(start.y, PetPosition.y, 3);
        Assert.False(Motion.IsLocked);
    }
}
