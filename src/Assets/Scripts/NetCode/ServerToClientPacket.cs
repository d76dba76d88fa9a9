/*
 * Packed server message: type, packet index, received actions count and all player slots.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerToClientPacket
{
    public PacketType packetType;
    public ulong packetIndex;
    public int actionsReceivedCount;
    public PlayerDataList playerDataList;
}
