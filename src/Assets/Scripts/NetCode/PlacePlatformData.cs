using System.Runtime.InteropServices;

// a platform segment between two ends; an end that is a position makes a platform there unless one is there already
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PlacePlatformData
{
    public PlatformPointNetworkIdentifier start;
    public PlatformPointNetworkIdentifier end;
}
