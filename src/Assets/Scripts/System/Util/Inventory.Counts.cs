public unsafe partial struct Inventory
{
    public int getCount(InventoryItemPrototypeId id)
    {
        SUtil.ReleaseAssert((int)id < (int)InventoryItemPrototypeId.MAX_VALUE);
        return _count[(int)id];
    }

    // setting a count marks the item as seen (None never is)
    public void setCount(InventoryItemPrototypeId id, int value)
    {
        SUtil.ReleaseAssert((int)id < (int)InventoryItemPrototypeId.MAX_VALUE);
        _count[(int)id] = value;
        if (id != InventoryItemPrototypeId.None)
        {
            // Seen flags use one bit per id, eight per byte: id 10 sets bit 10 % 8 = 2 of byte 10
            // / 8 = 1.
            _seen[(int)id / 8] |= (byte)(1 << ((int)id % 8));
        }
    }

    public bool getSeen(InventoryItemPrototypeId id)
    {
        // Unlike the asserts in getCount and setCount, an out-of-range id or None gives false
        // here.
        return id != InventoryItemPrototypeId.None && (int)id < (int)InventoryItemPrototypeId.MAX_VALUE && (_seen[(int)id / 8] & (1 << ((int)id % 8))) != 0;
    }
}
