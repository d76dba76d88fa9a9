/// <summary>
/// Pass-through pipe prop that adds only a public accessor for its prop handle.
/// </summary>
public class PipePassThroughBehaviour : PropBehaviour
{
    public PipePassThroughBehaviour() : base(PropPrototypeId.PipePassThrough)
    {
    }

    public PropHandle GetHandle()
    {
        return this.propHandle;
    }
}
