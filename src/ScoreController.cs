/*
 * Tracks the score for a run and drives the score, speed, diamond and popup HUD elements. OnEnable
 * subscribes to static GameController and BallController events. GameStart starts a one-second
 * AddScore timer, GameOver stops it, publishes and reports the final score, and saves a new best,
 * and GameReset zeroes everything and hides the popups. Update polls the ball's velocity for the
 * speed label and, during an open air-time span, shows a seconds counter once a threshold passes;
 * AirTimeEnd then flies that counter into the score and adds the seconds. Pickups and broken glass
 * share one pickup popup coroutine, whose hold timer each event restarts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.CoreLibrary;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Demo;
using System;
public class ScoreController : MonoSingleton<ScoreController>
{
    [SerializeField] private Text _scoreLabel;
    [SerializeField] private Text _speedLabel;
    [SerializeField] private Text _diamondsLabel;
    [SerializeField] private Text _airTimeTitleLabel;
    [SerializeField] private Text _airTimeCounterLabel;
    [SerializeField] private Text _speedBoostLabel;
    [SerializeField] private Text _maxSpeedLabel;
    [SerializeField] private Text _pickupScoreLabel;
    [SerializeField] private BallController _ballController;
    [SerializeField] private GameObject _star;
    [SerializeField] private Camera _uiCamera;    

    /// <summary>
    /// Seconds the pickup popup stays up after the most recent pickup or glass event; this is
    /// counted after the 0.3 second scale-up.
    /// </summary>
    [SerializeField] private float _pickupScoreDuration = 0.5f;
    /// <summary>
    /// Whole seconds airborne needed before the counter appears and before any bonus is awarded.
    /// </summary>
    [SerializeField] private int _secondsToAirTime = 3;
    [SerializeField] private AudioClip _airBonusSFX;
    [SerializeField] private AudioSource _audioSource;
    private int _currentScore;
    private float _currentSpeed;
    private bool _highscore;
    /// <summary>
    /// Reset to 0 by Pickup and GlassBonus, so a later event lengthens a popup that is already
    /// showing; _animatingPickupScore stops a second coroutine from starting.
    /// </summary>
    private float _currentPickupScoreTime;
    private bool _animatingPickupScore;
    private bool _airTime;
    /// <summary>
    /// Makes DisplayAirTimeUI run once per span; it is cleared in the fly-in OnComplete or in
    /// GameReset.
    /// </summary>
    private bool _airTimeAnimatingUI;
    /// <summary>
    /// Compared against DateTime.Now, so air time is measured in wall-clock time, not scaled game
    /// time.
    /// </summary>
    private DateTime _airTimeDate;
    /// <summary>
    /// Captured in Awake so the counter can be put back after the bonus animation moves it onto the
    /// score label.
    /// </summary>
    private Vector3 _airtimeCounterOriginalPosition;
    private bool _speedBoosting;

    public delegate void ScoreEvent(int x);

    /// <summary>
    /// OnHighscore fires only on a new best, OnScore fires once per loss with the final score, and
    /// OnCurrentScore fires on each one-second tick and on each pickup.
    /// </summary>
    public static event ScoreEvent OnHighscore;
    public static event ScoreEvent OnScore;
    public static event ScoreEvent OnCurrentScore;

    public int CurrentScore
    {
        get{ return _currentScore; }
    }

    public bool Highscore
    {
        get{ return _highscore; }
    }

    protected override void Awake()
    {
        base.Awake();
        _currentScore = 0;
        _scoreLabel.text = _currentScore.ToString();
        _currentSpeed = 0;
        _speedLabel.text = _currentSpeed.ToString();
        _diamondsLabel.text = PersistenceEngine.Instance.Diamonds.ToString();

        // Read before any tween has moved the counter, so this is its resting layout position.
        _airtimeCounterOriginalPosition = _airTimeCounterLabel.rectTransform.anchoredPosition;
    }

    private void OnEnable()
    {
        GameController.OnStart += GameStart;
        GameController.OnLose += GameOver;
        GameController.OnReset += GameReset;
        BallController.OnPickup += Pickup;
        BallController.OnGlassBroken += GlassBonus;

        BallController.OnAirTimeStart += AirTimeStart;
        BallController.OnAirTimeEnd += AirTimeEnd;

        BallController.OnSpeedBoost += SpeedBoost;
        BallController.OnSpeedBoostEnd += SpeedBoostEnd;
        BallController.OnSpeedRecord += SpeedRecord;

        // Popups start hidden at zero scale; the tweens later scale them up to one.
        _speedBoostLabel.transform.localScale = Vector3.zero;
        _maxSpeedLabel.transform.localScale = Vector3.zero;
        _airTimeTitleLabel.transform.localScale = Vector3.zero;
        _airTimeCounterLabel.transform.localScale = Vector3.zero;
    }

    private void OnDisable()
    {
        GameController.OnStart -= GameStart;
        GameController.OnLose -= GameOver;
        GameController.OnReset -= GameReset;
        BallController.OnPickup -= Pickup;
        BallController.OnGlassBroken -= GlassBonus;
        BallController.OnAirTimeStart -= AirTimeStart;
        BallController.OnAirTimeEnd -= AirTimeEnd;
        BallController.OnSpeedBoost -= SpeedBoost;
        BallController.OnSpeedBoostEnd -= SpeedBoostEnd;
        BallController.OnSpeedRecord -= SpeedRecord;
    }

    private void Update()
    {
        if (_ballController.RB.velocity.magnitude != _currentSpeed)
        {
            _currentSpeed = _ballController.RB.velocity.magnitude;
            // Shows the speed times 10, rounded by the "0" format; for example, a magnitude of
            // 4.27 displays "43".
            _speedLabel.text = (_currentSpeed * 10).ToString("0");
        }
        if (_airTime)
        {
            // The cast truncates, so 2.9 seconds counts as 2; with the default threshold of 3, the
            // counter first appears at 3.0 seconds.
            int secondsSince = (int)(DateTime.Now - _airTimeDate).TotalSeconds;
            if (secondsSince >= _secondsToAirTime)
            {
                if (!_airTimeAnimatingUI)
                {
                    _airTimeAnimatingUI = true;
                    DisplayAirTimeUI();
                }
                // Refreshed every frame while the span lasts; AirTimeEnd later prefixes "+" to
                // whatever value was last written.
                _airTimeCounterLabel.text = secondsSince.ToString();
           
            }
        }   
    }

    public void GameStart()
    {
        // Invokes AddScore by its name string, first after 1 second and then every second;
        // renaming the method would break this silently.
        InvokeRepeating("AddScore", 1, 1);
    }
 
    private void GameOver()
    {

        // Cancels every pending Invoke on this component, which includes the AddScore timer.
        CancelInvoke();

        if (OnScore != null)
            OnScore(_currentScore);

        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            // The leaderboard report runs only for an authenticated local user, and its result
            // callback ignores the outcome.
            NPBinding.GameServices.ReportScoreWithGlobalID(GameServicesController.Instance.LeaderboardID, _currentScore, (bool _success, string _error) => {
            });
        }

        // A strict comparison, so tying the best score does not count. OnHighscore fires before
        // the stored value changes, so listeners still read the old best from PersistenceEngine.
        if (_currentScore > PersistenceEngine.Instance.HighScore)
        {
            _highscore = true;           
            if (OnHighscore != null)
                OnHighscore(_currentScore);
            PersistenceEngine.Instance.HighScore = _currentScore;
        }
    }

    private void GameReset()
    {       
        _currentScore = 0;
        _scoreLabel.text = _currentScore.ToString();
        _currentSpeed = 0;
        _speedLabel.text = _currentSpeed.ToString();
        _diamondsLabel.text = PersistenceEngine.Instance.Diamonds.ToString();

        // Clears an air-time span that was open at the loss, so no counter or bonus carries into
        // the next run.
        _airTime = false;
        _airTimeAnimatingUI = false;
        _highscore = false;

        _airTimeCounterLabel.rectTransform.anchoredPosition = _airtimeCounterOriginalPosition;

        _airTimeCounterLabel.transform.localScale = Vector3.zero;
        _airTimeTitleLabel.transform.localScale = Vector3.zero;

        _speedBoosting = false;

        _speedBoostLabel.transform.localScale = Vector3.zero;
        _maxSpeedLabel.transform.localScale = Vector3.zero;

        _airTimeTitleLabel.transform.localScale = Vector3.zero;
        _airTimeCounterLabel.transform.localScale = Vector3.zero;
    }

    private void AddScore()
    {
        _currentScore++;
        _scoreLabel.text = _currentScore.ToString();
        if (OnCurrentScore != null)
            OnCurrentScore(_currentScore);
    }

    /// <summary>
    /// Only replays the pickup popup; it changes neither the score nor the diamonds.
    /// </summary>
    private void GlassBonus()
    {
        _currentPickupScoreTime = 0;
        if (!_animatingPickupScore)
            StartCoroutine(AnimatePickupScore());
    }

    private void Pickup()
    {
        _currentPickupScoreTime = 0;
        if (!_animatingPickupScore)
            StartCoroutine(AnimatePickupScore());
        
        // Diamonds are incremented in persistent storage at once; the label is refreshed here and
        // again when the star tween finishes.
        PersistenceEngine.Instance.Diamonds++;
        _diamondsLabel.text = PersistenceEngine.Instance.Diamonds.ToString();

        // The ball's position goes to viewport coordinates through the main camera, then back to
        // world space through the UI camera, so the star spawns over the ball in UI space.
        Vector3 viewportPosition = Camera.main.WorldToViewportPoint(_ballController.gameObject.transform.position);
        Vector3 worldPosition = _uiCamera.ViewportToWorldPoint(viewportPosition);
        GameObject starObject = Instantiate(_star,  worldPosition , _star.transform.rotation);
        Vector3 targetPosition = _diamondsLabel.transform.position;
        // Keeps the star at its own depth, so the tween moves it only across the UI plane.
        targetPosition.z = starObject.transform.position.z;

        Sequence animateStar = DOTween.Sequence();
        // The star moves to the diamonds label while shrinking to 30% over 0.3 seconds, and is
        // destroyed when the sequence completes.
        animateStar.Append(starObject.transform.DOMove(targetPosition, 0.3f));
        animateStar.Join(starObject.transform.DOScale(starObject.transform.localScale * 0.3f, 0.3f));
        animateStar.OnComplete(() => {
            _diamondsLabel.text = PersistenceEngine.Instance.Diamonds.ToString();
            Destroy(starObject);
        });

        // Raised with the score unchanged, since a pickup awards a diamond rather than points.
        if (OnCurrentScore != null)
            OnCurrentScore(_currentScore);

    }

    /// <summary>
    /// Scales the label up linearly over 0.3 seconds, then waits until _currentPickupScoreTime
    /// exceeds _pickupScoreDuration. Because events reset that timer while the flag is set, a burst
    /// of pickups keeps one popup up for longer instead of restarting it.
    /// </summary>
    private IEnumerator AnimatePickupScore()
    {
        _animatingPickupScore = true;

        float scaleUpTime = 0;
        float scaleUpDuration = 0.3f;
        while (scaleUpTime <= scaleUpDuration)
        {           
            _pickupScoreLabel.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, scaleUpTime / scaleUpDuration);
            yield return null;
            scaleUpTime += Time.deltaTime;
        }
            
        while(_currentPickupScoreTime <= _pickupScoreDuration)
        {
            _currentPickupScoreTime += Time.deltaTime;
            yield return null;
        }       

        // Hides the popup instantly, with no scale-down, and lets the next event start a new
        // coroutine.
        _pickupScoreLabel.transform.localScale = Vector3.zero;
        _animatingPickupScore = false;
    }

    private void AirTimeStart(DateTime date)
    {
        _airTime = true;
        _airTimeDate = date;
    }

    private void AirTimeEnd(DateTime date)
    {
        if (_airTime)
        {
            // Measures from the stored start time to now and truncates; for example, 5.4 seconds
            // with a threshold of 3 awards 5 points, shown as "+5".
            int secondsSince = (int)(DateTime.Now - _airTimeDate).TotalSeconds;
            if (secondsSince >= _secondsToAirTime)
            {
                // The title shrinks over 0.15 seconds, then the counter gains its "+" prefix,
                // there is a 0.15 second pause, and the counter moves onto the score label while
                // shrinking over 0.2 seconds.
                Sequence animation = DOTween.Sequence();
                animation.Append(_airTimeTitleLabel.transform.DOScale(Vector3.zero, 0.15f).OnComplete(() => {
                        _airTimeCounterLabel.text = "+" + _airTimeCounterLabel.text;
                    }));
                animation.AppendInterval(0.15f);
                animation.Append(_airTimeCounterLabel.transform.DOMove(_scoreLabel.transform.position, 0.2f));
                animation.Join(_airTimeCounterLabel.transform.DOScale(Vector3.zero, 0.2f));
                animation.OnComplete(() => {
                    _audioSource.PlayOneShot(_airBonusSFX, 2.5f);
                    _airTimeCounterLabel.rectTransform.anchoredPosition = _airtimeCounterOriginalPosition;

                    _airTimeAnimatingUI = false;
                    // secondsSince is captured when the span ends, so the points added match the
                    // number shown even though they land after the tween.
                    _currentScore += secondsSince;
                    _scoreLabel.text = _currentScore.ToString();
                }); 
            }
        }
        // Cleared whether or not a bonus was given, which stops Update from writing the counter.
        _airTime = false;
    }

    private void DisplayAirTimeUI()
    {
        Sequence animation = DOTween.Sequence();
        // The counter and the title scale up together over 0.2 seconds.
        animation.Append(_airTimeCounterLabel.transform.DOScale(Vector3.one, 0.2f));
        animation.Join(_airTimeTitleLabel.transform.DOScale(Vector3.one, 0.2f));
    }

    private void SpeedBoost()
    {
        // The popup runs a fixed 1.1 seconds: 0.3 seconds in, a 0.5 second hold, then 0.3 seconds
        // out. SpeedBoostEnd does not shorten it; it only lets the next boost show the popup
        // again.
        if (!_speedBoosting)
        {
            _speedBoosting = true;
            Sequence animation = DOTween.Sequence();
            animation.Append(_speedBoostLabel.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
            animation.AppendInterval(0.5f);
            animation.Append(_speedBoostLabel.rectTransform.DOScale(Vector3.zero, 0.3f));
        }
    }

    private void SpeedBoostEnd()
    {
        if (_speedBoosting)
        {
            _speedBoosting = false;
        }
    }

    private void SpeedRecord()
    {
        // Suppressed until the player's first game has ended, because SettingsController clears
        // FirstGame on the first loss.
        if (SettingsController.Instance.FirstGame)
            return;
        
        Sequence animation = DOTween.Sequence();
        animation.Append(_maxSpeedLabel.rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
        animation.AppendInterval(3f);
        animation.Append(_maxSpeedLabel.rectTransform.DOScale(Vector3.zero, 0.3f));
    }

}
