/*
 * Packed action data: the prop to move, its new position and Euler rotation.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MovePropData
{
    public PropNetworkIdentifier prop;
    public Vec3f position;
    public Vec3f eulerRotation;
}
