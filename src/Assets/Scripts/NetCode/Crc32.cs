// CRC-32 as libiberty's xcrc32 computes it: MSB first, polynomial 0x04C11DB7, no reflection, no final xor
public static class Crc32
{
    static readonly uint[] table = makeTable();

    static uint[] makeTable()
    {
        uint[] t = new uint[256];
        for (uint i = 0; i < 256; i++)
        {
            uint c = i << 24;
            for (int j = 0; j < 8; j++)
            {
                c = (c & 0x80000000) != 0 ? (c << 1) ^ 0x04C11DB7 : c << 1;
            }
            t[i] = c;
        }
        return t;
    }

    public static uint xcrc32(System.Span<byte> bytes, uint init)
    {
        uint crc = init;
        foreach (byte b in bytes)
        {
            crc = (crc << 8) ^ table[((crc >> 24) ^ b) & 255];
        }
        return crc;
    }
}
