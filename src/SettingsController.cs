/*
 * Loads the music, ads and first-game flags from PlayerPrefs in Awake, defaulting each to true
 * when its key is absent. The music flag pauses or resumes the global AudioListener and is saved
 * again with each toggle. Any in-app purchase event disables ads, and the first loss clears the
 * first-game flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoSingleton<SettingsController> {

    private bool _music;
    private bool _ads;
    public bool _firstGame;
    public bool Music { get { return _music; } }
    public bool Ads { get { return _ads; } }
    public bool FirstGame { get { return _firstGame; } }

    protected override void Awake()
    {
        base.Awake();

        // Flags are stored as the ints 1 and 0, and any stored value other than 1 reads as false.
        _music = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;
        _ads = PlayerPrefs.GetInt("Ads", 1) == 1 ? true : false;
        _firstGame = PlayerPrefs.GetInt("FirstGame", 1) == 1 ? true : false;
        ConfigureMusic();
    }

    private void OnEnable()
    {
        IAPController.OnIAPPurchase += NoAdsPurchase;
        GameController.OnLose += HasPlayed;
    }

    private void OnDisable()
    {
        IAPController.OnIAPPurchase -= NoAdsPurchase;
        GameController.OnLose -= HasPlayed;
    }

    private void ConfigureMusic()
    {
        if (_music)
        {
            PlayerPrefs.SetInt("Music", 1);
            // AudioListener.pause silences all game audio globally, not just the music.
            AudioListener.pause = false;
        }
        else
        {
            PlayerPrefs.SetInt("Music", 0);
            AudioListener.pause = true;
        }
        PlayerPrefs.Save();
    }

    public void ToggleMusic()
    {
        _music = !_music;
        ConfigureMusic();
    }

    public void RemoveAds()
    {
        _ads = false;
        PlayerPrefs.SetInt("Ads", 0);
    }

    /// <summary>
    /// The purchase id is ignored, so any completed purchase removes ads.
    /// </summary>
    private void NoAdsPurchase(string id)
    {
        RemoveAds();
    }

    /// <summary>
    /// Hooked to GameController.OnLose, so FirstGame becomes false after the first loss and stays
    /// false from then on.
    /// </summary>
    private void HasPlayed()
    {
        _firstGame = false;
        PlayerPrefs.SetInt("FirstGame", 0);
    }

}
