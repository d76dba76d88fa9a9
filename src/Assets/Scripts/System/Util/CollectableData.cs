/// <summary>
/// The item a collectable gives and how many of it.
/// </summary>
public struct CollectableData
{
    public InventoryItemPrototypeId givenItem;
    public int amount;
}
