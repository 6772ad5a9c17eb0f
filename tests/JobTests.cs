/*
 * Integration tests for the game: most tests call Start, which restarts the engine with optional
 * saved prefs, then drive the game with Host commands such as drag, wait, hit, land, press, jump
 * and key. Each test then checks the screen text from Show, the captured log, live scene objects,
 * or static singletons such as ScoreController.Instance and PersistenceEngine.Instance. Because
 * that state is static, the order of commands within a test matters, and the suite runs tests one
 * at a time. J22 restarts the engine itself to pick a screen size, J23 needs no scene, and J20
 * sets private fields by reflection.
 */
using System;
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, through the scene that the example builds.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Read through the current Host each time, so it follows the new Host that J18 creates.
    /// </summary>
    private GameObject Ball => Host.Scene.Ball;
    private Rigidbody Body => Ball.GetComponent<Rigidbody>();

    /// <summary>The positions of the pillars under the parent, each checked to stand on the slope.</summary>
    private static System.Collections.Generic.List<Vector3> PillarsOnTheSlope(GameObject parent)
    {
        var pillars = Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).position).ToList();
        // The allowed height band falls with depth, so a pillar fits only on the slope; at z = 10,
        // y must lie between -16.3 and -5.2.
        Assert.All(pillars, p => Assert.InRange(p.y, -2f - p.z * 1.43f, 9f - p.z * 1.42f));
        return pillars;
    }

    [Fact]
    public void J01_StartUpShowsSavedDataAndStartsServices()
    {
        // A saved MaxSpeed of 2 is shown as 20, so the screen shows ten times the stored speed,
        // the same factor J04 applies to the velocity.
        Start(("HighScore", 7), ("Diamonds", 12), ("MaxSpeed", 2f));
        string screen = Show();
        Assert.Contains("Screens: TitleScreen\n", screen);
        Assert.Contains("TitleScreen/Highscore: 7", screen);
        Assert.Contains("TitleScreen/Diamonds: 12", screen);
        Assert.Contains("TitleScreen/MaxSpeed: 20", screen);
        Assert.True(Facebook.Unity.FB.IsInitialized);
        Assert.Contains("Appodeal: show banner", Log.ToString());
        Assert.Contains("[GameServices] signed in", Log.ToString());
    }

    [Fact]
    public void J02_DragStartsARun()
    {
        Start();
        Run("drag 100");
        // The body stays kinematic right after the drag and is only released within the following
        // second.
        Assert.True(Body.isKinematic);
        Run("wait 1");
        string screen = Show();
        Assert.Contains("Screens: GameplayScreen\n", screen);
        // A shown speed of 35 means a velocity of 3.5 after one second, by the factor of ten.
        Assert.Contains("GameplayScreen/Speed: 35", screen);
        Assert.False(Body.isKinematic);
        Assert.True(Body.velocity.z > 0);
        Assert.True(Host.Scene.Music.isPlaying);
        Assert.Equal("soundtrack", Host.Scene.Music.clip.name);
        Assert.Contains("GameAnalytics: progression Start game", Log.ToString());
    }

    [Fact]
    public void J03_SteeringEasesTowardTheTargetWithinTheEdges()
    {
        Start();
        Run("drag 100", "drag 600", "wait 2");
        float x = Ball.transform.position.x, cameraX = Host.Scene.MainCamera.transform.position.x;
        // After a drag of 600, the ball settles between 0.25 and 0.32, and the camera follows
        // behind it, nearer the centre; the long opposite drag checks the mirrored edge.
        Assert.InRange(x, 0.25f, 0.32f);
        Assert.InRange(cameraX, 0.1f, 0.25f);
        Run("drag -1600", "wait 2");
        Assert.InRange(Ball.transform.position.x, -0.32f, -0.25f);
        Assert.InRange(Host.Scene.MainCamera.transform.position.x, -0.25f, -0.1f);
    }

    [Fact]
    public void J04_ScoreRisesEachSecondAndTheSpeedCapEveryFive()
    {
        Start();
        int increments = 0;
        // The static event outlives the test, so the handler is removed again before any assert
        // can fail.
        BallController.BallEvent count = () => increments++;
        BallController.OnMaxSpeedIncrement += count;
        Run("drag 100", "wait 6");
        BallController.OnMaxSpeedIncrement -= count;
        // Six seconds give six points, and the cap is raised only once, at five seconds.
        Assert.Equal(6, ScoreController.Instance.CurrentScore);
        Assert.Equal(1, increments);
        Assert.Contains($"GameplayScreen/Speed: {Body.velocity.magnitude * 10:0}", Show());
        // The saved top speed equals the current speed to three decimals, and the first run shows
        // no record message.
        Assert.Equal(Body.velocity.magnitude, PersistenceEngine.Instance.MaxSpeed, 3);
        Assert.DoesNotContain("MaxSpeedRecord", Show());
        // In the second run, the boost takes the speed past the saved top, which brings up the
        // record message.
        Run("hit obstacle", "wait 1", "drag 100", "wait 1", "hit SpeedBoost", "wait 0.5");
        Assert.Contains("GameplayScreen/MaxSpeedRecord: New top speed!", Show());
    }

    [Fact]
    public void J05_TrackIsChainedWithProgressionSideAndPillarsAndRebuiltOnRestart()
    {
        Start();
        var platforms = Host.LivePlatforms();
        // Positions are counted from one, so the Progression platforms are the 10th, 20th and 40th
        // in the chain.
        var progression = platforms.Select((p, i) => (p, i)).Where(t => t.p.name.StartsWith("Progression")).Select(t => t.i + 1);
        Assert.Equal(new[] { 10, 20, 40 }, progression);
        Assert.Contains(platforms, p => p.name.StartsWith("Side"));
        for (int i = 1; i < platforms.Length; i++)
        {
            // Each platform starts 2 below and 1 past the end of the one before; a double-side pair sits side by side.
            Vector3 step = platforms[i].transform.position - platforms[i - 1].transform.GetChild(2).position;
            // A step with no drop is the second half of a double-side pair, 0.6 to the side; any
            // other step must be 2 down and 1 forward from child 2 of the platform before.
            Assert.True(step.y == 0 ? Math.Abs(step.x - 0.6f) < 1e-3 : Math.Abs(step.y + 2f) < 1e-3 && Math.Abs(step.z - 1f) < 1e-3);
        }
        Assert.True(Host.Scene.Pillars.transform.childCount > 100);
        PlayAndCrash();
        Run("drag 100", "wait 0.5");
        // No platform object from the first run is still live after the restart.
        Assert.DoesNotContain(Host.LivePlatforms(), platforms.Contains);
        // y + z = 0 puts the new first platform on the line y = -z, so a platform at z = 3 sits at
        // y = -3.
        Assert.Equal(0f, Host.LivePlatforms()[0].transform.position.y + Host.LivePlatforms()[0].transform.position.z);
        // The pillars start afresh too, from the first gap and on the slope.
        Assert.Equal(1f, PillarsOnTheSlope(Host.Scene.Pillars).Min(p => p.z));
    }

    [Fact]
    public void J06_PlatformsBehindTheCameraMakeWayForNewOnes()
    {
        Start();
        var before = Host.LivePlatforms();
        Run("land 20", "wait 1", "land 21", "wait 1");
        var after = Host.LivePlatforms();
        // Counts the entries of the earlier array that now compare equal to null, which are the
        // removed platforms; with 20 before and 3 removed, the new count must lie between 20 and
        // 23.
        int removed = before.Count(p => p == null);
        Assert.True(after[0].transform.position.z > before[0].transform.position.z);
        Assert.True(after.Last().transform.position.z > before.Last().transform.position.z);
        // Each removal spawns one more at the end: a platform, or a double-side pair.
        Assert.InRange(after.Length, before.Length, before.Length + removed);
    }

    [Fact]
    public void J07_AirTimeShowsAfterThreeSecondsAndAddsToTheScore()
    {
        Start();
        // Frames are paced for this test only, so waits take real time; the GameTest constructor
        // sets unpaced frames again for the next test.
        Engine.Paced = true;
        Run("drag 100", "wait 0.5", "jump", "wait 4");
        // Takes the number after ": " on the AirTimeCounter line of the screen text.
        string counter = Show().Split('\n').First(l => l.Contains("AirTimeCounter")).Split(": ")[1];
        int seconds = int.Parse(counter), before = ScoreController.Instance.CurrentScore;
        // The jump at 0.5 s is followed by four seconds in the air, and the counter appears after
        // three, so 3 to 5 seconds are accepted.
        Assert.InRange(seconds, 3, 5);
        Run("land 3", "wait 1");
        // The gain covers at least the air seconds shown; one extra point allows for the
        // per-second score tick during the final wait.
        Assert.InRange(ScoreController.Instance.CurrentScore - before, seconds, seconds + 1);
    }

    [Fact]
    public void J08_APickupAddsAGemAtOnce()
    {
        Start();
        // The active pickups are counted before the hit, so the count after it must be one lower.
        int pickups = Engine._objects.Count(o => o.activeInHierarchy && o.CompareTag("Pickup"));
        Run("drag 100", "hit Pickup");
        Assert.Equal(1, PersistenceEngine.Instance.Diamonds);
        // The prefs file lives in this test's temporary folder and already holds the gem count as
        // the string "1", so it is saved at once.
        Assert.Contains("\"Diamonds\":\"1\"", File.ReadAllText("PlayerPrefs.txt"));
        Assert.NotNull(Find("Star(Clone)"));
        Assert.Equal(pickups - 1, Engine._objects.Count(o => o.activeInHierarchy && o.CompareTag("Pickup")));
        Run("wait 0.5");
        Assert.Null(Find("Star(Clone)"));
        Assert.Contains("GameplayScreen/Diamonds: 1", Show());
    }

    [Fact]
    public void J09_SpeedBoostPushesShakesAndWidensThenSettles()
    {
        Start();
        Run("drag 100", "wait 1");
        // The speed before the boost, compared both during the boost and after it wears off.
        float speed = Body.velocity.magnitude;
        Run("hit SpeedBoost", "wait 0.8");
        Assert.Contains("GameplayScreen/SpeedBoost: Speed boost!", Show());
        Assert.True(Body.velocity.magnitude > speed);
        Assert.True(Host.Scene.MainCamera.fieldOfView > 70);
        // While the screen shakes, the camera is not at its usual height of 1.5 above the ball, to
        // two decimals.
        Assert.NotEqual(Ball.transform.position.y + 1.5f, Host.Scene.MainCamera.transform.position.y, 2);
        Run("wait 4");
        Assert.DoesNotContain("SpeedBoost:", Show());
        // The field of view returns to 39, the same vertical angle J22 uses as its reference.
        Assert.Equal(39f, Host.Scene.MainCamera.fieldOfView, 1);
        Assert.Equal(Ball.transform.position.y + 1.5f, Host.Scene.MainCamera.transform.position.y, 2);
        Assert.True(Body.velocity.magnitude > speed);
    }

    [Fact]
    public void J10_GlassSlowsTimeThenSwitchesTheTheme()
    {
        Start();
        Run("drag 100", "wait 0.5", "hit AboutToBreakGlass", "wait 0.2");
        // Shortly after the about-to-break glass is hit, time runs below half speed and the view
        // widens; two seconds later time is back at full speed.
        Assert.True(Time.timeScale < 0.5f);
        Assert.True(Host.Scene.MainCamera.fieldOfView > 50);
        Run("wait 2");
        Assert.Equal(1f, Time.timeScale);
        // The colours are captured before the glass breaks, so the theme change can be detected.
        Color sky = Host.Scene.Skybox.GetColor("_TopColor"), pillars = Host.Scene.PillarMaterial.GetColor("_Color");
        Run("hit BreakableGlass", "wait 0.1");
        Assert.True(Host.Scene.Flash.color.a > 0);
        Assert.Contains("GameplayScreen/PickupScore: +1", Show());
        Run("wait 1");
        Assert.Equal(0f, Host.Scene.Flash.color.a);
        Color top = Host.Scene.Skybox.GetColor("_TopColor");
        Assert.NotEqual(sky, top);
        // The new sky top must lie within 0.06 of one of the three theme colours, summed over the
        // red, green and blue channels.
        Assert.Contains(new[] { new Color(0.2f, 0.4f, 0.9f), new Color(0.9f, 0.3f, 0.4f), new Color(0.3f, 0.8f, 0.5f) },
            c => Math.Abs(c.r - top.r) + Math.Abs(c.g - top.g) + Math.Abs(c.b - top.b) < 0.06f);
        Assert.NotEqual(pillars, Host.Scene.PillarMaterial.GetColor("_Color"));
        // The camera background follows the fog colour of the new theme.
        Assert.Equal(RenderSettings.fogColor, Host.Scene.MainCamera.backgroundColor);
    }

    [Fact]
    public void J11_CrashEndsTheRunWithANewBest()
    {
        Start();
        PlayAndCrash();
        string screen = Show();
        Assert.False(Ball.activeSelf);
        Assert.Contains("Sound: crash", Log.ToString());
        // The music is shown as stopped with its volume faded to zero.
        Assert.Contains("Music: soundtrack stopped at volume 0.00", screen);
        Assert.Contains("Screens: GameOverScreen\n", screen);
        // Two seconds of play give a score of 2, which is also the first best score, so it is
        // saved and reported.
        Assert.Contains("GameOverScreen/Score: 2", screen);
        Assert.Contains("GameOverScreen/Highscore: 2", screen);
        Assert.Contains("GameOverScreen/NewHighscore", screen);
        Assert.Contains("GameOverScreen/ButtonRevive/ReviveCounter: 4", screen);
        Assert.NotNull(Find("HighscoreEffect(Clone)"));
        Assert.Equal(2, PlayerPrefs.GetInt("HighScore"));
        Assert.Contains("[GameServices] score reported to best_scores: 2", Log.ToString());
    }

    [Fact]
    public void J12_FallFadesOutAndSetsTheBallPastTheLastPlatform()
    {
        Start();
        Run("drag 100", "wait 0.5", "land 3", "wait 0.5", "hit fall", "wait 0.2");
        Assert.True(Host.Scene.FadePanel.color.a > 0.3f);
        Run("wait 1");
        Assert.Equal(0f, Host.Scene.FadePanel.color.a);
        // The ball is placed 0.5 in z past the fourth live platform, index 3, which is the one it
        // landed on before the fall.
        Assert.Equal(Host.LivePlatforms()[3].transform.position + new Vector3(0, 0, 0.5f), Ball.transform.position);
        Assert.Contains("Screens: GameOverScreen\n", Show());
    }

    [Fact]
    public void J13_ReviveGoesOnOnceWithAShield()
    {
        Start();
        Run("drag 100", "wait 1", "land 5", "hit obstacle", "wait 1", "press ButtonRevive");
        Assert.Contains("Appodeal: show rewarded video", Log.ToString());
        Assert.True(GameController.Instance.Playing);
        Assert.True(Ball.activeSelf);
        // The revived ball starts 0.5 to 1.2 in z past the platform it landed on before the crash.
        Assert.InRange(Ball.transform.position.z - Host.LivePlatforms()[5].transform.position.z, 0.5f, 1.2f);
        // The shield takes this second hit, so the run goes on.
        Run("hit obstacle", "wait 0.5");
        Assert.True(GameController.Instance.Playing);
        // After three more seconds the shield has run out, so this crash ends the run, and no
        // revive is offered a second time.
        Run("wait 3", "hit obstacle", "wait 0.3", "drag 100", "wait 1");
        Assert.False(GameController.Instance.Playing);
        Assert.DoesNotContain("ButtonRevive", Show());
        // A drag too soon after a revive's game over is dropped, and a later one restarts.
        Run("drag 100", "wait 1.5");
        Assert.True(GameController.Instance.Playing);
    }

    [Fact]
    public void J14_RestartBeginsANewRun()
    {
        Start();
        PlayAndCrash();
        var platform = Host.LivePlatforms()[0];
        Color pillars = Host.Scene.PillarMaterial.GetColor("_Color");
        // The wait of 1.5 s includes the start of the run, so the score is back at 1 and the old
        // first platform is gone.
        Run("drag 100", "wait 1.5");
        Assert.Null(Host.LivePlatforms().FirstOrDefault(p => p == platform));
        Assert.Equal(1, ScoreController.Instance.CurrentScore);
        Assert.NotEqual(pillars, Host.Scene.PillarMaterial.GetColor("_Color"));
        Assert.True(GameController.Instance.ReviveAvailable);
        Assert.True(Ball.activeSelf);
        Assert.InRange(Ball.transform.position.z, 0.5f, 4f);
    }

    [Fact]
    public void J15_SettingsToggleMusicAndAskTheStore()
    {
        Start();
        Run("press ButtonSettings", "press ButtonMusic");
        Assert.True(AudioListener.pause);
        // A default of 1 means that a missing key would read as 1, so 0 proves the setting was
        // saved.
        Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
        Run("press ButtonRemoveAds", "press ButtonRestoreIAP", "press ButtonLeaderboard", "press ButtonBack");
        // Ads stay on because the purchase was declined.
        Assert.True(SettingsController.Instance.Ads);
        string log = Log.ToString();
        Assert.Contains("[Store] purchase declined, not paid: removeadsslopey", log);
        Assert.Contains("[Store] restore found 0 purchase(s)", log);
        Assert.Contains("[GameServices] leaderboard best_scores", log);
        Assert.Contains("Screens: TitleScreen\n", Show());
    }

    [Fact]
    public void J16_ThemesShowItemsAndUseAnUnlockedBall()
    {
        Start();
        PlayAndCrash();
        Run("press ButtonThemes");
        string screen = Show();
        Assert.Contains("ThemesScreen/Content/StoreItem(Clone)/Title: Play 15 games", screen);
        // After one finished game, the 15-game item shows its counter at 1/15.
        Assert.Contains("ThemesScreen/Content/StoreItem(Clone)/Counter: 1/15", screen);
        Assert.Contains("ThemesScreen/Content/StoreItem(Clone)/ButtonUse] off", screen);
        // The index 1 picks the second item, which sets the chosen theme to Ball 2; its model then
        // becomes the ball's first child in the next run.
        Run("press ButtonUse 1");
        Assert.Equal("Ball 2", PersistenceEngine.Instance.ChosenTheme);
        Assert.Contains("Screens: TitleScreen\n", Show());
        Run("drag 100");
        Assert.Equal("Ball 2(Clone)", Ball.transform.GetChild(0).name);
    }

    [Fact]
    public void J17_AchievementsUnlockAndTheNoticeWigglesUntilThemesOpen()
    {
        Start();
        PlayAndCrash();
        // One finished game unlocks play_1_games and counts one toward play_15_games.
        Assert.False(PersistenceEngine.Instance.StoreItems["play_1_games"].Locked);
        Assert.Equal(1, PersistenceEngine.Instance.StoreItems["play_15_games"].AchievementCounter);
        var notice = Find("UnlockNotice");
        float x = notice.transform.localPosition.x;
        Run("wait 0.1");
        // The notice moves within a tenth of a second, which is how the wiggle shows.
        Assert.NotEqual(x, notice.transform.localPosition.x);
        Assert.NotNull(Find("UnlockImage"));
        PlayAndCrash();
        // After the second game, the notice is still there but the unlock image is gone; opening
        // Themes clears the notice for the next game over.
        Assert.NotNull(Find("UnlockNotice"));
        Assert.Null(Find("UnlockImage"));
        Run("press ButtonThemes", "press ButtonBack");
        PlayAndCrash();
        Assert.Null(Find("UnlockNotice"));
    }

    [Fact]
    public void J18_ProgressSurvivesARestart()
    {
        Start();
        PlayAndCrash();
        // quit followed by a new Host, with no engine restart, reloads the saved prefs from the
        // same folder.
        Run("press ButtonSettings", "press ButtonMusic", "quit");
        Host = new Host();
        string screen = Show();
        Assert.Contains("TitleScreen/Highscore: 2", screen);
        Assert.Contains("listener paused", screen);
        Assert.Equal(1, PersistenceEngine.Instance.Stats.Games);
        Assert.False(PersistenceEngine.Instance.StoreItems["play_1_games"].Locked);
        Assert.Equal(DateTime.Today, PersistenceEngine.Instance.LastPlayDate.Date);
    }

    [Fact]
    public void J19_LeaderboardButtonsShowTheGamesLeaderboard()
    {
        Start();
        Run("press ButtonMissions");
        PlayAndCrash();
        Run("press ButtonMissions");
        // Splitting on the message gives one more part than there are matches, so "a x a" split on
        // "a" gives 3 parts for 2 shows.
        Assert.Equal(2, Log.ToString().Split("[GameServices] leaderboard best_scores").Length - 1);
        // Only the second show lists a score, the 2 reported by the crash; the first came before
        // any score was reported.
        Assert.Contains("[GameServices] leaderboard best_scores: 2", Log.ToString());
    }

    /// <summary>Forwards to the game over screen and notes what the interstitial did to time and sound.</summary>
    private class InterstitialSpy : IInterstitialAdListener
    {
        public IInterstitialAdListener Screen;
        public string Seen = "";
        /// <summary>
        /// Each callback goes to the real screen first, so the recorded time scale and pause show
        /// what the screen did.
        /// </summary>
        public void onInterstitialLoaded(bool isPrecache) => Screen.onInterstitialLoaded(isPrecache);
        public void onInterstitialFailedToLoad() => Screen.onInterstitialFailedToLoad();
        public void onInterstitialShown() { Screen.onInterstitialShown(); Seen += $"shown {Time.timeScale} {AudioListener.pause};"; }
        public void onInterstitialClosed() { Screen.onInterstitialClosed(); Seen += $"closed {Time.timeScale} {AudioListener.pause};"; }
        public void onInterstitialClicked() => Screen.onInterstitialClicked();
    }

    [Fact]
    public void J20_AdsGoToTheClientAndInterstitialsPauseTheGame()
    {
        Start();
        PlayAndCrash();
        var spy = new InterstitialSpy { Screen = Find("GameOverScreen").GetComponent<GameOverScreenController>() };
        Appodeal.setInterstitialCallbacks(spy);
        Assert.True(AppodealController.Instance.ShowInterstitial());
        // Showing the ad stops time and pauses sound; closing it restores time scale 1 and sound.
        Assert.Equal("shown 0 True;closed 1 False;", spy.Seen);
        // These field names must match the controller's private fields; if a name is not found,
        // GetField returns null and SetValue throws.
        typeof(AppodealController).GetField("_usePlacements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(AppodealController.Instance, true);
        typeof(AppodealController).GetField("_bannerPlacementName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(AppodealController.Instance, "bottom");
        Assert.True(AppodealController.Instance.ShowBanner());
        Assert.Contains("Appodeal: show banner (placement \"bottom\")", Log.ToString());
        Engine.Send("OnApplicationFocus", true);
        // Counts every resume line logged so far, which must be two after the focus message.
        Assert.Equal(2, Log.ToString().Split("Appodeal: resume").Length - 1);
    }

    [Fact]
    public void J21_SpaceSavesOneScreenshotPerResolution()
    {
        Start();
        Run("key space", "wait 1");
        var phone = File.ReadAllBytes("Screenshot - Phone 0.png");
        var tablet = File.ReadAllBytes("Screenshot - Tablet 1.png");
        // In a PNG, bytes 16 to 23 are the header's width and height as big-endian 32-bit
        // integers, so the phone shot is 108 by 192 and the tablet shot is 150 by 200.
        Assert.Equal(new byte[] { 0, 0, 0, 108, 0, 0, 0, 192 }, phone.Skip(16).Take(8));
        Assert.Equal(new byte[] { 0, 0, 0, 150, 0, 0, 0, 200 }, tablet.Skip(16).Take(8));
    }

    [Fact]
    public void J22_FieldOfViewKeepsTheReferenceHorizontalView()
    {
        // No saved prefs are needed; the engine is restarted directly, so the Host can be given a
        // 1080 by 1440 screen.
        Engine.Restart();
        Host = new Host(1080, 1440);
        // The horizontal view of 39 degrees vertical at 1242 by 2208 is about 22.5 degrees; at the
        // aspect 0.75 the same horizontal view needs about 29.75 degrees vertical.
        double horizontal = 2 * Math.Atan(Math.Tan(39 * Math.PI / 360) * 1242 / 2208);
        double vertical = 2 * Math.Atan(Math.Tan(horizontal / 2) / 0.75) * 180 / Math.PI;
        Assert.Equal(vertical, Host.Scene.MainCamera.fieldOfView, 2);
    }

    [Fact]
    public void J23_EasingCurvesRunFromZeroToOneEachInItsShape()
    {
        // Every static float-returning method of Easing's nested types, plus Easing.Linear,
        // becomes a Func<float, float>; CreateDelegate throws if any of them has a different
        // signature.
        var curves = typeof(Easing).GetNestedTypes().SelectMany(t => t.GetMethods().Where(m => m.IsStatic && m.ReturnType == typeof(float)))
            .Append(typeof(Easing).GetMethod("Linear")).Select(m => (Func<float, float>)m.CreateDelegate(typeof(Func<float, float>))).ToList();
        Assert.Equal(31, curves.Count);
        foreach (var curve in curves)
        {
            Assert.Equal(0f, curve(0f), 2);
            Assert.Equal(1f, curve(1f), 2);
        }
        // Sampled at 0.33 and 0.77 and rounded to four places, all 31 pairs are distinct, so no
        // two curves share a shape.
        Assert.Equal(31, curves.Select(c => (Math.Round(c(0.33f), 4), Math.Round(c(0.77f), 4))).Distinct().Count());
        Assert.True(Easing.Back.In(0.2f) < 0 && Easing.Back.Out(0.8f) > 1);
        Assert.Equal(0.25f, Easing.Quadratic.In(0.5f), 4);
        // Bounce.Out returns exactly 0.75 at 1.5 / 2.75, where its second bounce peaks.
        Assert.Equal(0.75f, Easing.Bounce.Out(1.5f / 2.75f), 4);
    }

    [Fact]
    public void J24_PillarFieldFillsTheSlopeOnBothSides()
    {
        Start();
        var pillars = PillarsOnTheSlope(Host.Scene.PillarField);
        // The field runs from z 1 to 33, reaches past 27, and has pillars on both sides of x = 0.
        Assert.All(pillars, p => Assert.InRange(p.z, 1f, 33f));
        Assert.True(pillars.Max(p => p.z) > 27f);
        Assert.Contains(pillars, p => p.x < 0);
        Assert.Contains(pillars, p => p.x > 0);
    }

    [Fact]
    public void J25_ObstaclesSlideAcrossTheirFloorAndEffectsRemoveThemselves()
    {
        Start();
        var obstacle = Host.LivePlatforms()[0].transform.GetChild(1);
        float min = 0, max = 0;
        // The extremes start at 0, and 200 frames are enough to reach both ends of the slide,
        // ±0.425 to three decimals.
        for (int i = 0; i < 200; i++)
        {
            Engine.Frame();
            min = Math.Min(min, obstacle.localPosition.x);
            max = Math.Max(max, obstacle.localPosition.x);
        }
        Assert.Equal(-0.425f, min, 3);
        Assert.Equal(0.425f, max, 3);
        Run("drag 100", "hit obstacle");
        Assert.NotNull(Find("HitEffect(Clone)"));
        // The hit effect is still there right after the crash and removes itself within 1.1
        // seconds.
        Run("wait 1.1");
        Assert.Null(Find("HitEffect(Clone)"));
    }

    [Fact]
    public void J26_RateAndShareLogTheirPress()
    {
        Start();
        PlayAndCrash();
        Run("press ButtonRate", "press ButtonShare");
        // Each press only logs its message.
        Assert.Contains("Rate Button Pressed", Log.ToString());
        Assert.Contains("Share Button Pressed", Log.ToString());
    }
}
