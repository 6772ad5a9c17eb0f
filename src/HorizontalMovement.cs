using UnityEngine;

/// <summary>
/// Swipe hint: while enabled, slides its object left and right around its starting x.
/// </summary>
public class HorizontalMovement : MonoBehaviour
{
    [SerializeField] private float _distance = 30f;
    [SerializeField] private float _speed = 4f;

    private float _startX;
    private float _startTime;

    #region MonoBehaviour
    private void Awake()
    {
        _startX = transform.localPosition.x;
    }

    private void OnEnable()
    {
        // The swing starts from the resting spot each time it is turned on.
        _startTime = Time.time;
    }

    private void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.x = _startX + Mathf.Sin((Time.time - _startTime) * _speed) * _distance;
        transform.localPosition = pos;
    }
    #endregion
}
