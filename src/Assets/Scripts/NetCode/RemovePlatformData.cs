/*
 * Packed network payload naming the platform prop to remove.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RemovePlatformData
{
    public PropNetworkIdentifier platform;
}
