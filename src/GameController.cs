/*
 * Runs the round lifecycle. StartGame begins a round, running ResetGame on every round after the
 * first. BallController crash and fall events end the round through GameOver, and Revive brings
 * the ball back once per round. Other components follow along through the static OnReset, OnStart,
 * OnLose and OnRevive events. On a fall, a full-screen panel fades in while the ball is moved
 * back. The panel fades out again only if a revive is still available.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameController : MonoSingleton<GameController> {

    public delegate void GameEvent();
    public static event GameEvent OnReset;
    public static event GameEvent OnStart;
    public static event GameEvent OnLose;
    public static event GameEvent OnRevive;

	[SerializeField] private Transform _ballStartingPosition;
    [HideInInspector] public GameObject Ball;

	[Header("Audio")][Space(10f)]
	[SerializeField] private AudioSource _audioSource;
	[SerializeField] private AudioClip _crashSFX;
	[SerializeField] private AudioClip _soundtrack;

    [SerializeField] private Image _fadeOutPanel;
    [SerializeField] private float _fadeOutTime = 0.3f;

	/// <summary>
	/// True from StartGame or Revive until GameOver. GameOver raises OnLose and opens the game over
	/// screen only while this is true, so another crash or fall after the loss only fades the audio
	/// again.
	/// </summary>
	private bool _playing;
    public bool Playing
    {
        get
        {
            return _playing;
        }
    }

    /// <summary>
    /// Set when a fall happens with no revive left, which leaves the fade panel opaque. ResetGame
    /// fades the panel out and clears this flag.
    /// </summary>
    private bool _shouldFadeIn;
    /// <summary>
    /// True until the first StartGame, so only the first round starts without calling ResetGame.
    /// </summary>
    private bool _pristine = true;

    private bool _reviveAvailable = true;
    public bool ReviveAvailable
    {
        get
        {
            return _reviveAvailable;
        }
    }

    protected override void Awake() {
        base.Awake();
        Application.targetFrameRate = 60;
    }

    private void OnEnable() {
        BallController.OnCrash += BallCrash;
        BallController.OnFall += BallFall;
    }

    private void OnDisable() {
        BallController.OnCrash -= BallCrash;
        BallController.OnFall -= BallFall;
    }

    #region Behavior

    private void BallCrash() {
        GameOver(true);
        _audioSource.PlayOneShot(_crashSFX);
    }

    private void BallFall() {
        GameOver(false);

        var controller = Ball.GetComponent<BallController>();
        Sequence s = DOTween.Sequence();
        // The ball is moved in the fade-in's completion callback, while the panel is fully opaque.
        s.Append(_fadeOutPanel.DOFade(1f, _fadeOutTime).OnComplete(() => {
            controller.ResetRigidbody();
            // A zero LastPlatformStartPosition means no platform has been recorded, so the ball
            // returns to the starting transform. Otherwise it goes 0.5 along z past that
            // platform's start, and that platform gets its speed booster.
            if (controller.LastPlatformStartPosition != default(Vector3)) {
                Ball.transform.position = controller.LastPlatformStartPosition + new Vector3(0f, 0f, 0.5f);
                controller.LastPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
            } else {
                Ball.transform.position = _ballStartingPosition.position;
            }
        }));

        if (_reviveAvailable) {
            s.Append(_fadeOutPanel.DOFade(0f, _fadeOutTime));
        } else {
            _shouldFadeIn = true;
        }
    }

	/// <summary>
	/// A crash hides the ball; a fall leaves it active so BallFall can move it.
	/// </summary>
	private void GameOver(bool disableBall = false) {
		if (_playing) {
			_playing = false;
            if (disableBall) {
                Ball.SetActive(false);
            }
			
            if (OnLose != null) {
                OnLose();
            }

			// Show game over screen
			CanvasController.Instance.TransitionToGameOverScreen();
        }

		// The source is stopped when the fade ends, even if StartGame or Revive started the
		// soundtrack during that second. The _playing check then restarts it at full volume.
		_audioSource.DOFade(0f, 1f).OnComplete(() => {
            _audioSource.Stop();

			if (_playing) {
				_audioSource.clip = _soundtrack;
				_audioSource.volume = 1f;
				_audioSource.Play();
			}
		});
	}

    private void ResetGame() {
        if (_shouldFadeIn) {
            _shouldFadeIn = false;
            _fadeOutPanel.DOFade(0f, 0.1f);
        }

        if (OnReset != null) {
            OnReset();
        }

        _reviveAvailable = true;

        GetComponent<GradientSwitcher>().BackToFirst();
        GetComponent<BGColorAndFogSwitcher>().BackToFirst();

		Ball.transform.position = _ballStartingPosition.position;
		Ball.SetActive(true);
    }

	public void StartGame() {
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game");
		
		if (!_pristine) {
            ResetGame();
		}
        _pristine = false;

		_playing = true;
        Ball.GetComponent<BallController>().GameReset();

        if (OnStart != null) {
            OnStart();
        }

        _audioSource.clip = _soundtrack;
		_audioSource.volume = 1f;
		_audioSource.Play();
	}

    /// <summary>
    /// Places the ball the same way BallFall does. Clearing _reviveAvailable makes the next fall in
    /// this round leave the panel opaque.
    /// </summary>
    public void Revive() {
        _playing = true;
        _reviveAvailable = false;

        Ball.SetActive(true);

        var ballController = Ball.GetComponent<BallController>();

        if (ballController.LastPlatformStartPosition != default(Vector3)) {
            Ball.transform.position = ballController.LastPlatformStartPosition + new Vector3(0f, 0f, 0.5f);
            ballController.LastPlatform.GetComponent<PlatformController>().EnableSpeedBooster();
        } else {
            Ball.transform.position = _ballStartingPosition.position;
        }

        ballController.GameReset();
        ballController.StopAndBlink();

        ScoreController.Instance.GameStart();

        if (OnRevive != null) {
            OnRevive();
        }

        _audioSource.clip = _soundtrack;
        _audioSource.volume = 1f;
        _audioSource.Play();
    }

	#endregion
}
