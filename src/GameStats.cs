/// <summary>
/// Totals saved across games for the achievements.
/// </summary>
[System.Serializable]
public class GameStats
{
    public int Games;
    public int ConsecutiveDays;
    public int Revives;
    public int Highscores;
    public int ScoreOverall;
}
