using System.Runtime.InteropServices;

// a prop as all players see it: worlds are copied byte for byte, so the handle plus the prototype id identify it
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public unsafe struct PropNetworkIdentifier
{
    public PropHandle handle;
    public PropPrototypeId propPrototypeId;

    public PropNetworkIdentifier(PropBehaviour behaviour)
    {
        this.handle = behaviour.propHandle;
        this.propPrototypeId = behaviour.PropPrototypeId;
    }

    public PropNetworkIdentifier(Prop* prop)
    {
        this.handle = prop->getHandleToSelf();
        this.propPrototypeId = prop->prototypeId;
    }

    // the prop, if it is still allocated with that prototype
    public Prop* tryGet(World world) => world.tryGet(handle, propPrototypeId);
}
