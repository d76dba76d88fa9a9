/*
 * Packed action data: the prototype to place, its position and Euler rotation.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PlacePropWithCostData
{
    public PropPrototypeId propPrototypeId;
    public Vec3f position;
    public Vec3f eulerRotation;
}
