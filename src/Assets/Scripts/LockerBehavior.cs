/// <summary>
/// Openable prop for the Locker prototype, with all logic inherited.
/// </summary>
public class LockerBehavior : OpenableBehavior
{
    public LockerBehavior() : base(PropPrototypeId.Locker)
    {
    }
}
