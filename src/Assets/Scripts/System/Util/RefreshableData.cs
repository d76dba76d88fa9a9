/// <summary>
/// A refreshable giver's stock, cap, amount per pull, item and next refresh tick.
/// </summary>
public struct RefreshableData
{
    public ulong nextRefreshTick;
    public int storedAmount;
    public int maxAmount;
    public int amountPerPull;
    public InventoryItemPrototypeId givenItem;
}
