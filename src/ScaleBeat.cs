using UnityEngine;

/// <summary>
/// Heartbeat for the revive counter: once Animate is called, the scale jumps to _beatScale every
/// second and eases back to 1, until the object is disabled.
/// </summary>
public class ScaleBeat : MonoBehaviour
{
    [SerializeField] private float _beatScale = 1.2f;
    [SerializeField] private float _beatDuration = 0.4f;

    private bool _animating;
    private float _startTime;

    #region MonoBehaviour
    private void OnDisable()
    {
        _animating = false;
    }

    private void Update()
    {
        if (!_animating)
            return;

        // Time into the current second; Lerp clamps, so the scale rests at 1 after the beat.
        float sinceBeat = (Time.time - _startTime) % 1f;
        transform.localScale = Vector3.one * Mathf.Lerp(_beatScale, 1f, sinceBeat / _beatDuration);
    }
    #endregion


    #region Public methods
    public void Animate()
    {
        _animating = true;
        _startTime = Time.time;
    }
    #endregion
}
