/*
 * Wraps a byte array holding a packet payload followed by a 4-byte CRC32 trailer. `length` counts
 * only the payload. `bytes` views the payload, and `allBytes` and `allBytesTuple` also take in the
 * trailer for sending. A sender sets `length`, fills the payload and then calls addChecksum. A
 * receiver builds the chunk from the received array and calls checkValid before reading the packet
 * type.
 */
using System;

public class PacketChunk
{
    public const int maxPacketSize = 1450;

    private byte[] _bytes;
    private int _length;

    public int length
    {
        get
        {
            return _length;    
        }
        set
        {
            // Rejects any length that leaves no room for the 4 trailer bytes; with the default
            // 1454-byte array the largest allowed length is 1450.
            if (value > _bytes.Length - 4)
            {
                throw new Exception();
            }
            _length = value;
        }
    }

    public Span<byte> bytes
    {
        get
        {
            return new Span<byte>(_bytes, 0, length);
        }
    }
    public Span<byte> allBytes
    {
        get
        {
            return new Span<byte>(_bytes, 0, length + 4);
        }
    }

    public Tuple<byte[], int> allBytesTuple
    {
        get
        {
            return new Tuple<byte[], int>(_bytes, length + 4);
        }
    }

    public PacketChunk(byte[] bytesIn = null)
    {
        if (bytesIn != null)
        {
            _bytes = bytesIn;
            // A received array is read as payload plus trailer, so a 10-byte array gives a payload
            // length of 6.
            length = _bytes.Length - 4;
        }
        else
        {
            _bytes = new byte[maxPacketSize + 4];
        }
    }

    public PacketChunk(int size) : this(null)
    {
        length = size;
    }

    public void addChecksum()
    {
        // The CRC covers only the payload and is written right after it, in BitConverter's
        // platform byte order, so checkValid must compute it the same way.
        Buffer.BlockCopy(BitConverter.GetBytes(Crc32.xcrc32(bytes, 0xffffffff)), 0, _bytes, length, 4);
    }

    public bool checkValid()
    {
        if (length > maxPacketSize)
        {
            return false;
        }

        byte[] expectedHashBytes = BitConverter.GetBytes(Crc32.xcrc32(bytes, 0xffffffff));
        // The trailer is read from just past the payload, where addChecksum put it.
        Span<byte> receivedHashBytes = new Span<byte>(_bytes, length, 4);

        return expectedHashBytes.AsSpan().SequenceEqual(receivedHashBytes);
    }

    public PacketType getPacketType()
    {
        if (length < 5) // At least: (index: 1) + (message: 4)
        {
            return PacketType.Invalid;
        }

        return (PacketType)bytes[0];
    }
}
