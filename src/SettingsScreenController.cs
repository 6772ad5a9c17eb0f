/*
 * Runs the settings menu. It shows the music toggle's sprite from the stored Music preference and
 * forwards the music, restore-purchase, leaderboard and remove-ads buttons to their controllers.
 * Back returns to the title through Disable's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreenController : MenuController {

    #region Structures
    [SerializeField] private Button _toggleMusicButton;
    [SerializeField] private Sprite _musicOnSprite;
    [SerializeField] private Sprite _musicOffSprite;
    #endregion

    private bool _music;

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
        // A missing Music key reads as 1, so music counts as on by default. This is the only place
        // _music is read from PlayerPrefs, and afterwards it only changes through ButtonMusic.
        _music = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;

        if (_music)
        {
            _toggleMusicButton.image.sprite = _musicOnSprite;
        }
        else
        {
            _toggleMusicButton.image.sprite = _musicOffSprite;
        }
    }
    #endregion


    #region Private
    private void ConfigureMusic()
    {
        if (_music)
        {
            _toggleMusicButton.image.sprite = _musicOnSprite;
        }
        else
        {
            _toggleMusicButton.image.sprite = _musicOffSprite;
        }

        MonoSingleton<SettingsController>.Instance.ToggleMusic();
    }
    #endregion


    #region Public methods
    public void ButtonBack()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToTitleScreen();
        });
    }
    public void ButtonRestoreIAP()
    {
        MonoSingleton<IAPController>.Instance.RestorePurchases();
    }
    public void ButtonLeaderboard()
    {
        MonoSingleton<GameServicesController>.Instance.ShowLeaderboard();
    }
    public void ButtonMusic()
    {
        // The local flag flips before the sprite update and the ToggleMusic call, so the icon
        // shows the new state.
        _music = !_music;
        ConfigureMusic();
    }

    public void ButtonRemoveAds()
    {
        MonoSingleton<IAPController>.Instance.BuyItem(MonoSingleton<IAPController>.Instance.GetProduct("removeadsslopey"));
    }
    #endregion
}
