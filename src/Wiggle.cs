using UnityEngine;

/// <summary>
/// Shakes its object sideways while wiggling and puts it back where it was when stopped.
/// </summary>
public class Wiggle : MonoBehaviour
{
    [SerializeField] private float _distance = 6f;
    [SerializeField] private float _speed = 25f;

    private bool _wiggling;
    private float _restX;

    #region MonoBehaviour
    private void Update()
    {
        if (!_wiggling)
            return;

        Vector3 pos = transform.localPosition;
        pos.x = _restX + Mathf.Sin(Time.time * _speed) * _distance;
        transform.localPosition = pos;
    }
    #endregion


    #region Public methods
    public void StartWiggle()
    {
        // The rest spot is taken only when a wiggle begins, so repeated calls do not drift.
        if (!_wiggling)
        {
            _restX = transform.localPosition.x;
            _wiggling = true;
        }
    }

    public void StopWiggle()
    {
        if (_wiggling)
        {
            _wiggling = false;
            Vector3 pos = transform.localPosition;
            pos.x = _restX;
            transform.localPosition = pos;
        }
    }
    #endregion
}
