using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Starts the Facebook SDK once, when the first instance wakes.
/// </summary>
public class FacebookController : MonoBehaviour {

	// Awake function from Unity's MonoBehavior
	void Awake () {
		// The guard skips a second init if an instance wakes again.
		if (!FB.IsInitialized) {
            // Initialize the Facebook SDK
            FBInit();
        }
	}

    // Initialize the Facebook SDK
    private void FBInit() {
        FB.Init(OnInitComplete, OnHideUnity);
    }

    // Facebook SDK Init callback
    private void OnInitComplete() {

    }

    // Facebook SDK HideUnity callback
    private void OnHideUnity(bool appFocus) {
    }
}
