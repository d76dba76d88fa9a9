/// <summary>
/// Single door prop: InputDoorBehaviour constructed with the DoorSingle prototype id.
/// </summary>
public class DoorSingleBehaviour : InputDoorBehaviour
{
    public DoorSingleBehaviour() : base(PropPrototypeId.DoorSingle)
    {
    }
}
