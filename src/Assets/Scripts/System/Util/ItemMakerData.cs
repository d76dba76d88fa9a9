/// <summary>
/// An item maker's stored and input counts, their caps, and its next make tick.
/// </summary>
public struct ItemMakerData
{
    public int storedCount;
    public int maxStored;
    public int inputCount;
    public int maxInput;
    public ulong nextMakeTick;
}
