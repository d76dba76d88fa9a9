// a width x height grid of T in native memory
public unsafe class UnManagedArray2D<T> where T : unmanaged
{
    T* data;
    public int width { get; }
    public int height { get; }

    public UnManagedArray2D(int width, int height)
    {
        this.width = width;
        this.height = height;
        this.data = (T*)NativeFuncs.malloc(width * height * sizeof(T));
    }

    ~UnManagedArray2D()
    {
        // The finalizer frees the block, so pointers from get stay valid only while this object is
        // reachable.
        NativeFuncs.free((System.IntPtr)data);
    }

    public bool isPointValid(int x, int y) => x >= 0 && x < width && y >= 0 && y < height;

    public T* get(int x, int y)
    {
        SUtil.ReleaseAssert(isPointValid(x, y));
        // Storage is row-major: with width 4, (1, 2) is element 2 * 4 + 1 = 9.
        return &data[y * width + x];
    }

    public void zeroMemory()
    {
        // The byte count matches the size given to malloc.
        NativeFuncs.memset((System.IntPtr)data, 0, (System.UIntPtr)(width * height * sizeof(T)));
    }
}
