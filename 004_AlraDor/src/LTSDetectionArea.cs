/// <summary>
/// Holds six integer measures of a detection area, filled either by an object initializer on the
/// empty constructor or by the constructor that sets each field in order.
/// </summary>
public class LTSDetectionArea
{
    public int Width;
    public int Height;

    public int StartWidth;
    public int StartHeight;

    public int TotalWidth;
    public int TotalHeight;

    public LTSDetectionArea() { }


    public LTSDetectionArea(int width, int height, int startWidth, int startHeight, int totalWidth, int totalHeight)
    {
        this.Width = width;
        this.Height = height;
        this.StartWidth = startWidth;
        this.StartHeight = startHeight;
        this.TotalWidth = totalWidth;
        this.TotalHeight = totalHeight;
    }
}
