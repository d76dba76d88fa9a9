using System.Runtime.InteropServices;

// starts each part of a packet sent in chunks (the world dump)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PacketChunkHeader
{
    public PacketType packetType;
    public uint packetIndex;
    public ushort partIndex;
    public ushort partCount;
}
