/*
 * Keeps the camera at a fixed offset behind its target in height and depth, and on a speed boost
 * adds a Perlin-noise shake and a field-of-view change. SpeedBoost starts both effects plus a
 * DOTween sequence whose completion stops the shake. GameOver cuts a running sequence short and
 * returns the field of view to its original value.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour
{
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private Vector3 _offset;
    [SerializeField]
    private float _cameraPanSpeed = 5;
    [SerializeField]
    private float _cameraPanMaxXValue = 0.15f;
    [SerializeField]
    private float _cameraPanFromXValue = 0.15f;

    [SerializeField]
    private float _speedBoostFOV;
    [SerializeField]
    private float _shakeMagnitude = 2;
    [SerializeField]
    private float _shakeFrequency = 10;

    private float _targetX;
    private Camera _camera;
    private float _originalFOV;
    private Sequence _sequence;
    private bool _shaking;
    private float _originalShakeMagnitude;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
        _originalFOV = _camera.fieldOfView;
        // An empty sequence is created up front so that Kill and IsPlaying always have an object
        // to act on.
        _sequence = DOTween.Sequence();
        _originalShakeMagnitude = _shakeMagnitude;
    }
    
    private void OnEnable()
    {
        BallController.OnSpeedBoost += SpeedBoost;
        GameController.OnLose += GameOver;
    }

    private void OnDisable()
    {
        BallController.OnSpeedBoost -= SpeedBoost;
        GameController.OnLose -= GameOver;
    }

    private void Update()
    {
        // x is always 0 here, so only the target's height and depth are followed.
        Vector3 position = new Vector3(0, _target.position.y, _target.position.z) - _offset;
        transform.position = position;

        if (_shaking)
        {
            Vector3 vector = Vector3.zero;

            float time = Time.time * _shakeFrequency;
            // Clamping to 0..1 and subtracting 0.5 keeps each offset within plus or minus 0.5, so
            // with the default magnitude of 2 the shake moves at most 1 unit per axis.
            vector.x = Mathf.Clamp01(Mathf.PerlinNoise(time, 0)) - 0.5f;
            vector.y = Mathf.Clamp01(Mathf.PerlinNoise(0, time)) - 0.5f;

            vector *= _shakeMagnitude;

            position = transform.position;
            position += vector;
            transform.position = position;
        }
    }

    private void SpeedBoost()
    {
        _shaking = true;
        _shakeMagnitude = _originalShakeMagnitude;

        // Shake fades to zero over 3 seconds, matching the boost duration, from the original
        // magnitude that each boost starts at.
        DOTween.To(() => _shakeMagnitude, x => _shakeMagnitude = x, 0, 3);

        // A boost still running gives way, so its completion cannot end this one's shake.
        _sequence.Kill();
        _sequence = DOTween.Sequence();
        // Join attaches to the interval, so the return to the original field of view starts right
        // after the 0.7-second zoom and lasts 2 seconds; the sequence completes after 3.7 seconds.
        _sequence
            .Append(_camera.DOFieldOfView(_speedBoostFOV, 0.7f))
            .AppendInterval(3)
            .Join(_camera.DOFieldOfView(_originalFOV, 2))
            .OnComplete(() => {
                _shaking = false;
                _shakeMagnitude = _originalShakeMagnitude;
            });
    }

    private void GameOver()
    {
        if (_sequence.IsPlaying())
        {
            _sequence.Kill();
            // The field of view returns quickly, in 0.2 seconds, instead of over the sequence's 2
            // seconds.
            _camera.DOFieldOfView(_originalFOV, 0.2f);
        }
    }
}
