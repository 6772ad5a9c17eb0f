using UnityEngine;

/// <summary>
/// Base for one-per-scene components. Instance is the live T: set by Awake, and otherwise looked up
/// in the scene, e.g. before Awake has run or after the old instance was destroyed by a restart.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Unity-style null: also true for a destroyed instance left from an earlier scene.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = (T)this;
    }
}
