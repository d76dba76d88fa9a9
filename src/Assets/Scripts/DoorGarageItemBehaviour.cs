/// <summary>
/// Garage door that opens by DoorBehaviour's item and fluid rules and holds an openSocket
/// reference.
/// </summary>
public class DoorGarageItemBehaviour : DoorBehaviour
{
    public ItemSocket openSocket;

    public DoorGarageItemBehaviour() : base(PropPrototypeId.DoorGarageItem)
    {
    }
}
