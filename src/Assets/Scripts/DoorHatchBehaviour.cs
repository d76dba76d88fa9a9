/// <summary>
/// Hatch door that opens by DoorBehaviour's item and fluid rules and holds an openSocket reference.
/// </summary>
public class DoorHatchBehaviour : DoorBehaviour
{
    public ItemSocket openSocket;

    public DoorHatchBehaviour() : base(PropPrototypeId.DoorHatch)
    {
    }
}
