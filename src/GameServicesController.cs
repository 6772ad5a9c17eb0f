using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// Signs the player in to the game services at Start, so scores can be reported, and opens the
/// leaderboard, signing in first when needed.
/// </summary>
public class GameServicesController : MonoSingleton<GameServicesController>
{
    [SerializeField] private string _leaderboardID = string.Empty;

    public string LeaderboardID
    {
        get { return _leaderboardID; }
    }

    #region MonoBehaviour
    private void Start()
    {
        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
            SignIn(null);
    }
    #endregion


    #region Public methods
    public void ShowLeaderboard()
    {
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            OpenLeaderboard();
        else
            SignIn(OpenLeaderboard);
    }
    #endregion


    #region Private methods
    private void SignIn(System.Action onSignedIn)
    {
        NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) =>
        {
            if (!success)
                Debug.Log("Game services sign-in failed: " + error);
            else if (onSignedIn != null)
                onSignedIn();
        });
    }

    private void OpenLeaderboard()
    {
        NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_leaderboardID, eLeaderboardTimeScope.ALL_TIME, (string error) =>
        {
            if (error != null)
                Debug.Log("Leaderboard failed: " + error);
        });
    }
    #endregion
}
