/*
 * Schedules its own GameObject for destruction _timeToDestroy seconds after Start runs.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {

    [SerializeField] private float _timeToDestroy = 3;

    private void Start ()
    {
        Destroy(gameObject, _timeToDestroy);
    }

}
