using System;
using System.Runtime.InteropServices;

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
            totalSize += v.length - Marshal.SizeOf<PacketChunkHeader>();
        }

        byte[] arr = new byte[totalSize];

        int currIdx = 0;
        
        // reassemble the packet
        foreach (var r in parts)
        {
            // copy the chunk into our buffer
            Span<byte> allBytes = r.bytes.Slice(Marshal.SizeOf<PacketChunkHeader>());
            Span<byte> targetBuffer = new Span<byte>(arr, currIdx, allBytes.Length);
            allBytes.CopyTo(targetBuffer);

            currIdx += allBytes.Length;
        }

        // reset
        parts = null;

        ReassembledPacketData packetData = new ReassembledPacketData {
            data = arr,
            packetIndex = currentPacketIndex
        };

        return packetData;
    }

    // stores a part of a chunked packet; a part of a newer packet starts that packet over, a stale part is dropped
    public void addPart(PacketChunk chunk)
    {
        if (chunk.length < Marshal.SizeOf<PacketChunkHeader>()) return;
        PacketChunkHeader header = MemoryMarshal.Read<PacketChunkHeader>(chunk.bytes);
        uint packetIndex = (uint)header.packetIndex;
        int partIndex = (int)header.partIndex;
        int partCount = (int)header.partCount;
        if (partCount <= 0 || partIndex < 0 || partIndex >= partCount) return;
        if (packetIndex < currentPacketIndex) return;
        if (parts == null || packetIndex > currentPacketIndex)
        {
            currentPacketIndex = packetIndex;
            parts = new PacketChunk[partCount];
        }
        if (parts.Length != partCount) return;
        parts[partIndex] = chunk;
    }

}
