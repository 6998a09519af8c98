/// <summary>
/// A value type holding pixel margins for the top, left, bottom and right sides, plus a width and
/// height that default to −1 when not given. ToString lists all six values for logging.
/// </summary>
public struct WebViewInsets
{
    public int Top;
    public int Left;
    public int Bottom;
    public int Right;
    public int Width;
    public int Height;

    public WebViewInsets(int top, int left, int bottom, int right, int width = -1, int height = -1)
    {
        Top = top;
        Left = left;
        Bottom = bottom;
        Right = right;
        Width = width;
        Height = height;
    }

    public override string ToString()
    {
        return string.Format("WebViewInsets: Top: {0} Left: {1} Bottom: {2} Right: {3} Width: {4} Height: {5}",
            Top, Left, Bottom, Right, Width, Height);
    }
}
