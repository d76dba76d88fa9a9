/// <summary>
/// Door prop for the DoorSingleItem prototype that adds an assignable item socket field.
/// </summary>
public class DoorSingleItemBehaviour : DoorBehaviour
{
    public ItemSocket openSocket;

    public DoorSingleItemBehaviour() : base(PropPrototypeId.DoorSingleItem)
    {
    }
}
