/*
 * Xunit tests that set up saved values through the base class's Start helper, play scripted text
 * commands with Run and PlayAndCrash, then check PersistenceEngine state, store item locks, ball
 * velocity or the screen text from Show. Start takes key/value pairs such as a high score or a
 * stats JSON string, and each test calls it before reading any state.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Formats the date daysAgo days before today in round-trip "o" form with the invariant
    /// culture, so the text does not depend on the machine's locale; Day(1) is yesterday at
    /// midnight.
    /// </summary>
    private static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("o", CultureInfo.InvariantCulture);
    /// <summary>
    /// Reads the Locked flag from the StoreItems dictionary; the indexer throws if id is not a key.
    /// </summary>
    private static bool Locked(string id) => PersistenceEngine.Instance.StoreItems[id].Locked;

    [Fact]
    public void OnlyAScoreAboveTheBestIsANewBest()
    {
        // A score of 2 that only equals the stored best of 2 must show no NewHighscore and leave
        // the Highscores count at 0.
        Start(("HighScore", 2));
        PlayAndCrash(2);
        Assert.DoesNotContain("NewHighscore", Show());
        Assert.Equal(0, PersistenceEngine.Instance.Stats.Highscores);
        // With a best of 1, the same score of 2 is above it, so the count goes from 2 to 3.
        Start(("HighScore", 1), ("Stats", "{\"Highscores\":2}"));
        PlayAndCrash(2);
        Assert.Contains("GameOverScreen/NewHighscore", Show());
        Assert.Equal(2, PersistenceEngine.Instance.HighScore);
        Assert.False(Locked("highscore_3"));
    }

    /// <summary>
    /// Rows: played yesterday grows 2 to 3 and 6 to 7; three days ago resets 5 to 0; already played
    /// today keeps 4 at 4.
    /// </summary>
    [Theory]
    [InlineData(1, 2, 3, 0, "play_3_consecutive_days")]
    [InlineData(1, 6, 7, 0, "play_7_consecutive_days")]
    [InlineData(3, 5, 0, 0, null)]
    [InlineData(0, 4, 4, 0, null)]
    public void TheDayStreakGrowsOnlyFromYesterday(int lastPlayedDaysAgo, int streak, int expected, int recordedDaysAgo, string unlocked)
    {
        Start(("LastPlayDate", Day(lastPlayedDaysAgo)), ("Stats", "{\"ConsecutiveDays\":" + streak + "}"));
        PlayAndCrash();
        Assert.Equal(expected, PersistenceEngine.Instance.Stats.ConsecutiveDays);
        // recordedDaysAgo is 0 in every row, so each game records today.
        Assert.Equal(DateTime.Today.AddDays(-recordedDaysAgo), PersistenceEngine.Instance.LastPlayDate.Date);
        if (unlocked != null) Assert.False(Locked(unlocked));
        // A second game on the same day must leave the streak unchanged.
        Run("drag 100", "wait 1", "hit obstacle", "wait 1");
        Assert.Equal(expected, PersistenceEngine.Instance.Stats.ConsecutiveDays);
    }

    [Fact]
    public void TheStoreIsSeededOnlyForItemsNotSeenBefore()
    {
        Start(("StoreItems", "{\"play_1_games\":{\"AchievementCounter\":5,\"Locked\":false}}"));
        Assert.False(Locked("play_1_games"));
        Assert.Equal(5, PersistenceEngine.Instance.StoreItems["play_1_games"].AchievementCounter);
        // Every other achievement stays locked while the saved entry keeps its counter of 5.
        Assert.All(Scene.AchievementIDs, id => Assert.Equal(id != "play_1_games", Locked(id)));
        Run("press ButtonThemes");
        Assert.Contains("StoreItem(Clone)/Counter: 5/1", Show());
    }

    [Fact]
    public void TheSpeedCapRisesBySteppedAmountsUpToTheMax()
    {
        Start();
        var body = Host.Scene.Ball.GetComponent<Rigidbody>();
        Run("drag 100", "wait 5.1");
        body.velocity = new Vector3(0, -20, 20);
        Run("wait 0.1");
        // Velocity magnitude is about 28.28 when set, but after just over 5 seconds it is clamped
        // to 6.25; after 50 more seconds the cap is 15.
        Assert.Equal(6.25f, body.velocity.magnitude, 3);
        Run("wait 50");
        body.velocity = new Vector3(0, -20, 20);
        Run("wait 0.1");
        Assert.Equal(15f, body.velocity.magnitude, 3);
    }

    [Fact]
    public void ABoostKeepsAFasterSpeedAsTheNewCap()
    {
        Start();
        var body = Host.Scene.Ball.GetComponent<Rigidbody>();
        Run("drag 100", "wait 1");
        body.velocity = new Vector3(0, -10, 10);
        Run("hit SpeedBoost", "wait 4");
        // The set speed is sqrt(200), about 14.14; 4 seconds after the boost it is expected at
        // 18/17 of that, about 14.97.
        Assert.Equal(new Vector3(0, -10, 10).magnitude * 18 / 17, body.velocity.magnitude, 2);
    }

    [Fact]
    public void ADoubleSidePairSteppingOverAProgressionCountIsFollowedByTheProgressionPlatform()
    {
        // A seed whose level has a double-side pair at counts 9 and 10, side by side at one height.
        var platforms = Enumerable.Range(1, 300).Select(seed => { UnityEngine.Random.InitState(seed); return Start().LivePlatforms(); })
            .First(p => p[8].transform.position.y == p[9].transform.position.y);
        // Index 10 is the platform right after the pair at indexes 8 and 9.
        Assert.StartsWith("Progression", platforms[10].name);
        Assert.Equal(3, platforms.Count(p => p.name.StartsWith("Progression")));
    }

    [Fact]
    public void TheRevivesCountdownHidesItsButton()
    {
        Start();
        PlayAndCrash();
        Assert.Contains("[GameOverScreen/ButtonRevive] on", Show());
        Run("wait 5");
        Assert.DoesNotContain("ButtonRevive", Show());
    }

    [Fact]
    public void RevivesCountTowardTheirItems()
    {
        // Four saved revives plus one press makes 5, crossing revive_5 but not revive_10.
        Start(("Stats", "{\"Revives\":4}"));
        PlayAndCrash();
        Run("press ButtonRevive");
        Assert.Equal(5, PersistenceEngine.Instance.Stats.Revives);
        Assert.False(Locked("revive_5"));
        Assert.True(Locked("revive_10"));
    }

    [Fact]
    public void AFallOnTheLastLifeStaysBlackUntilTheRestart()
    {
        Start();
        PlayAndCrash();
        Run("press ButtonRevive", "wait 3.5", "hit fall", "wait 1");
        // Alpha 1 means the fade panel is fully opaque after the fall.
        Assert.Equal(1f, Host.Scene.FadePanel.color.a);
        Run("drag 100", "wait 0.5");
        Assert.Equal(0f, Host.Scene.FadePanel.color.a);
    }

    [Fact]
    public void AHundredPointGameAndAHundredGemsUnlockTheirItems()
    {
        // One pickup on top of 99 gems reaches 100, and the test expects the balance to read 0
        // afterwards.
        Start(("Diamonds", 99));
        Run("drag 100", "hit Pickup");
        Assert.Equal(0, PersistenceEngine.Instance.Diamonds);
        Assert.False(Locked("100_gems"));
        PlayAndCrash(100);
        Assert.False(Locked("score_100_game"));
    }

    [Fact]
    public void OnlyAPaidPurchaseRemovesTheAdsForGood()
    {
        Start();
        // Without a paid mark the first press leaves ads on.
        Run("press ButtonSettings", "press ButtonRemoveAds");
        Assert.True(SettingsController.Instance.Ads);
        StoreStandIn.MarkPaid("removeadsslopey");
        Run("press ButtonRemoveAds", "quit");
        Assert.False(SettingsController.Instance.Ads);
        // The log is cleared so that only output from the new Host is checked.
        Log.GetStringBuilder().Clear();
        Host = new Host();
        Assert.False(SettingsController.Instance.Ads);
        Assert.DoesNotContain("Appodeal: show banner", Log.ToString());
    }
}
