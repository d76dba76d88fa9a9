using System.Runtime.InteropServices;

// a pipe from a free point to a new IntermediatePipeSphere at position; noCost is the pipe tool's DEBUG_NO_COST
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PlacePipeSphereData
{
    public ConnectionPointNetworkIdentifier from;
    public Vec3f position;
    public bool noCost;
}
