/*
 * Packed payload setting one upgrade slot of a prop, by index, on or off.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SetPropUpgradeSlotData
{
    public PropNetworkIdentifier prop;
    public int index;
    public bool upgraded;
}
