/*
 * Packed network payload naming the broken pipe prop to remove.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RemoveBrokenPipeData
{
    public PropNetworkIdentifier prop;
}
