// one bit per ResearchId
public struct ResearchData
{
    /// <summary>
    /// 32 bits, so it has room for ResearchId values 0 through 31.
    /// </summary>
    int _unlocked;

    public bool getUnlocked(ResearchId id) => Bit.get(_unlocked, (int)id);
    public void setUnlocked(ResearchId id, bool value) => Bit.set(ref _unlocked, (int)id, value);
}
