/*
 * Runs the title menu. On each enable it fills the best score, diamonds and max-speed labels and
 * schedules the instructions animation. It also listens for BallController's start request, which
 * acts like pressing Start. Start hands the screen change to CanvasController, then pops this UI
 * out before deactivating it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class TitleScreenController : MenuController
{
    [SerializeField] Image _title;
    [SerializeField] Text _highscore;
    [SerializeField] Text _diamonds;
    [SerializeField] Text _maxSpeed;
    [SerializeField] Image _highscoreIcon;
    [SerializeField] HorizontalMovement _instructions;

    protected override void OnEnable()
    {
        base.OnEnable();
        _highscore.text = MonoSingleton<PersistenceEngine>.Instance.HighScore.ToString();
        _diamonds.text = MonoSingleton<PersistenceEngine>.Instance.Diamonds.ToString();
        // Max speed is shown times ten with no decimals, so 2.04 becomes "20".
        _maxSpeed.text = (MonoSingleton<PersistenceEngine>.Instance.MaxSpeed * 10f).ToString("0");

        Invoke("AnimateInstructions", 0.5f);

        BallController.OnRequestGameStart += ButtonStart;
    }

    private void OnDisable()
    {
        BallController.OnRequestGameStart -= ButtonStart;
    }

    private void AnimateInstructions()
    {
        _instructions.enabled = true;
    }


    #region Public methods

    public void ButtonSettings()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToSettingsScreen();
        });
    }
    public void ButtonThemes()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToThemesScreen();
        });
    }
    public void ButtonStart()
    {
        // The overlapping transition keeps this screen visible for 0.5 s while the game starts,
        // which leaves time for the pop-out below.
        MonoSingleton<CanvasController>.Instance.TransitionToGame2();

        _highscoreIcon.transform.localScale = Vector3.zero;
        _title.transform.localScale = Vector3.zero;
        _highscore.transform.localScale = Vector3.zero;
        var popOutSequence = PopOutUI();
        popOutSequence.OnComplete(() =>
        {
            // Deactivating runs OnDisable, which removes the start-request subscription.
            gameObject.SetActive(false);
        });
    }
    public void ButtonMissions()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }
    #endregion
}
