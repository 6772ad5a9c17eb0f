using UnityEngine;

/// <summary>
/// One theme in the store: its ball model or sprite, and the achievement that unlocks it.
/// </summary>
[System.Serializable]
public class StoreItem
{
    public string Name;
    public GameObject Prefab;
    public Sprite Sprite;
    public string AchievementID;
    public string AchievementTitle;
    public string AchievementCounterString;
    public int AchievementCounter;
    public bool Locked;
}
