/*
 * Turns gameplay events into persisted statistics and achievement unlocks. Enabling the component
 * subscribes one handler to each event from the game, score and ball controllers. Each handler
 * bumps a field of the cached stats, writes the stats back through PersistenceEngine, advances the
 * matching achievement counters, and unlocks any still-locked item whose threshold is now met.
 * HasUnlocked records whether anything unlocked during the current run and is cleared when a new
 * game starts. Stats are read once in Awake, so every later increment builds on that cached copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsController : MonoSingleton<AchievementsController>
{
    [SerializeField]
    private StoreItemList _store;
    /// <summary>
    /// Set by any unlock in the handlers below and cleared only by GameStart, so it reports unlocks
    /// since the last game start.
    /// </summary>
    public bool HasUnlocked;
    /// <summary>
    /// Cached in Awake; each handler changes this copy and assigns it back to
    /// PersistenceEngine.Stats so the stored stats match it.
    /// </summary>
    private GameStats _stats;
    Dictionary<string, StoreItemData> _savedStore;

    protected override void Awake()
    {
        base.Awake();
        _savedStore = PersistenceEngine.Instance.StoreItems;
        _stats = PersistenceEngine.Instance.Stats;
    }

    private void OnEnable()
    {
        GameController.OnStart += GameStart;
        GameController.OnLose += GameCounter;
        GameController.OnRevive += ReviveCounter;
        ScoreController.OnHighscore += HighscoreCounter;
        ScoreController.OnScore += ScoreCounter;
        BallController.OnPickup += GemsCounter;
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable; the events are static, so a disabled or destroyed controller
    /// would otherwise still be called.
    /// </summary>
    private void OnDisable()
    {
        GameController.OnStart -= GameStart;
        GameController.OnLose -= GameCounter;
        GameController.OnRevive -= ReviveCounter;
        ScoreController.OnHighscore -= HighscoreCounter;
        ScoreController.OnScore -= ScoreCounter;
        BallController.OnPickup -= GemsCounter;
    }

    private void GameStart()
    {
        HasUnlocked = false;
    }

    /// <summary>
    /// Runs on every pickup. With at least 100 diamonds held and the item still locked, it unlocks
    /// the item and spends 100 diamonds, so 103 becomes 3; after the unlock the Locked check stops
    /// any further spending.
    /// </summary>
    private void GemsCounter()
    {
        if (PersistenceEngine.Instance.Diamonds >= 100)
        {
            // Indexing StoreItems needs the key to be present; every achievement key used in this
            // class must exist among the stored items.
            if (PersistenceEngine.Instance.StoreItems["100_gems"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("100_gems");
                HasUnlocked = true;
                PersistenceEngine.Instance.Diamonds -= 100;
            }
        }
    }

    /// <summary>
    /// Runs when a game is lost, so Games counts finished games. Each unlock compares the stats
    /// total with its threshold and fires only while the item is locked, so crossing a threshold
    /// unlocks it just once.
    /// </summary>
    private void GameCounter()
    {
        _stats.Games += 1;
        PersistenceEngine.Instance.Stats = _stats;

        PersistenceEngine.Instance.StoreItemAddAchievementCounter("play_1_games", 1);
        PersistenceEngine.Instance.StoreItemAddAchievementCounter("play_30_games", 1);
        PersistenceEngine.Instance.StoreItemAddAchievementCounter("play_15_games", 1);

        if (_stats.Games >= 1)
        {
            if (PersistenceEngine.Instance.StoreItems["play_1_games"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("play_1_games");
                HasUnlocked = true;
            }
        }
        if (_stats.Games >= 30)
        {
            if (PersistenceEngine.Instance.StoreItems["play_30_games"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("play_30_games");
                HasUnlocked = true;
            }
        }
        if (_stats.Games >= 15)
        {
            if (PersistenceEngine.Instance.StoreItems["play_15_games"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("play_15_games");
                HasUnlocked = true;
            }
        }

        // The start of yesterday; together with DateTime.Today as the upper bound, this marks the
        // window in which a play continues a streak.
        DateTime prevDate = DateTime.Today.AddDays(-1);

        // A first play or a play earlier than yesterday resets the streak and records today; a
        // second play on the same day leaves both alone.
        if(PersistenceEngine.Instance.LastPlayDate >= prevDate && PersistenceEngine.Instance.LastPlayDate < DateTime.Today)
        {
            _stats.ConsecutiveDays += 1;
            PersistenceEngine.Instance.Stats = _stats;
            PersistenceEngine.Instance.LastPlayDate = DateTime.Now;
            // Streak counters get the whole streak added, not 1: a streak going from 2 to 3 adds 3
            // to each.
            PersistenceEngine.Instance.StoreItemAddAchievementCounter("play_3_consecutive_days", _stats.ConsecutiveDays);
            PersistenceEngine.Instance.StoreItemAddAchievementCounter("play_7_consecutive_days", _stats.ConsecutiveDays);

            // Example: last played yesterday with a streak of 2, this loss raises it to 3 and
            // unlocks play_3_consecutive_days if it is still locked.
            if (_stats.ConsecutiveDays >= 3)
            {
                if (PersistenceEngine.Instance.StoreItems["play_3_consecutive_days"].Locked)
                {
                    PersistenceEngine.Instance.StoreItemUnlock("play_3_consecutive_days");
                    HasUnlocked = true;
                }
            }
            if (_stats.ConsecutiveDays >= 7)
            {
                if (PersistenceEngine.Instance.StoreItems["play_7_consecutive_days"].Locked)
                {
                    PersistenceEngine.Instance.StoreItemUnlock("play_7_consecutive_days");
                    HasUnlocked = true;
                }
            }
        }
        else if (PersistenceEngine.Instance.LastPlayDate < prevDate)
        {
            // The streak drops to 0 rather than 1, so the next day that continues it counts as 1.
            _stats.ConsecutiveDays = 0;
            PersistenceEngine.Instance.Stats = _stats;
            PersistenceEngine.Instance.LastPlayDate = DateTime.Now;
        }
    }

    private void ReviveCounter()
    {
        _stats.Revives += 1;
        PersistenceEngine.Instance.Stats = _stats;

        PersistenceEngine.Instance.StoreItemAddAchievementCounter("revive_5", 1);
        PersistenceEngine.Instance.StoreItemAddAchievementCounter("revive_10", 1);

        if (_stats.Revives >= 5)
        {
            if (PersistenceEngine.Instance.StoreItems["revive_5"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("revive_5");
                HasUnlocked = true;
            }
        }
        if (_stats.Revives >= 10)
        {
            if (PersistenceEngine.Instance.StoreItems["revive_10"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("revive_10");
                HasUnlocked = true;
            }
        }
    }

    /// <summary>
    /// The score argument is unused; only the number of highscore events is counted.
    /// </summary>
    private void HighscoreCounter(int score)
    {
        _stats.Highscores += 1;
        PersistenceEngine.Instance.Stats = _stats;

        PersistenceEngine.Instance.StoreItemAddAchievementCounter("highscore_3", 1);
        PersistenceEngine.Instance.StoreItemAddAchievementCounter("highscore_15", 1);

        if (_stats.Highscores >= 3)
        {
            if (PersistenceEngine.Instance.StoreItems["highscore_3"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("highscore_3");
                HasUnlocked = true;
            }
        }
        if (_stats.Highscores >= 15)
        {
            if (PersistenceEngine.Instance.StoreItems["highscore_15"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("highscore_15");
                HasUnlocked = true;
            }
        }
    }

    /// <summary>
    /// Every score event adds to the running total, but score_100_game needs a single event
    /// carrying at least 100, not a total of 100.
    /// </summary>
    private void ScoreCounter(int score)
    {
        _stats.ScoreOverall += score;
        PersistenceEngine.Instance.Stats = _stats;

        if (score >= 100)
        {
            if (PersistenceEngine.Instance.StoreItems["score_100_game"].Locked)
            {
                PersistenceEngine.Instance.StoreItemUnlock("score_100_game");
                HasUnlocked = true;
            }
        }
    }
}
