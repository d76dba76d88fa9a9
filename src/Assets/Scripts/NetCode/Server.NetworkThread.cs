/*
 * Runs the server's UDP loop until done is set, then closes the socket. At each send interval it
 * takes the latest world dump and player list under mutex and drops clients that have gone silent.
 * It then sends each remaining client the dump in checksummed chunks, plus a ServerToClient packet
 * with the player list and how many of that client's actions were processed. Between sends it
 * waits briefly for one datagram; a valid ClientToServer packet adds or refreshes its sender in
 * clients, which is guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;

public partial class Server
{
    public const int port = 1337;
    /// <summary>
    /// 33 ms between sends, about 30 sends a second.
    /// </summary>
    const long sendIntervalMs = 33;
    /// <summary>
    /// A client with no valid packet for over 3000 ms is dropped at the next send.
    /// </summary>
    const long clientTimeoutMs = 3000;

    private unsafe void networkThreadLoop()
    {
        var udp = new UdpClient(port);
        long lastServerSendTime = 0;
        ulong lastServerToClientPacketIndex = 0;
        // All chunks of one dump share this index; a new dump gets the next one.
        uint lastWorldPacketIndex = 0;
        byte[] lastSentDump = null;

        // With no datagram after 2 ms, Receive throws SocketException, so the loop soon gets back
        // to send timing and the done check.
        udp.Client.ReceiveTimeout = 2;
        udp.Client.SendTimeout = 5000;
        while (!done)
        {
            var nowTime = getTimeMs();
            if (nowTime - lastServerSendTime >= sendIntervalMs)
            {
                byte[] dump;
                PlayerDataList[] playerDataList = new PlayerDataList[1];
                lock (mutex)
                {
                    dump = lastDump;
                    playerDataList[0] = lastPlayerDataList;
                }
                // This compares references: only a new array in lastDump counts as a new dump,
                // whatever its bytes.
                if (dump != lastSentDump)
                {
                    lastSentDump = dump;
                    lastWorldPacketIndex++;
                }

                List<LocalClientData> localClients;
                lock (clients)
                {
                    // ToList collects the ids first, so removing them does not change the
                    // dictionary while it is being enumerated.
                    foreach (var id in clients.Where(x => nowTime - x.Value.lastMessageReceivedMs > clientTimeoutMs).Select(x => x.Key).ToList())
                    {
                        Debug.Log("Client " + id + " timed out");
                        clients.Remove(id);
                    }
                    // These copies let the sends below run outside the clients lock.
                    localClients = clients.Values.Select(x => new LocalClientData { endPoint = x.endPoint, processedInputActionCount = x.processedInputActionCount }).ToList();
                }

                foreach (var client in localClients)
                {
                    // the world dump, in parts
                    if (dump != null)
                    {
                        int headerSize = sizeof(PacketChunkHeader);
                        int partSize = PacketChunk.maxPacketSize - headerSize;
                        // This is ceiling division. With partSize 1000, a 2500-byte dump gives
                        // (2500 + 999) / 1000 = 3 parts, the last holding 2500 - 2000 = 500 bytes.
                        // partIndex and partCount are ushorts, so a dump must fit in 65535 parts.
                        int partCount = (dump.Length + partSize - 1) / partSize;
                        for (int i = 0; i < partCount; i++)
                        {
                            int size = Math.Min(partSize, dump.Length - i * partSize);
                            var chunk = new PacketChunk(headerSize + size);
                            var header = new PacketChunkHeader
                            {
                                packetType = PacketType.Chunk,
                                packetIndex = lastWorldPacketIndex,
                                partIndex = (ushort)i,
                                partCount = (ushort)partCount
                            };
                            // The header takes the first headerSize bytes, and the dump slice
                            // follows it.
                            MemoryMarshal.Write(chunk.bytes, in header);
                            dump.AsSpan(i * partSize, size).CopyTo(chunk.bytes.Slice(headerSize));
                            // The checksum is added only once the payload is in place, so it
                            // covers the payload.
                            chunk.addChecksum();
                            udp.Send(chunk.allBytesTuple.Item1, chunk.allBytesTuple.Item2, client.endPoint);
                        }
                    }

                    // the player list and how many of this client's actions we have
                    var packet = new ServerToClientPacket[1];
                    packet[0].packetType = PacketType.ServerToClient;
                    // One counter serves every client, so each client sees rising but not
                    // consecutive indices.
                    packet[0].packetIndex = ++lastServerToClientPacketIndex;
                    packet[0].actionsReceivedCount = client.processedInputActionCount;
                    packet[0].playerDataList = playerDataList[0];
                    var packetChunk = new PacketChunk(sizeof(ServerToClientPacket));
                    fixed (ServerToClientPacket* p = packet)
                    {
                        // The fixed block pins the one-element array while its struct bytes are
                        // copied into the packet buffer.
                        Marshal.Copy(new IntPtr(p), packetChunk.allBytesTuple.Item1, 0, sizeof(ServerToClientPacket));
                    }
                    packetChunk.addChecksum();
                    udp.Send(packetChunk.allBytesTuple.Item1, packetChunk.allBytesTuple.Item2, client.endPoint);
                }
                // nowTime comes from the start of this pass, so the interval runs from when
                // sending began.
                lastServerSendTime = nowTime;
            }


            IPEndPoint remote = null;
            byte[] buffer = null;
            try
            {
                buffer = udp.Receive(ref remote);
            } catch (SocketException)
            {
            }
            if (buffer != null)
            {
                var chunk = new PacketChunk(buffer);
                // The length check makes sure the buffer holds a whole ClientToServerPacket before
                // it is read through the pointer.
                if (chunk.checkValid() && chunk.getPacketType() == PacketType.ClientToServer && buffer.Length >= sizeof(ClientToServerPacket))
                {
                    fixed (byte* x = buffer)
                    {
                        ClientToServerPacket* received = (ClientToServerPacket*)x;
                        lock (clients)
                        {
                            // Clients are keyed by the player id in the packet, not by address, so
                            // a known player sending from a new address only updates endPoint.
                            if (!clients.TryGetValue(received->playerData.id, out ClientData clientData))
                            {
                                Debug.Log("Client " + received->playerData.id + " connected from " + remote);
                                clientData = new ClientData();
                                clients[received->playerData.id] = clientData;
                            }
                            clientData.endPoint = remote;
                            clientData.lastMessageReceivedMs = nowTime;
                            // The whole packet struct is copied out, so it stays valid after the
                            // buffer goes.
                            clientData.lastReceivedPacket = *received;
                        }
                    }
                }
            }
        }
        udp.Dispose();
        Debug.Log("SERVER worker end");
    }
}
