using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The stand-ins keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scenes as the example does, with its typed commands.
public class GameTests
{
    /// <summary>
    /// Console output is captured for the whole test, so Printed counts every matching line printed
    /// since the constructor ran.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test. Clearing PlayerPrefs and quit here undoes earlier
    /// tests, such as Exit setting quit or a win raising UnlockLevel.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Engine.quit = false;
        Console.SetOut(output);
        Scenes.Register();
    }

    /// <summary>
    /// The one frame after Load runs Awake, Start and a first Update. The scene's setup is
    /// therefore done when the test reads it.
    /// </summary>
    static void Open(string scene)
    {
        Engine.Load(scene);
        Engine.Frame();
    }

    /// <summary>
    /// Any reply, such as Usage or "no button X on screen", fails the test. A mistyped command or a
    /// hidden button therefore fails at once.
    /// </summary>
    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Equal("", Scenes.Command(command));
        }
    }

    /// <summary>
    /// The condition is checked before each frame, up to 900 frames, which is 15 s at 60 frames a
    /// second. The final Assert fails if it never held.
    /// </summary>
    static void WaitFor(Func<bool> done)
    {
        for (int frame = 0; frame < 60 * 15 && !done(); frame++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    // How many times a stand-in printed the line.
    int Printed(string line) => Regex.Matches(output.ToString(), Regex.Escape(line)).Count;

    /// <summary>
    /// Only buttons in the active hierarchy count, so a button under a hidden panel is not shown.
    /// </summary>
    static bool Shown(string button) => Object.FindObjectsOfType<Button>().Any(b => b.name == button);

    /// <summary>
    /// The Level key picks the level index. "wait 2" gives the intro panel time to appear, and
    /// pressing Start then begins play.
    /// </summary>
    static GameManager StartLevel(int level)
    {
        PlayerPrefs.SetInt("Level", level);
        Open("Level");
        Play("wait 2", "press Start");
        return GameManager.instance;
    }

    [Fact]
    public void MainMenuAsksForAdsAndPlayLoadsLevelSelection()
    {
        Open("MainMenu");
        Assert.Equal(1, Printed("a banner is asked for"));
        Assert.Equal(1, Printed("an interstitial is asked for"));
        Assert.Equal(1, Printed("a video ad shows"));
        Play("press Play", "wait 0.5");
        // The only active slider is the menu's loading bar. Half a second after Play, it must be
        // partway between 0.3 and 2.9 of its 3.
        Assert.InRange(Object.FindObjectsOfType<Slider>().Single().value, 0.3f, 2.9f);
        WaitFor(() => Application.loadedLevelName == "LevelSelection");
    }

    [Fact]
    public void ShareMoreAndPrivacyOpenTheirOwnLinks()
    {
        Open("MainMenu");
        LevelSelection menu = Object.FindObjectsOfType<LevelSelection>().Single();
        Play("press Share");
        Assert.Equal(menu.shareLink, Application.openedURL);
        Play("press More");
        Assert.Equal(menu.moreLink, Application.openedURL);
        Play("press privacy");
        Assert.Equal(menu.privacylink, Application.openedURL);
    }

    [Fact]
    public void ExitAsksFirstThenQuits()
    {
        Open("MainMenu");
        // No must hide the pExit panel, so Yes is gone and quit stays false. Only Yes sets quit.
        Play("press Exit", "press No");
        Assert.False(Shown("Yes"));
        Assert.False(Engine.quit);
        Play("press Exit", "press Yes");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void SoundButtonsSwitchKeepTheChoiceAndMuteTheMenu()
    {
        Open("MainMenu");
        AudioSource audio = Object.FindObjectsOfType<AudioSource>().Single();
        // With no Sound key stored, the menu starts muted. Pressing soundOff stores 1, unmutes at
        // volume 1 and hides soundOff.
        Assert.True(audio.mute);
        Play("press soundOff");
        Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
        Assert.False(audio.mute);
        Assert.Equal(1, audio.volume);
        Assert.False(Shown("soundOff"));
        // Reloading the menu keeps PlayerPrefs, so this half starts from the stored 1 with soundOn
        // shown. Pressing it mutes the new menu's audio and brings soundOff back.
        Open("MainMenu");
        Play("press soundOn");
        Assert.True(Object.FindObjectsOfType<AudioSource>().Single().mute);
        Assert.True(Shown("soundOff"));
    }

    [Fact]
    public void EachDragMovesTheScrollbarByAFifth()
    {
        Open("MainMenu");
        Play("drag", "drag");
        // Two drags of a fifth each give 0.4, compared to 4 decimal places.
        Assert.Equal(0.4f, Object.FindObjectsOfType<Scrollbar>().Single().value, 4);
    }

    [Fact]
    public void CardsUpToUnlockLevelPlusOneCanBePressed()
    {
        PlayerPrefs.SetInt("UnlockLevel", 2);
        Open("LevelSelection");
        // With UnlockLevel 2, cards 1 to 3 are interactable and 4 to 6 are locked. Press skips
        // locked buttons, which gives the reply checked next.
        Assert.Contains("buttons: 1, 2, 3, 4 (locked), 5 (locked), 6 (locked),", Scenes.Screen());
        Assert.Equal("no button 4 on screen\n", Scenes.Command("press 4"));
    }

    [Fact]
    public void ArrowsSlideOneCardAtATime()
    {
        Open("LevelSelection");
        Play("wait 1");
        Assert.Contains("centre: card 1", Scenes.Screen());
        Assert.False(Shown("Left"));
        // The second Right comes 0.2 s into the first slide, yet after 1.5 s card 2 is centred. So
        // a press during a slide does not move a further card.
        Play("press Right", "wait 0.2", "press Right", "wait 1.5");
        Assert.Contains("centre: card 2", Scenes.Screen());
        Play("press Left", "wait 1.5");
        Assert.Contains("centre: card 1", Scenes.Screen());
        Assert.False(Shown("Left"));
        // Five more Right presses, 0.6 s apart, carry the row from card 1 to card 6. There the
        // Right arrow is hidden, as Left was at card 1.
        for (int card = 2; card <= 6; card++)
        {
            Play("press Right", "wait 0.6");
        }
        Play("wait 1");
        Assert.Contains("centre: card 6", Scenes.Screen());
        Assert.False(Shown("Right"));
    }

    [Fact]
    public void UnlockedCardOpensItsLevelAndBackReturnsToMainMenu()
    {
        PlayerPrefs.SetInt("UnlockLevel", 1);
        Open("LevelSelection");
        // Card 2 stores Level 1, the level's 0-based index, and shows one interstitial along with
        // the loading bar.
        Play("press 2");
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.Equal(1, Printed("an interstitial shows"));
        Assert.Contains("LoadingBar", Scenes.Screen());
        // Back pressed during that load does not stop it. After 1 s the scene is still
        // LevelSelection, and Level then loads with lvlIndex 1.
        Play("press Back", "wait 1");
        Assert.Equal("LevelSelection", Application.loadedLevelName);
        WaitFor(() => Application.loadedLevelName == "Level");
        Play("wait 0.1");
        Assert.Equal(1, GameManager.instance.lvlIndex);

        Open("LevelSelection");
        // Back with no card pressed returns to MainMenu.
        Play("press Back");
        WaitFor(() => Application.loadedLevelName == "MainMenu");
    }

    /// <summary>
    /// Each row gives the level index, the active parts named in the order of the parts array, the
    /// star and bottle texts, and the instruction text.
    /// </summary>
    [Theory]
    [InlineData(0, "Run Jump LookPad WalkStick StarBox", "0/5 0/10", "Collect At least 5  stars in 90s by Jumping over hurdles.")]
    [InlineData(1, "Run Jump Crawl LookPad WalkStick StarBox", "0/5 0/10", "Collect At least 5  stars in 90s by Crawling And Jumping.")]
    [InlineData(2, "Fire LookPad BottleBox", "0/3 0/5", "Shoot At least 5  Bottles in 270 s.")]
    [InlineData(3, "Run Jump LookPad WalkStick Radar StarBox", "0/10 0/5",
        "Collect At least 10  stars in 240s. Be Aware From Mines. Find Bag of Apples to reduce hunger and thirst.")]
    [InlineData(4, "Fire Run Jump Crouch Crawl Climb Pickup LookPad WalkStick Radar StarBox BottleBox", "0/10 0/10",
        "Collect At least 10  stars in 240s. Be Aware From Mines. Get Apples from trees to reduce hunger and thirst.")]
    [InlineData(5, "Fire Run Jump Crouch Crawl Climb Pickup LookPad WalkStick Radar StarBox BottleBox", "0/10 0/10",
        "Survive Yourself Till 180seconds. Be Aware From Mines. Pick First Aid Bag to increase your health.")]
    public void EachLevelIsSetUpAsItsIndexSays(int level, string shown, string goals, string instruction)
    {
        PlayerPrefs.SetInt("Level", level);
        Open("Level");
        GameManager gm = GameManager.instance;
        Component[] parts = { gm.btnFire, gm.btnRun, gm.btnJump, gm.btnCrouch, gm.btnCrawl, gm.btnClimb, gm.btnPickup, gm.lookPad, gm.jsWalk,
            gm.radar, gm.starText.transform.parent, gm.bottleText.transform.parent };
        Assert.Equal(shown, string.Join(" ", parts.Where(p => p.gameObject.activeSelf).Select(p => p.name)));
        Assert.Equal(goals, gm.starText.text + " " + gm.bottleText.text);
        Assert.Equal(instruction, gm.insText.text);
        // Only Open's single frame has run, so one deltaTime has come off totalTime.
        Assert.Equal(gm.totalTime - Time.deltaTime, gm.timeLeft, 3);
        // Exactly one player and one level object stay active, the ones at the level's index. The
        // chosen fpsPlayer is that same player.
        Assert.Equal(new[] { gm.players[level] }, gm.players.Where(p => p.activeSelf));
        Assert.Equal(new[] { gm.levels[level] }, gm.levels.Where(l => l.activeSelf));
        Assert.Same(gm.players[level], gm.fpsPlayer.gameObject);
    }

    [Fact]
    public void IntroShowsAfterTwoSecondsAndStartBeginsPlay()
    {
        Open("Level");
        GameManager gm = GameManager.instance;
        // The intro panel 4 is still hidden at 1.9 s and shown at 2 s.
        Play("wait 1.9");
        Assert.False(gm.panels[4].activeSelf);
        Play("wait 0.1", "hurt 50");
        Assert.True(gm.panels[4].activeSelf);
        Assert.False(gm.panels[3].activeSelf);
        // The damage from hurt 50 and these hunger and thirst values are set before Start. After
        // Start they read 100, 0 and 0, and one frame has come off the 90 s limit.
        gm.fpsPlayer.hungerPoints = 20;
        gm.fpsPlayer.thirstPoints = 30;
        Play("press Start");
        Assert.False(gm.panels[4].activeSelf);
        Assert.True(gm.panels[3].activeSelf);
        Assert.Equal(new[] { 100f, 0, 0 }, new[] { gm.fpsPlayer.hitPoints, gm.fpsPlayer.hungerPoints, gm.fpsPlayer.thirstPoints });
        Assert.Equal(90 - Time.deltaTime, gm.timeLeft, 3);
    }

    [Fact]
    public void OverlayCountsDownAndCountsTheGoals()
    {
        GameManager gm = StartLevel(0);
        Play("wait 4.5", "star", "star");
        // About 90 less 4.5 s, plus a few frames, leaves roughly 85.4 s, shown as 01:25. Two stars
        // out of 5 read 2/5.
        Assert.Equal("01:25", gm.timeText.text);
        Assert.Equal("2/5", gm.starText.text);
    }

    [Fact]
    public void EnoughStarsCompleteTheLevelOnce()
    {
        GameManager gm = StartLevel(0);
        // Five stars meet level 0's goal. After 1.1 s the fade, the video ad and panel 1 have each
        // happened exactly once, and UnlockLevel rose from 0 to 1.
        Play("star", "star", "star", "star", "star", "wait 1.1");
        Assert.Equal(1, Printed("the screen fades to RGBA(0, 0, 0, 1) over 1 s"));
        Assert.Equal(1, Printed("a video ad shows"));
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockLevel"));
        Assert.True(gm.panels[1].activeSelf);
        Assert.False(gm.healthLowWarninigsnd.activeSelf);
    }

    [Fact]
    public void ShotBottlesBreakAreCountedAndAnotherComesOnView()
    {
        GameManager gm = StartLevel(2);
        // Level index 2 starts with a single bottle active.
        Assert.Single(gm.bottles, b => b.activeSelf);
        for (int shot = 1; shot <= 5; shot++)
        {
            WaitFor(() => GameObject.FindGameObjectWithTag("Glass"));
            GameObject bottle = GameObject.FindGameObjectWithTag("Glass");
            Play("press Fire", "wait 0.1");
            // A destroyed object compares equal to null through UnityEngine.Object's ==, so this
            // checks the shot bottle is gone.
            Assert.True(bottle == null);
            Assert.Equal(shot + "/5", gm.bottleText.text);
        }
        Play("wait 1");
        Assert.True(gm.panels[1].activeSelf);
    }

    [Fact]
    public void TimeUpOrLowHealthEndsTheGameWithOneAd()
    {
        GameManager gm = StartLevel(0);
        // 91.5 s is past the 90 s limit, so the timer reads Time Up! and the game-over panel 2
        // shows with one ad.
        Play("wait 91.5");
        Assert.Equal("Time Up!", gm.timeText.text);
        Assert.True(gm.panels[2].activeSelf);
        Assert.False(gm.healthLowWarninigsnd.activeSelf);
        Assert.Equal(1, Printed("a video ad shows"));

        gm = StartLevel(0);
        // Output accumulates over both halves, so the second game over makes the ad count 2.
        // Eleven hit points left keep the game going, and ten end it.
        Play("hurt 89", "wait 1.5");
        Assert.False(gm.panels[2].activeSelf);
        Play("hurt 1", "wait 1.5");
        Assert.True(gm.panels[2].activeSelf);
        Assert.Equal(2, Printed("a video ad shows"));
    }

    [Fact]
    public void PauseShowsItsPanelAndAnAdStopsTheClockAndResumeReturns()
    {
        GameManager gm = StartLevel(0);
        Play("press Pause");
        float left = gm.timeLeft;
        // While paused, 3 s of frames leave timeLeft exactly unchanged.
        Play("wait 3");
        Assert.Equal(left, gm.timeLeft);
        Assert.True(gm.panels[0].activeSelf);
        Assert.Equal(1, Printed("a video ad shows"));
        Play("press Resume", "wait 1");
        Assert.False(gm.panels[0].activeSelf);
        Assert.True(gm.panels[3].activeSelf);
        // After Resume, 1 s of frames takes between 1 and 1.1 s off the clock.
        Assert.InRange(gm.timeLeft, left - 1.1f, left - 1);
    }

    // Completes the level and presses Next; returns the level that Next loaded.
    static int Next(int level)
    {
        GameManager gm = StartLevel(level);
        // As many stars as totalStars finish the level. The 1.1 s wait lets panel 1 with Next
        // appear before Next is pressed.
        Play(Enumerable.Repeat("star", gm.totalStars).Concat(new[] { "wait 1.1", "press Next" }).ToArray());
        // The loaded scene creates a new GameManager, so a change of instance marks the new level.
        WaitFor(() => GameManager.instance != gm);
        return GameManager.instance.lvlIndex;
    }

    [Fact]
    public void RestartMainMenuAndNextLoadTheirScenes()
    {
        // A second press while the bar fills would start a second load that races the first.
        for (int run = 0; run < 3; run++)
        {
            GameManager gm = StartLevel(3);
            // Pause, then Restart and MainMenu pressed in the same pause, still reload level index
            // 3. After 2 s the bar is partway filled.
            Play("press Pause", "press Restart", "press MainMenu", "wait 2");
            Assert.InRange(gm.LoadingSlider.value, 0.1f, 2.9f);
            WaitFor(() => GameManager.instance != gm);
            Assert.Equal(3, GameManager.instance.lvlIndex);
        }
        Assert.Equal(1, Next(0));

        // Next from level index 5 must load an index from 1 to 4, checked over ten runs.
        for (int run = 0; run < 10; run++)
        {
            Assert.InRange(Next(5), 1, 4);
        }

        StartLevel(0);
        Play("press Pause", "press MainMenu");
        WaitFor(() => Application.loadedLevelName == "MainMenu");
    }

    [Fact]
    public void NoOnGameOverKillsThePlayerAndLeavesTheClockRunning()
    {
        GameManager gm = StartLevel(0);
        // hurt 95 leaves 5 hit points and ends the game. No then sets hit points to 0, and the
        // clock keeps falling, about 2 s over 2 s of frames.
        Play("hurt 95", "wait 1.1", "press No");
        float left = gm.timeLeft;
        Play("wait 2");
        Assert.Equal(0, gm.fpsPlayer.hitPoints);
        Assert.InRange(gm.timeLeft, left - 2.1f, left - 1.9f);
        Assert.True(gm.panels[2].activeSelf);
    }

    [Fact]
    public void YesAfterTimeUpPlaysTheVideoAndGivesTwentySeconds()
    {
        GameManager gm = StartLevel(0);
        // The stub video reports Finished as soon as it shows. After 1.5 s the clock reads 00:18,
        // and panel 2 is gone.
        Play("wait 91.5", "press Yes");
        Assert.Equal(1, Printed("the rewardedVideo video shows"));
        Assert.True(gm.panels[3].activeSelf);
        Play("wait 1.5");
        Assert.Equal("00:18", gm.timeText.text);
        Assert.False(gm.panels[2].activeSelf);
    }

    [Fact]
    public void YesAfterLowHealthPlaysTheVideoAndRestoresThePlayer()
    {
        GameManager gm = StartLevel(0);
        gm.fpsPlayer.hungerPoints = 90;
        gm.fpsPlayer.thirstPoints = 50;
        // Before Yes the player has 5 hit points, hunger 90 and thirst 50. After the video they
        // read 40, 70 and 50.
        Play("hurt 95", "wait 1.5", "press Yes");
        Assert.Equal(1, Printed("the rewardedVideo video shows"));
        Play("wait 1.5");
        Assert.Equal(new[] { 40f, 70, 50 }, new[] { gm.fpsPlayer.hitPoints, gm.fpsPlayer.hungerPoints, gm.fpsPlayer.thirstPoints });
        Assert.True(gm.panels[3].activeSelf);
        Assert.False(gm.panels[2].activeSelf);
    }

    [Fact]
    public void MineBeepsLouderAsThePlayerComesNear()
    {
        // Level index 3 has one mine at world z 30.
        StartLevel(3);
        AudioSource beep = Object.FindObjectsOfType<MineBeepBehavior>().Single().GetComponent<AudioSource>();
        // The mine is 30 units away at the start, then 14, 24 and 25 after the walks. Those
        // distances give volumes 0, 1, 0.25 and 0.
        Assert.Equal(0, beep.volume);
        Play("walk 0 0 16");
        Assert.Equal(1, beep.volume);
        Play("walk 0 0 6");
        Assert.Equal(0.25f, beep.volume);
        Play("walk 0 0 5");
        Assert.Equal(0, beep.volume);
    }

    [Fact]
    public void ReplayingAnOlderLevelUnlocksNothingAndAWinBlocksGameOver()
    {
        PlayerPrefs.SetInt("UnlockLevel", 3);
        GameManager gm = StartLevel(1);
        // UnlockLevel stays at 3 after winning level index 1. The damage after the win does not
        // bring up game over.
        Play("star", "star", "star", "star", "star", "hurt 95", "wait 1.5");
        Assert.Equal(3, PlayerPrefs.GetInt("UnlockLevel"));
        Assert.True(gm.panels[1].activeSelf);
        Assert.False(gm.panels[2].activeSelf);
    }

    [Fact]
    public void EveryLevelDoneLeavesEveryCardOpen()
    {
        PlayerPrefs.SetInt("UnlockLevel", 6);
        Open("LevelSelection");
        Play("press Right", "wait 1.5");
        // With UnlockLevel 6 every button is interactable. One Right press centres card 2.
        Assert.All(Object.FindObjectsOfType<Button>(), b => Assert.True(b.interactable));
        Assert.Contains("centre: card 2", Scenes.Screen());
    }
}
