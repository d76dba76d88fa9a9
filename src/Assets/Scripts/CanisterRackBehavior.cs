/// <summary>
/// Prop for the CanisterRack prototype, with all its logic inherited from the base class.
/// </summary>
public class CanisterRackBehavior : RefreshableLootBehavior
{
    public CanisterRackBehavior() : base(PropPrototypeId.CanisterRack)
    {
    }
}
