/*
 * Drives the player ball: its physics speed, sideways steering from a pan gesture, the camera's
 * sideways offset, and its reactions to triggers and collisions. Static events tell other
 * controllers about crashes, falls, boosts, pickups, glass breaks, speed records and air time,
 * while game, trigger and platform events call back into it. The body stays kinematic until
 * GameStart schedules Play, which makes it dynamic and applies the opening impulse; GameReset and
 * ResetRigidbody make it kinematic again and recompute the steering and camera targets. Update
 * eases x toward _targetX, FixedUpdate caps and records speed, and LateUpdate places the camera
 * from _cameraX.
 */
using System;
using System.Collections;
using DigitalRubyShared;
using UnityEngine;

public class BallController : MonoBehaviour
{
    public delegate void BallEvent();
    public delegate void AirTimeEvent(DateTime time);

    /// <summary>
    /// The events are static, so listeners subscribe without a reference to the ball; each raise
    /// checks for null first.
    /// </summary>
    public static event BallEvent OnCrash;
    public static event BallEvent OnFall;
    public static event BallEvent OnSpeedBoost;
    public static event BallEvent OnSpeedBoostEnd;
    public static event BallEvent OnMaxSpeedIncrement;
    public static event BallEvent OnSpeedRecord;
    public static event BallEvent OnRequestGameStart;
    public static event BallEvent OnGlassBroken;
    public static event BallEvent OnPickup;
    public static event AirTimeEvent OnAirTimeStart;
    public static event AirTimeEvent OnAirTimeEnd;

    [SerializeField]
    private GameObject _obstacleHitPS;

