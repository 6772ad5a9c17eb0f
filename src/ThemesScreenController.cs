/// <summary>
/// Refreshes the store on each enable, and the back button passes the return-to-title transition to
/// Disable as a callback.
/// </summary>
public class ThemesScreenController : MenuController {
    protected override void OnEnable()
    {
        base.OnEnable();

        MonoSingleton<StoreController>.Instance.UpdateStore();
    }

    #region Public methods
    public void ButtonBack()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToTitleScreen();
        });
    }
    #endregion
}
