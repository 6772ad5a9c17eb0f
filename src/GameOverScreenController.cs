/*
 * Runs the game-over menu. Each time it is enabled it reports the finished run to GameAnalytics,
 * fills the score, best, diamonds and max-speed labels, shows the highscore and unlock markers,
 * and starts a revive countdown. A revive goes through a rewarded Appodeal video:
 * onRewardedVideoFinished sets a flag that onRewardedVideoClosed reads before handing off to
 * CanvasController.TransitionToRevivedGame. A restart comes from the restart button or from
 * BallController's start request, which OnEnable subscribes and OnDisable removes. The
 * interstitial callbacks freeze time, and the audio when music is on, while an ad is shown.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreenController : MenuController, IInterstitialAdListener, IRewardedVideoAdListener
{

    [SerializeField] private int _reviveSeconds;
    [SerializeField] Text _scoreLabel;
    [SerializeField] Text _highscoreLabel;
    [SerializeField] Text _diamondsLabel;
    [SerializeField] Text _maxSpeedLabel;
    [SerializeField] Text _reviveCounterLabel;
    [SerializeField] GameObject _reviveButton;
    [SerializeField] GameObject _newHighscoreImage;
    [SerializeField] GameObject _highscorePS;
    [SerializeField] GameObject _unlockNotice;
    [SerializeField] HorizontalMovement _instructions;
    [SerializeField] GameObject _unlockImage;
    [SerializeField] Wiggle _wiggleScript;

    private float _currentTimer;
    private GameObject _particleEffect;
    private bool _restarting;
    /// <summary>
    /// This flag carries over between showings. After an unlock it keeps the notice wiggling on
    /// every game-over until ButtonThemes clears it.
    /// </summary>
    private bool _unseenUnlockedStuff;
    private bool _gotRewardFromAd;

    /// <summary>
    /// This flag is cleared after a revive, so the next showing's heartbeat skips its button
    /// animation. AddHeartbeat then sets it back to true.
    /// </summary>
    bool _allowRestart = true;

    #region Monobehaviour
    void Start()
    {
        // Registers this object as the receiver of the Appodeal rewarded and interstitial
        // callbacks handled further down.
        AppodealAds.Unity.Api.Appodeal.setRewardedVideoCallbacks(this);
        AppodealAds.Unity.Api.Appodeal.setInterstitialCallbacks(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", MonoSingleton<ScoreController>.Instance.CurrentScore);

        // The countdown restarts from the full _reviveSeconds on every showing, and Update counts
        // it down.
        _currentTimer = _reviveSeconds;
        _reviveCounterLabel.text = _reviveSeconds.ToString();

        if (!MonoSingleton<GameController>.Instance.ReviveAvailable)
        {
            _reviveButton.SetActive(false);
        }
        else
        {
            _reviveButton.SetActive(true);
        }

        // Both calls run half a second after the screen appears. CancelInvoke in the restart and
        // revive paths drops them if the screen is left first.
        Invoke("AddHeartbeat", 0.5f);
        Invoke("AnimateInstructions", 0.5f);

        _scoreLabel.text = MonoSingleton<ScoreController>.Instance.CurrentScore.ToString();
        _highscoreLabel.text = MonoSingleton<PersistenceEngine>.Instance.HighScore.ToString();
        _diamondsLabel.text = MonoSingleton<PersistenceEngine>.Instance.Diamonds.ToString();
        // The stored max speed is shown times ten with no decimals, so 3.47 becomes "35".
        _maxSpeedLabel.text = (MonoSingleton<PersistenceEngine>.Instance.MaxSpeed * 10f).ToString("0");

        if (MonoSingleton<ScoreController>.Instance.Highscore)
        {
            _newHighscoreImage.SetActive(true);

            var camera = Camera.main;
            // The particle spawn point sits one orthographic size below the camera position along
            // world Y.
            var effectPosition = camera.transform.position - new Vector3(0, 1, 0) * camera.orthographicSize;

            _particleEffect = SimplePool.Spawn(_highscorePS, effectPosition, _highscorePS.transform.rotation);
        }
        else
        {
            _newHighscoreImage.SetActive(false);
        }

        if (MonoSingleton<AchievementsController>.Instance.HasUnlocked)
        {
            _unlockImage.SetActive(true);
            _unseenUnlockedStuff = true;
        }
        else
        {
            _unlockImage.SetActive(false);
        }

        if (_unseenUnlockedStuff)
        {
            _unlockNotice.SetActive(true);
            _wiggleScript.StartWiggle();
        }
        else
        {
            _unlockNotice.SetActive(false);
            _wiggleScript.StopWiggle();
        }

        BallController.OnRequestGameStart += ButtonRestart;
        _restarting = false;
    }

    private void OnDisable()
    {
        // The pooled effect spawned for a new highscore goes back to SimplePool when the screen
        // closes.
        if (_particleEffect != null)
            SimplePool.Despawn(_particleEffect);

        BallController.OnRequestGameStart -= ButtonRestart;
    }

    private void Update()
    {
        _currentTimer -= Time.deltaTime;

        // With _reviveSeconds 5, a timer of 4.7 shows "5" and 0.2 shows "1". A timer of -0.4 also
        // shows "1", because the int cast truncates toward zero. The button hides once the timer
        // reaches -1.
        if (_currentTimer + 1 > 0)
        {
            _reviveCounterLabel.text = ((int)_currentTimer + 1).ToString();
        }
        else
        {
            _reviveButton.SetActive(false);
        }
    }

    private void AddHeartbeat()
    {
        if (_allowRestart)
        {
            // The revive button grows to full scale in 0.3 s. Only after that does its Button
            // component get enabled and the counter's parent start its ScaleBeat.
            _reviveButton.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
            {
                _reviveCounterLabel.transform.parent.gameObject.GetComponent<ScaleBeat>().Animate();
                _reviveButton.GetComponent<Button>().enabled = true;

            });
        }

        _allowRestart = true;
    }

    private void AnimateInstructions()
    {
        _instructions.enabled = true;
    }
    #endregion


    #region Public methods

    public void ButtonRevive()
    {
        MonoSingleton<AppodealController>.Instance.ShowRewardedAd();
    }

    #endregion

    #region Appodeal callbacks

    public void onInterstitialLoaded(bool isPrecache)
    {
        print("Interstitial loaded");
    }
    public void onInterstitialFailedToLoad()
    {
        print("Interstitial failed");
    }
    public void onInterstitialShown()
    {
        // A missing Music preference counts as on. Audio is paused only in that case, but time
        // stays frozen either way until onInterstitialClosed sets timeScale back to 1.
        bool music = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;
        if (music)
        {
            AudioListener.pause = true;
        }
        Time.timeScale = 0;
    }
    public void onInterstitialClosed()
    {
        bool music = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;
        if (music)
        {
            AudioListener.pause = false;
        }
        Time.timeScale = 1;
    }
    public void onInterstitialClicked()
    {
        print("Interstitial clicked");
    }
    public void onRewardedVideoLoaded()
    {
        print("Video loaded");
    }
    public void onRewardedVideoFailedToLoad()
    {
        print("Video failed");
    }
    public void onRewardedVideoShown()
    {
        print("Video shown");
    }
    public void onRewardedVideoClosed(bool finished)
    {
        // The revive happens only if onRewardedVideoFinished ran first. Closing a video without
        // that reward leaves the screen and countdown as they are.
        if (_gotRewardFromAd)
        {
            _gotRewardFromAd = false;
            CancelInvoke();

            Disable(() =>
            {
                MonoSingleton<CanvasController>.Instance.TransitionToRevivedGame();
            });


            // Set after the handoff, this blocks ButtonRestart until the next heartbeat runs.
            _allowRestart = false;
        }
    }
    public void onRewardedVideoFinished(int amount, string name)
    {

        _gotRewardFromAd = true;
    }

    #endregion

    #region UI buttons methods
    public void ButtonRate()
    {
        Debug.Log("Rate Button Pressed");
    }
    public void ButtonShare()
    {
        Debug.Log("Share Button Pressed");
    }
    public void ButtonSettings()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToSettingsScreen();
        });
    }
    public void ButtonThemes()
    {
        // Visiting the themes screen is what clears the unlock notice for later showings.
        _unseenUnlockedStuff = false;
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToThemesScreen();
        });
    }
    public void ButtonMissions()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }
    /// <summary>
    /// _restarting drops repeat requests until the next OnEnable. A request made while restart is
    /// blocked is dropped and leaves the heartbeat that lifts the block running.
    /// </summary>
    public void ButtonRestart()
    {
        if (!_restarting)
        {
            if (_allowRestart)
            {
                _restarting = true;
                // Drops the pending heartbeat and instructions calls, so they do not fire once the
                // screen starts closing.
                CancelInvoke();

                Disable(() =>
                {
                    MonoSingleton<CanvasController>.Instance.TransitionToGame();
                });
            }
        }
    }
    #endregion
}
