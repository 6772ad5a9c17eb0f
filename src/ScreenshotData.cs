/// <summary>
/// One screenshot size: a name for the file and its size in pixels.
/// </summary>
[System.Serializable]
public class ScreenshotData
{
    public string name;
    public int Width;
    public int Height;
}
