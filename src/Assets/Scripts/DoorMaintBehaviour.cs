/// <summary>
/// Door prop for the DoorMaint prototype that adds an assignable item socket field.
/// </summary>
public class DoorMaintBehaviour : DoorBehaviour
{
    public ItemSocket openSocket;

    public DoorMaintBehaviour() : base(PropPrototypeId.DoorMaint)
    {
    }
}
