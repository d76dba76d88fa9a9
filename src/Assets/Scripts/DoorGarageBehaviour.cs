/// <summary>
/// Garage door prop: InputDoorBehaviour constructed with the DoorGarage prototype id.
/// </summary>
public class DoorGarageBehaviour : InputDoorBehaviour
{
    public DoorGarageBehaviour() : base(PropPrototypeId.DoorGarage)
    {
    }
}
