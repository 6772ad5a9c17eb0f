using UnityEngine;

public class AdjustFOV : MonoBehaviour
{
    [SerializeField]
    private int _referenceScreenHeight = 2208;

    [SerializeField]
    private int _referenceScreenWidth = 1242;

    [SerializeField]
    private float _referenceScreenFOV = 39;

    /// <summary>
    /// Keeps the horizontal field of view of the reference screen by deriving a vertical FOV for
    /// the current aspect ratio.
    /// </summary>
    private void Awake()
    {
        // aspect ratio of current resolution
        float targetaspect = (float)Screen.width / Screen.height;

        // aspect ratio of reference camera resolution
        float reference_aspect = (float)_referenceScreenWidth / _referenceScreenHeight;

        //If statement only necessary if it's a user device
        if (targetaspect != reference_aspect)
        {
            //Convert field of view to radians
            float reference_fov = _referenceScreenFOV * Mathf.Deg2Rad;

            //Calculate horizontal field of view
            float h_fov = 2f * Mathf.Atan(Mathf.Tan(reference_fov / 2f) * reference_aspect);

            //Calculate vertical field of view based off of target aspect ratio
            float target_fov = 2f * Mathf.Atan(Mathf.Tan(h_fov / 2f) / targetaspect);

            //Set current camera fov
            Camera.main.fieldOfView = target_fov * Mathf.Rad2Deg;
        }
    }
}