    [Header("Audio"), Space(10), SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _speedBoostSFX;
    [SerializeField]
    private AudioClip _scorePickupSFX;

    [SerializeField]
    private float _startSpeed = 5;
    [SerializeField]
    private float _maxSpeed = 15f;
    [SerializeField]
    private float _maxX = .32f;
    [SerializeField]
    private float _minX = -0.32f;
    [SerializeField]
    private float _cameraXEdge = 0.25f;
    [SerializeField]
    private float _secondsToSpeedIncrement = 5;
    [SerializeField]
    private float _xOffsetPerScreenDrag = 1.4f;
    [SerializeField]
    private float _speedMultiplier = 5f;

    /// <summary>
    /// The zero vector doubles as "no platform yet": ResetRigidbody falls back to x 0 while it is
    /// unchanged, which also happens for a platform placed exactly at the origin.
    /// </summary>
    [HideInInspector]
    public Vector3 LastPlatformStartPosition;
    [HideInInspector]
    public GameObject LastPlatform;

    private PanGestureRecognizer _panGesture;
    private Rigidbody _rigidbody;
    /// <summary>
    /// The sideways position the ball eases toward; drags change it, and resets set it to the
    /// ball's x or the last platform's x.
    /// </summary>
    private float _targetX;
    private int _halfScreenWidth;
    private bool _blinking;
    private float _currentSpeed;
    private bool _boosting;
    private float _boostingTime;
    private bool _falling;
    private bool _speedRecordBroken;
    private Camera _camera;
    /// <summary>
    /// The camera x before LateUpdate clamps it to plus or minus _cameraXEdge; it is derived from
    /// _targetX as _targetX divided by half of _xOffsetPerScreenDrag, times _cameraXEdge.
    /// </summary>
    private float _cameraX;

    public Rigidbody RB
    {
        get { return _rigidbody; }
    }

    private void Awake()
    {
        // The body stays kinematic until Play, so gravity and forces do not move the ball before a
        // game starts.
        _rigidbody = GetComponent<Rigidbody>();
        _rigidbody.isKinematic = true;
        _panGesture = new PanGestureRecognizer();
        _panGesture.MinimumNumberOfTouchesToTrack = 1;
        _panGesture.StateUpdated += PanGestureCallback;
        // A zero threshold lets the pan report from its first movement, so even small drags steer.
        _panGesture.ThresholdUnits = 0.0f;
        _halfScreenWidth = Screen.width / 2;
        // Registers itself with the GameController singleton, which must already exist when this
        // Awake runs.
        MonoSingleton<GameController>.Instance.Ball = this.gameObject;
        _targetX = 0;
        _cameraX = 0;
        _currentSpeed = _startSpeed;
        ChangeBall(PersistenceEngine.Instance.ChosenTheme);
        _camera = Camera.main;
    }

    private void Start()
    {
        FingersScript.Instance.AddGesture(_panGesture);
    }
    
    private void OnEnable()
    {
        GameController.OnStart += GameStart;
        LoseTrigger.OnHit += ObstacleHit;
        FallTrigger.OnFall += Fall;
        PlatformController.OnEnterPlatform += SaveLastPlatformTouched;
        StoreItemController.OnSelect += ChangeBall;
    }

    private void OnDisable()
    {
        GameController.OnStart -= GameStart;
        LoseTrigger.OnHit -= ObstacleHit;
        FallTrigger.OnFall -= Fall;
        PlatformController.OnEnterPlatform -= SaveLastPlatformTouched;
        StoreItemController.OnSelect -= ChangeBall;
    }

    private void Update()
    {
        // Example: with a deltaTime of 0.02 and _speedMultiplier 5, the lerp covers 10% of the gap
        // each frame, so from x 0 toward 0.2 the ball moves to 0.02.
        if(transform.position.x != _targetX)
        {
            Vector3 position = _rigidbody.position;
            position.x = Mathf.Lerp(position.x, _targetX, Time.deltaTime * _speedMultiplier);

            // A step that would leave the range _minX to _maxX is dropped for this frame, and the
            // ball stays where it is rather than being clamped.
            if (position.x < _minX || position.x > _maxX)
            {
                return;
            }

            // The linecast runs from the current position to just past the new one; any collider
            // in between blocks the move, so steering does not push the ball into an obstacle.
            Vector3 ahead = position + new Vector3(0.01f, 0f, 0f);

            if (!Physics.Linecast(transform.position, ahead))
            {
                transform.position = position;
            }
        }
    }
    
    private void FixedUpdate()
    {
        // Outside a boost, speed above _currentSpeed is scaled back to it while keeping the
        // direction; during a boost the cap is off so the impulse takes effect.
        if (!_boosting)
        {
            if(_rigidbody.velocity.magnitude > _currentSpeed)
            {
                _rigidbody.velocity = _rigidbody.velocity.normalized * _currentSpeed;
            }
        }

        // A new top speed is saved to PersistenceEngine on every step it is exceeded, but
        // OnSpeedRecord fires only once per run, until GameReset clears _speedRecordBroken.
        if(_rigidbody.velocity.magnitude > PersistenceEngine.Instance.MaxSpeed)
        {
            PersistenceEngine.Instance.MaxSpeed = _rigidbody.velocity.magnitude;

            if (!_speedRecordBroken)
            {
                _speedRecordBroken = true;

                if (OnSpeedRecord != null)
                {
                    OnSpeedRecord();
                }
            }
        }

        if (_rigidbody.velocity.x - _rigidbody.velocity.y == _currentSpeed)
        {
            Fall();
        }
    }

    private void LateUpdate()
    {
        // Only x is set here; y and z keep whatever else has placed the camera this frame.
        Vector3 pos = _camera.transform.position;
        pos.x = _cameraX;

        if (pos.x < -_cameraXEdge)
        {
            pos.x = -_cameraXEdge;
        }
        else if (pos.x > _cameraXEdge)
        {
            pos.x = _cameraXEdge;
        }

        _camera.transform.position = pos;
    }

    /// <summary>
    /// Touching any collider ends air time and leaving any collider starts it, each stamped with
    /// the current time.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        if (OnAirTimeEnd != null)
        {
            OnAirTimeEnd(DateTime.Now);
        }
    }

