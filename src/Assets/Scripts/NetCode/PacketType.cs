// the first byte of every packet
public enum PacketType : byte
{
    Invalid = 0,
    ClientToServer = 1,
    ServerToClient = 2,
    Chunk = 3,
}
