/// <summary>
/// Assigns new inventory item, fluid and prop prototype singletons, replacing any instances set by
/// an earlier call.
/// </summary>
public static class SystemInit
{
    public static void init()
    {
        InventoryItemPrototypes.instance = new InventoryItemPrototypes();
        FluidPrototypes.instance = new FluidPrototypes();
        PropPrototypes.instance = new PropPrototypes();
    }
}
