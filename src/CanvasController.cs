/*
 * Switches which single UI screen is active. Awake shows the title and hides the settings, themes,
 * game-over and gameplay roots, and each public transition turns off the tracked _currentScreen
 * and turns on its target. The menu controllers call these transitions from their callbacks, and
 * the gameplay transitions also start or revive the game through GameController.
 */
using System.Collections;
using UnityEngine;


public class CanvasController : MonoSingleton<CanvasController>
{
    #region Structures
    [SerializeField] TitleScreenController _titleScreenController;
    [SerializeField] GameOverScreenController _gameOverScreenController;
    [SerializeField] SettingsScreenController _settingsScreenController;
    [SerializeField] ThemesScreenController _themesScreenController;

    [SerializeField] GameObject _gameplayScreen;
    [SerializeField] GameController _gameController;

    #endregion

    #region Private methods variables

    private GameObject _titleScreen;
    private GameObject _gameOverScreen;
    private GameObject _settingsScreen;
    private GameObject _themesScreen;

    private MenuController _currentActiveController;
    private GameObject _currentScreen;

    #endregion


    #region MonoBehaviour lifecycle

    protected override void Awake()
    {
        base.Awake();

        _titleScreen = _titleScreenController.gameObject;
        _titleScreen.SetActive(true);

        _gameOverScreen = _gameOverScreenController.gameObject;
        _gameOverScreen.SetActive(false);

        _settingsScreen = _settingsScreenController.gameObject;
        _settingsScreen.SetActive(false);

        _themesScreen = _themesScreenController.gameObject;
        _themesScreen.SetActive(false);

        _gameplayScreen.SetActive(false);

        // The title is the one screen left active above, so it is the first screen any transition
        // turns off.
        _currentScreen = _titleScreen;
    }

    #endregion


    #region Private methods
    /// <summary>
    /// The old screen is turned off before the new one is turned on, so a transition to the screen
    /// that is already current still runs its OnDisable and OnEnable.
    /// </summary>
    private void ManageScreens(GameObject screen)
    {
        _currentScreen.SetActive(false);
        _currentScreen = screen;
        _currentScreen.SetActive(true);
    }

    /// <summary>
    /// In this overlapping variant the target is shown first and the old screen stays visible for
    /// delay seconds; during that delay _currentScreen still points at the old screen.
    /// </summary>
    private IEnumerator ManageScreens(GameObject screen, float delay = 0.5f)
    {
        screen.SetActive(true);
        yield return new WaitForSeconds(delay);
        _currentScreen.SetActive(false);
        _currentScreen = screen;
    }

    #endregion


    #region Public methods
    public void TransitionToSettingsScreen()
    {
        ManageScreens(_settingsScreen);
    }

    public void TransitionToTitleScreen()
    {
        ManageScreens(_titleScreen);
    }

    public void TransitionToGameOverScreen()
    {
        ManageScreens(_gameOverScreen);
    }

    public void TransitionToThemesScreen()
    {
        ManageScreens(_themesScreen);
    }

    public void TransitionToGame()
    {
        ManageScreens(_gameplayScreen);
        _gameController.StartGame();

    }

    public void TransitionToGame2()
    {
        // StartGame runs at once, while the previous screen is still visible for the 0.5 s
        // overlap.
        StartCoroutine(ManageScreens(_gameplayScreen, 0.5f));
        _gameController.StartGame();
    }

    public void TransitionToRevivedGame()
    {
        ManageScreens(_gameplayScreen);
        _gameController.Revive();
    }

    #endregion
}
