using System;
using System.Runtime.InteropServices;

/// <summary>
/// Collects the parts of one packet index at a time, in part order.
/// </summary>
public class ReassemblyBuffer
{
    public class ReassembledPacketData
    {
        public byte[] data;
        public uint packetIndex;
    }

    uint currentPacketIndex;
    PacketChunk[] parts;

    // returns a 'reassembled packet' if it is complete, or nothing if it is not
    public ReassembledPacketData tryPopReassembled()
    {
        if (parts == null) return null;
        int totalSize = 0;
        foreach (var v in parts)
        {
            if (v == null) return null; // packet has not finished arriving
            // A part's payload is its length minus the chunk header.
            totalSize += v.length - Marshal.SizeOf<PacketChunkHeader>();
        }

        byte[] packetBytes = new byte[totalSize];

        int currIdx = 0;
        
        // reassemble the packet
        foreach (var r in parts)
        {
            // copy the chunk into our buffer
            Span<byte> payload = r.bytes.Slice(Marshal.SizeOf<PacketChunkHeader>());
            Span<byte> targetBuffer = new Span<byte>(packetBytes, currIdx, payload.Length);
            payload.CopyTo(targetBuffer);

            currIdx += payload.Length;
        }

        // reset
        parts = null;

        ReassembledPacketData packetData = new ReassembledPacketData {
            data = packetBytes,
            packetIndex = currentPacketIndex
        };

        return packetData;
    }

    // stores a part of a chunked packet; a part of a newer packet starts that packet over, a stale part, or one
    // whose index or part count does not fit its packet, is dropped
    public void addPart(PacketChunk chunk)
    {
        // The header is read from the chunk's first bytes; MemoryMarshal.Read throws if the chunk
        // is shorter than the header.
        PacketChunkHeader header = MemoryMarshal.Read<PacketChunkHeader>(chunk.bytes);
        // Checking partIndex against partCount keeps the array write below in range.
        if (header.packetIndex < currentPacketIndex || header.partIndex >= header.partCount) return;
        if (parts == null || header.packetIndex > currentPacketIndex)
        {
            currentPacketIndex = header.packetIndex;
            parts = new PacketChunk[header.partCount];
        }
        // A part of the current packet that gives a different part count would not line up with
        // the stored parts.
        if (parts.Length != header.partCount) return;
        parts[header.partIndex] = chunk;
    }
}
