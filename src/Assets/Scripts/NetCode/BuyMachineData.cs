/*
 * Packed action data naming the machine prototype to buy and the maker prop.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BuyMachineData
{
    public PropPrototypeId machineToBuy;
    public PropNetworkIdentifier machineMaker;
}
