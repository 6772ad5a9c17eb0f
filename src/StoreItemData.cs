/// <summary>
/// The saved progress of one store item's achievement.
/// </summary>
[System.Serializable]
public class StoreItemData
{
    public int AchievementCounter;
    public bool Locked;
}