    private void OnCollisionExit(Collision col)
    {
        if (OnAirTimeStart != null)
        {
            OnAirTimeStart(DateTime.Now);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // The tag picks the reaction; an object with none of these tags is ignored.
        if (col.gameObject.CompareTag("BreakableGlass"))
        {
            MonoSingleton<GradientSwitcher>.Instance.Switch();
            MonoSingleton<BGColorAndFogSwitcher>.Instance.Switch();
            if (OnGlassBroken != null)
            {
                OnGlassBroken();
            }
        }
        else if (col.gameObject.CompareTag("AboutToBreakGlass"))
        {
            MonoSingleton<GradientSwitcher>.Instance.PullCamera();
        }
        else if (col.gameObject.CompareTag("SpeedBoost"))
        {
            StartCoroutine(SpeedBoost());
        }
        else if (col.gameObject.CompareTag("Pickup"))
        {
            _audioSource.PlayOneShot(_scorePickupSFX);

            if (OnPickup != null)
            {
                OnPickup();
            }

            // The pickup is destroyed after OnPickup, so listeners run while it still exists.
            Destroy(col.gameObject);
        }
    }

    private void PanGestureCallback(GestureRecognizer gesture)
    {
        if(gesture.State == GestureRecognizerState.Executing)
        {
            // Before play, a drag only requests a game start and does not steer.
            if(!MonoSingleton<GameController>.Instance.Playing)
            {
                if (OnRequestGameStart != null)
                {
                    OnRequestGameStart();
                }
            }
            else
            {
                float offsetMultiplier = _xOffsetPerScreenDrag / 2;
                float normalizedDragX = 0f;

                // Example: a drag half the screen wide gives 1, which moves _targetX by 0.7 with
                // the default 1.4 and _cameraX by 0.25; a full-width drag doubles both.
                normalizedDragX = _panGesture.DeltaX / _halfScreenWidth;

                _targetX += normalizedDragX * offsetMultiplier;
                _cameraX += normalizedDragX * _cameraXEdge;
            }
        }
    }

    private IEnumerator SpeedBoost()
    {
        if (OnSpeedBoost != null)
        {
            OnSpeedBoost();
        }

        _audioSource.PlayOneShot(_speedBoostSFX);

        _boosting = true;
        // The impulse is the velocity divided by 17, about 0.59 at speed 10, along the current
        // direction.
        _rigidbody.AddForce(_rigidbody.velocity / 17f, ForceMode.Impulse);
        yield return new WaitForSeconds(3.0f);

        // After 3 seconds the cap rises to whatever speed the boost left, so a boost can raise
        // _currentSpeed above its earlier value and even above _maxSpeed.
        if(_currentSpeed < _rigidbody.velocity.magnitude)
        {
            _currentSpeed = _rigidbody.velocity.magnitude;
        }

        _boosting = false;

        if (OnSpeedBoostEnd != null)
        {
            OnSpeedBoostEnd();
        }
    }

    private void GameStart()
    {
        ChangeBall(PersistenceEngine.Instance.ChosenTheme);
        // Play runs 0.25 seconds later. LastPlatformStartPosition is cleared so that a crash
        // before any platform touch returns the ball to x 0.
        Invoke("Play", 0.25f);
        LastPlatformStartPosition = new Vector3();
        _targetX = _rigidbody.position.x;
        float offsetMultiplier = _xOffsetPerScreenDrag / 2;
        // Example: _targetX 0.28 with the default 1.4 gives 0.28 / 0.7 = 0.4, and a camera x of
        // 0.1.
        float normalizedCameraX = _targetX / offsetMultiplier;
        _cameraX = normalizedCameraX * _cameraXEdge;
    }

    private void Play()
    {
        _rigidbody.isKinematic = false;
        JumpStart();
    }

    public void JumpStart()
    {
        // A down-and-forward impulse starts the ball moving along z; StopAndBlink uses the same
        // shape with 1.75.
        _rigidbody.AddForce(new Vector3(0f, -2.5f, 2.5f), ForceMode.Impulse);
    }

    private void IncreaseSpeed()
    {
        // Example with the defaults: from 5, eight steps of 1.25 reach 15, and later calls leave
        // the speed unchanged while still raising the event.
        if(_currentSpeed < _maxSpeed)
        {
            _currentSpeed += 1.25f;
        }

        // The angular velocity limit follows the speed, for example 6 at speed 5.
        _rigidbody.maxAngularVelocity = _currentSpeed * 1.2f;
            
        if (OnMaxSpeedIncrement != null)
        {
            OnMaxSpeedIncrement();
        }
    }

    private void ObstacleHit()
    {
        if (_blinking)
        {
            return;
        }

        _panGesture.Reset();
        // CancelInvoke stops every pending Invoke on this component, including the repeating
        // IncreaseSpeed started by GameReset and a pending Play.
        CancelInvoke();

        if (_obstacleHitPS != null)
        {
            Instantiate(_obstacleHitPS, transform.position, _obstacleHitPS.transform.rotation);
        }

        ResetRigidbody();

        if (OnCrash != null)
        {
            OnCrash();
        }
    }

    private void Fall()
    {
        // _falling stops repeated falls in one run from raising OnFall again; GameReset clears it.
        if (!_falling)
        {
            _falling = true;
            _panGesture.Reset();
            CancelInvoke();

            if (OnFall != null)
            {
                OnFall();
            }
        }
    }

    private void SaveLastPlatformTouched(GameObject platform)
    {
        // Recorded so that ResetRigidbody can return the ball to this platform's x after a crash.
        LastPlatform = platform;
        LastPlatformStartPosition = platform.transform.position;
    }

    private void StopBlinking()
    {
        _blinking = false;
    }

    private void ChangeBall(string name)
    {
        // Replaces child 0, the current ball model, with a new instance of the named item's
        // prefab; SetAsFirstSibling keeps the new model at index 0 for the next change, and a name
        // with no match leaves the model as it is.
        foreach (StoreItem item in MonoSingleton<StoreController>.Instance.Items)
        {
            if (item.Name == name)
            {
                Destroy(transform.GetChild(0).gameObject);
                GameObject newBall = Instantiate(item.Prefab);
                newBall.transform.parent = transform;
                newBall.transform.localPosition = Vector3.zero;
                newBall.transform.SetAsFirstSibling();
            }
        }
    }

    public void GameReset()
    {
        // Returns the ball to a kinematic starting state and restarts IncreaseSpeed every
        // _secondsToSpeedIncrement seconds, with the first call after one interval.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.isKinematic = true;
        _currentSpeed = _startSpeed;
        InvokeRepeating("IncreaseSpeed", _secondsToSpeedIncrement, _secondsToSpeedIncrement);
        _targetX = _rigidbody.position.x;
        float offsetMultiplier = _xOffsetPerScreenDrag / 2;
        float normalizedCameraX = _targetX / offsetMultiplier;
        _cameraX = normalizedCameraX * _cameraXEdge;
        _boosting = false;
        _falling = false;
        _speedRecordBroken = false;
    }

    public void StopAndBlink()
    {
        // For 3 seconds ObstacleHit does nothing; the body is made dynamic again and given a
        // smaller push to carry on.
        _blinking = true;
        Invoke("StopBlinking", 3f);
        _rigidbody.isKinematic = false;
        _rigidbody.AddForce(new Vector3(0f, -1.75f, 1.75f), ForceMode.Impulse);
    }

    public void ResetRigidbody()
    {
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.isKinematic = true;

        if (LastPlatformStartPosition != new Vector3())
        {
            _targetX = LastPlatformStartPosition.x;
            float offsetMultiplier = _xOffsetPerScreenDrag / 2;
            float normalizedCameraX = _targetX / offsetMultiplier;
            _cameraX = normalizedCameraX * _cameraXEdge;
        }
        else
        {
            _targetX = 0;
            _cameraX = 0;
        }        
    }
}
