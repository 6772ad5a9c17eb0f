using UnityEngine;

/// <summary>
/// The trigger under the track: raises OnFall whenever anything enters it.
/// </summary>
public class FallTrigger : MonoBehaviour
{
    #region Events
    public delegate void FallEvent();
    public static event FallEvent OnFall;
    #endregion


    #region MonoBehaviour
    void OnTriggerEnter()
    {
        if (OnFall != null)
            OnFall();
    }
    #endregion
}
