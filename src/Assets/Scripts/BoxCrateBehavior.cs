/// <summary>
/// Openable prop for the BoxCrate prototype, with all logic inherited.
/// </summary>
public class BoxCrateBehavior : OpenableBehavior
{
    public BoxCrateBehavior() : base(PropPrototypeId.BoxCrate)
    {
    }
}
