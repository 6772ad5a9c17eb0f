// Stand-in for the Facebook SDK (Facebook.Unity): Init marks the SDK ready, logs and calls back.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>Static SDK entry point; initialised state is cleared on each restart.</summary>
    public static class FB
    {
        static FB() { Engine.Restarted += () => IsInitialized = false; }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialized");
            onInitComplete?.Invoke();
        }
    }
}
