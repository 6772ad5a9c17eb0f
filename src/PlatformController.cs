/*
 * Sets up one track platform and removes it once it is behind the camera. Awake randomly enables a
 * speed booster (child 3) and at most one pickup from child 4, while child 2 marks the platform's
 * end. Touching a platform raises the static OnEnterPlatform, which every live platform also
 * hears. Platforms the camera has already passed then schedule Cleanup, which raises OnCleanup and
 * destroys the platform.
 */
using UnityEngine;
 
public class PlatformController : MonoBehaviour
{
    public delegate void PlatformEvent(GameObject platform);
    
    public static event PlatformEvent OnEnterPlatform;
    public static event PlatformEvent OnCleanup;

    private Transform _cameraTransform;
    private Transform _endPositionTransform;
    private bool _behindCamera;

    [SerializeField, Range(0f, 1f)]
    private float _speedBoosterChance = 0.1f;

    [SerializeField, Range(0f, 1f)]
    private float _pickupsChance = 0.35f;

    [SerializeField]
    private bool _cleanup = true;

    [SerializeField]
    private float _cleanupDelay = 0.5f;

    private void Awake()
    {
        _cameraTransform = Camera.main.transform;
        _endPositionTransform = transform.GetChild(2);

        // The float Random.Range includes both ends, so a chance of 0.1 enables the booster about
        // one time in ten.
        if (Random.Range(0f, 1f) <= _speedBoosterChance)
        {
            transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(3).gameObject.SetActive(false);
        }

        if (Random.Range(0f, 1f) <= _pickupsChance)
        {
            // The integer Random.Range excludes its upper bound, giving a valid child index;
            // exactly one pickup child is left active.
            int selectedChild = Random.Range(0, transform.GetChild(4).childCount);

            for (int i = 0; i < transform.GetChild(4).childCount; i++)
            {
                if (i == selectedChild)
                {
                    transform.GetChild(4).GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    transform.GetChild(4).GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        else
        {
            transform.GetChild(4).gameObject.SetActive(false);
        }
    }
    
    private void OnEnable()
    {
        OnEnterPlatform += CheckCleanup;
    }

    private void OnDisable()
    {
        OnEnterPlatform -= CheckCleanup;
    }

    private void Update()
    {
        if (!_behindCamera)
        {
            // The camera must be more than one unit past the end marker; once set, the flag is
            // never cleared.
            if (_cameraTransform.position.z > _endPositionTransform.position.z + 1f)
            {
                _behindCamera = true;
            }
        }
    }

    /// <summary>
    /// Any collision raises the event, not only one with the ball.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if (OnEnterPlatform != null)
        {
            OnEnterPlatform(this.gameObject);
        }
    }

    /// <summary>
    /// Runs on every live platform whenever the ball touches any platform; only platforms already
    /// behind the camera, and not the one just entered, schedule their own removal, once.
    /// </summary>
    private void CheckCleanup(GameObject platform)
    {
        if (platform != this.gameObject)
        {
            if (_behindCamera && _cleanup && !IsInvoking("Cleanup"))
            {
                // The platform is removed _cleanupDelay seconds later, 0.5 by default.
                Invoke("Cleanup", _cleanupDelay);
            }
        }
    }

    public void Cleanup()
    {
        if (OnCleanup != null)
        {
            OnCleanup(this.gameObject);
        }

        Destroy(this.gameObject);
    }

    public void EnableSpeedBooster()
    {
        transform.GetChild(3).gameObject.SetActive(true);
    }
}
