/// <summary>
/// The store's item list as referenced by AchievementsController; nothing reads it.
/// </summary>
public class StoreItemList { }
