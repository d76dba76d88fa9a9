using System.Runtime.InteropServices;

// a connection point as all players see it: its prop, the node's index in the prop and the point's index in the node
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct ConnectionPointNetworkIdentifier
{
    public PropNetworkIdentifier prop;
    public byte nodeIndex;
    public byte pointIndex;

    public ConnectionPointNetworkIdentifier(World world, ConnectionPoint* point)
    {
        Node* node = world.get(point->owner);
        this.prop = new PropNetworkIdentifier(world.get(node->owner));
        this.nodeIndex = (byte)node->indexInOwner;
        this.pointIndex = (byte)point->indexInOwner;
    }

    public ConnectionPoint* tryGet(World world)
    {
        Prop* p = prop.tryGet(world);
        if (p == null)
        {
            return null;
        }
        return world.tryGet(world.get(p->getNode(nodeIndex))->getConnectionPoint(pointIndex));
    }
}
