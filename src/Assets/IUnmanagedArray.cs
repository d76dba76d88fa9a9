// a block of native memory that World.save/load copy as raw bytes
public unsafe interface IUnmanagedArray
{
    /// <summary>
    /// The new size is in bytes, not elements; zeroNew asks for the added bytes to start at zero.
    /// </summary>
    void reallocInBytes(int newByteSize, bool zeroNew = false);
    void* bytes { get; }
    int sizeInBytes { get; }
}
