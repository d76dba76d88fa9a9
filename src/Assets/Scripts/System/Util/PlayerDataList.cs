// the 32 player slots, stored as bytes so the list stays unmanaged
public unsafe struct PlayerDataList
{
    public const int Count = 32;
    fixed byte _players[Count * PlayerData.SizeOf];

    public PlayerData get(int i)
    {
        SUtil.ReleaseAssert(i >= 0 && i < Count);
        fixed (byte* p = _players)
        {
            return ((PlayerData*)p)[i];
        }
    }

    public void set(int i, PlayerData value)
    {
        SUtil.ReleaseAssert(i >= 0 && i < Count);
        fixed (byte* p = _players)
        {
            ((PlayerData*)p)[i] = value;
        }
    }
}
