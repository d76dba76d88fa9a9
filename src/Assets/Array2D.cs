/// <summary>
/// A fixed-size grid kept in one flat array in row-major order: cell (x, y) sits at y * width + x,
/// so (1, 2) in a 4-wide grid is index 9; get and set bounds-check through SUtil.ReleaseAssert.
/// </summary>
public class Array2D<T>
{
    public int width { get; }
    public int height { get; }
    public T[] data { get; }

    public Array2D(int width, int height)
    {
        this.width = width;
        this.height = height;
        this.data = new T[width * height];
    }

    public T get(int x, int y)
    {
        SUtil.ReleaseAssert(x >= 0 && x < width && y >= 0 && y < height);
        return data[y * width + x];
    }

    public void set(int x, int y, T value)
    {
        SUtil.ReleaseAssert(x >= 0 && x < width && y >= 0 && y < height);
        data[y * width + x] = value;
    }
}
