/*
 * Raises the static OnHit event when anything enters this object's trigger or collides with it,
 * provided a handler is subscribed.
 */
using UnityEngine;

public class LoseTrigger : MonoBehaviour
{
    #region Events
    public delegate void LoseEvent();
    public static event LoseEvent OnHit;
    #endregion


    #region MonoBehaviour
    void OnTriggerEnter()
    {
        if (OnHit != null)
            OnHit();
    }

    void OnCollisionEnter()
    {
        if (OnHit != null)
            OnHit();
    }
    #endregion
}
