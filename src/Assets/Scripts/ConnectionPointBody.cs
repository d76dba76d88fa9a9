using UnityEngine;

/// The visible end of a node where a pipe attaches. The editorOnly_ fields describe it to PropPrototypes;
/// at run time it finds its ConnectionPoint through the NodeBody that set it up.
public class ConnectionPointBody : MonoBehaviour
{
    public PipeType editorOnly_pipeType;
    public ConnectionPointType editorOnly_connectionPointType;
    public FluidPrototypeId editorOnly_fluidType;

    NodeBody owner;
    int indexInOwner;

    public void setup(NodeBody owner, int indexInOwner)
    {
        this.owner = owner;
        this.indexInOwner = indexInOwner;
    }

    public unsafe ConnectionPoint* getConnectionPoint()
    {
        return owner.getNode()->getConnectionPoint(indexInOwner).p;
    }
}
