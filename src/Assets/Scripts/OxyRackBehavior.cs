/// <summary>
/// Prop for the OxyRack prototype, with all logic inherited.
/// </summary>
public class OxyRackBehavior : RefreshableLootBehavior
{
    public OxyRackBehavior() : base(PropPrototypeId.OxyRack)
    {
    }
}
