using System.Runtime.InteropServices;

// a pipe between two free points; noCost is the pipe tool's DEBUG_NO_COST
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ConnectPipeData
{
    public ConnectionPointNetworkIdentifier a;
    public ConnectionPointNetworkIdentifier b;
    public bool noCost;
}
