using System.Runtime.InteropServices;

// the pipe at this end (the point and the point it is connected to); detach: the pipe tool goes on building from
// this point, so its sphere stays even with no pipe left
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RemovePipeData
{
    public ConnectionPointNetworkIdentifier point;
    public bool detach;
}
