/// <summary>
/// Item a junk piece gives, the item it needs, and its mesh index.
/// </summary>
public struct JunkData
{
    public InventoryItemPrototypeId givenItem;
    public InventoryItemPrototypeId neededItem;
    public int meshIndex;
}
