/*
 * Pins down the rules the pet jobs depend on. Click-to-move ignores some input, walks are clamped
 * and idle walks and talk are suppressed. Saved periods and the season offset are caught up or
 * wrapped, ambient volumes fade and the view is letterboxed. Each test builds the scene, drives it
 * with clicks, touches, Step and Run, and checks the result.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// Rounding to three places lets fading volumes be compared exactly; sources 0, 1 and 2 are
    /// wind, bird and cricket, the order the mixes below use.
    /// </summary>
    static float Volume(int index) =>
        (float)Math.Round(UnityEngine.Object.FindAnyObjectByType<AmbientSoundManager>().GetComponents<AudioSource>()[index].volume, 3);

    [Fact]
    public void ClickToMoveIgnoresThePetTheFortuneUiAndALockButFollowsATouch()
    {
        Build();
        Clock.timeStepSeconds = 600f;
        UnityEngine.Object.FindAnyObjectByType<BunibuniFortuneMenu>().fortunePoint = null;

        // The pet tap, the fortune-UI tap and a ground click under the lock must all leave the pet
        // standing at x 0; only the unlocked touch, after one frame, starts a click walk.
        Click(PetPosition);
        ClickScreen(2000f, 970f);
        Motion.LockMovement();
        Click(new Vector3(-4f, -3f, 0f));
        Run(0.5f);
        Assert.False(Motion.IsMoving);
        Assert.Equal(0f, PetPosition.x);

        Motion.UnlockMovement();
        PlayerLoopHost.TouchBegin(Camera.main.WorldToScreenPoint(new Vector3(-4f, -3f, 0f)));
        PlayerLoopHost.Frame(1f / 30f);
        Assert.True(Motion.IsClickMoving);
    }

    [Fact]
    public void WalkToClampsAHighTargetToTheBackRowWithoutBackingOff()
    {
        Build();
        // A target at y 3 is clamped: the pet keeps x 2, stops on the back row at y -0.1 and does
        // not say the edge line.
        Click(new Vector3(2f, 3f, 0f));

        Assert.True(Until(() => PetSprite == "sitSprite" && !Motion.IsMoving, 8f));
        Assert.Equal(2f, PetPosition.x, 3);
        Assert.Equal(-0.1f, PetPosition.y, 3);
        Assert.NotEqual("怪しいﾜﾖｰ", Speech.text);
    }

    [Fact]
    public void IdleWalksSkipWhileLockedOrLyingDown()
    {
        Build();
        Clock.timeStepSeconds = 600f;
        Motion.LockMovement();
        // 19 s covers the window in which J4 sees an idle stroll start, so an unchanged x shows
        // the stroll was skipped.
        Run(19f);
        Assert.Equal(0f, PetPosition.x);

        Motion.UnlockMovement();
        Pet.GetComponent<BunibuniSleep>().TriggerGoronFromTap();
        Run(19f);
        Assert.Equal(0f, PetPosition.x);
    }

    [Fact]
    public void TappingAnswersLyingDownBeforeWalkingAndTellsClickFromRandomWalks()
    {
        Build();
        Clock.timeStepSeconds = 600f;
        Pet.GetComponent<BunibuniSleep>().TriggerGoronFromTap();
        Click(PetPosition);
        // Tap answers follow the pet's state: lying down, then idle walk, then click walk; 20.5 s
        // outlasts the lie-down before an idle walk is awaited.
        Assert.Contains(Speech.text, new[] { "ごろごろﾜﾖｰ", "まだ起きないﾜﾖｰ" });

        Run(20.5f);
        Assert.True(Until(() => Motion.IsMoving, 18f));
        Click(PetPosition);
        Assert.Contains(Speech.text, new[] { "おさんぽﾜﾖｰ", "ふらふらﾜﾖｰ" });

        Click(new Vector3(-6f, -3f, 0f));
        Run(0.5f);
        Click(PetPosition);
        Assert.Contains(Speech.text, new[] { "そっちに行くﾜﾖｰ", "てくてくﾜﾖｰ" });
    }

    [Fact]
    public void Night3IsSilentEvenWhenTheTalkIsUnlocked()
    {
        SavePeriod(TimeManager.TimeOfDay.Night3, 0f, 0);
        Build();
        Clock.timeStepSeconds = 600f;
        Pet.GetComponent<BunibuniTalk>().Unlock();
        Motion.UnlockMovement();
        // A 9 s walk outlasts the 8.1 s within which J6 hears chatter, yet Night3 must keep the
        // speech empty.
        Motion.WalkTo(0f, -3f);

        Run(9f);
        Assert.Equal("", Speech.text);
    }

    [Fact]
    public void StartupCatchUpAddsRemainderAndElapsedWrapsAfterNight3AndIgnoresAClockSetBack()
    {
        // Night3 with 5 s left and 16 s away wraps past Morning into Day. With -100, a clock set
        // back, startup and resume both keep Sunset, and 9.3 s of play still reach Night1.
        SavePeriod(TimeManager.TimeOfDay.Night3, 5f, 16);
        Build();
        Assert.Equal(TimeManager.TimeOfDay.Day, Clock.CurrentTime);
        Assert.True(Pet.GetComponent<SpriteRenderer>().enabled);

        PlayerLoopHost.Clear();
        SavePeriod(TimeManager.TimeOfDay.Sunset, 4f, -100);
        Build();
        Assert.Equal(TimeManager.TimeOfDay.Sunset, Clock.CurrentTime);
        PlayerLoopHost.SendApplicationPause(true);
        SavePeriod(TimeManager.TimeOfDay.Sunset, 4f, -100);
        PlayerLoopHost.SendApplicationPause(false);
        Assert.Equal(TimeManager.TimeOfDay.Sunset, Clock.CurrentTime);
        Run(6.2f + 3.1f);
        Assert.Equal(TimeManager.TimeOfDay.Night1, Clock.CurrentTime);
    }

    [Fact]
    public void TheFortuneIsRefusedAtNightAndAWalkHomeThatFellDueFollowsIt()
    {
        SavePeriod(TimeManager.TimeOfDay.Night1, 0f, 0);
        Build();
        Clock.timeStepSeconds = 600f;

        // The walk home that falls due at Night2 is held until the fortune ends and then runs;
        // once the pet is home, a touch on the same spot no longer locks.
        ClickScreen(2000f, 970f);
        Assert.True(BunibuniFortuneMenu.IsFortuneRoutineActive);
        Step();
        Assert.Equal(TimeManager.TimeOfDay.Night2, Clock.CurrentTime);
        Assert.NotEqual("そろそろ帰るﾜﾖｰ", Speech.text);

        Assert.True(Until(() => Speech.text == "そろそろ帰るﾜﾖｰ", 15f));
        Assert.False(BunibuniFortuneMenu.IsInteractionLocked);
        Assert.True(Until(() => !Pet.GetComponent<SpriteRenderer>().enabled, 20f));

        PlayerLoopHost.TouchBegin(new Vector2(2000f, 970f));
        PlayerLoopHost.Frame(1f / 30f);
        Assert.False(BunibuniFortuneMenu.IsInteractionLocked);
    }

    [Fact]
    public void SeasonOffsetWrapsWhenNegativeAndAnUnparsableOneCountsAsZero()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Worked: now + offset = -13650, 3.5 seasons of 3900 s below zero, which must wrap to
        // Autumn2; 'abc' then leaves plain now / 3900 % 8.
        PlayerPrefs.SetString("buni_seasonDebugOffsetSeconds", (-now - 3 * 3900 - 1950).ToString());
        Build();
        Assert.Equal(SeasonManager.Season.Autumn2, UnityEngine.Object.FindAnyObjectByType<SeasonManager>().CurrentSeason);

        PlayerLoopHost.Clear();
        PlayerPrefs.SetString("buni_seasonDebugOffsetSeconds", "abc");
        Build();
        var expected = (SeasonManager.Season)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 3900 % 8);
        Assert.Equal(expected, UnityEngine.Object.FindAnyObjectByType<SeasonManager>().CurrentSeason);
    }

    [Fact]
    public void AmbientMixIsImmediateAtStartThenFadesToEachPeriodsMix()
    {
        Build();
        // The start mix is set without fading at build; after that, each Step plus 0.5 s settles
        // the next period's mix, through seven periods.
        Assert.Equal(new[] { 0.2f, 0.1f, 0f }, new[] { Volume(0), Volume(1), Volume(2) });

        var manager = UnityEngine.Object.FindAnyObjectByType<AmbientSoundManager>();
        float[][] mixes =
        {
            new[] { manager.dayWindVolume, manager.dayBirdVolume, 0f },
            new[] { manager.eveningWindVolume, 0f, 0f },
            new[] { manager.eveningWindVolume, 0f, 0f },
            new[] { manager.nightWindVolume, 0f, manager.nightCricketVolume },
            new[] { manager.nightWindVolume, 0f, manager.nightCricketVolume },
            new[] { manager.nightWindVolume, 0f, manager.nightCricketVolume },
            new[] { manager.morningWindVolume, manager.morningBirdVolume, 0f },
        };
        foreach (float[] mix in mixes)
        {
            Step();
            Run(0.5f);
            Assert.Equal(mix, new[] { Volume(0), Volume(1), Volume(2) });
        }
    }

    [Fact]
    public void ATallerScreenGetsBarsAboveAndBelowAndTheSkyScalesToCover()
    {
        // Worked: 1920 / 1080 is narrower than 2:1, so the viewport keeps full width and about
        // 0.889 of the height, centred at y ≈ 0.056. The 1000 px sprite at 100 px per unit is 10
        // units, so a scale x of 2 is needed to cover the width.
        Screen.SetResolution(1920, 1080, true);
        ExampleScene.Build();
        var sky = GameObject.Find("Sky").GetComponent<SpriteRenderer>();
        sky.sprite = Sprite.Create(new Texture2D(1000, 1000), new Rect(0f, 0f, 1000f, 1000f), new Vector2(0.5f, 0.5f), 100f);
        Run(0.1f);

        Rect rect = Camera.main.rect;
        Assert.Equal(0f, rect.x);
        Assert.Equal(1920f / 1080f / 2f, rect.height, 4);
        Assert.Equal((1f - rect.height) / 2f, rect.y, 4);
        Assert.Equal(2f, sky.transform.localScale.x, 4);
    }
}
