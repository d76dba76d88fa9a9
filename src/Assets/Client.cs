/*
 * Runs the client side of a UDP game connection. A background thread sends the current input
 * packet about every 8 ms and receives world snapshots and server status. The game loop's update
 * applies what was received and refreshes the packet to send. Both sides share fields under one
 * lock: the thread writes lastWorldPacket, lastPlayerDataList and actionsConfirmedCount, and
 * update reads them and rebuilds clientPacket. Input actions stay in currentActions and are resent
 * with every packet until the server's received count covers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

public class Client : NetworkManager
{
    /// <summary>
    /// Guards every field that both the network thread and update touch.
    /// </summary>
    private object mutex = new object();

    private UdpClient udp;

    private List<InputAction> currentActions = new List<InputAction>();
    /// <summary>
    /// actionsGrabbedCount counts actions ever taken from the input manager and actionsPassedCount
    /// counts those dropped after confirmation, so currentActions holds the actions numbered from
    /// actionsPassedCount up to actionsGrabbedCount.
    /// </summary>
    private int actionsGrabbedCount = 0;
    private int actionsPassedCount = 0;
    private int actionsConfirmedCount = 0;

    /// <summary>
    /// A one-element array, so the struct can be pinned with fixed and copied out as raw bytes.
    /// </summary>
    private ClientToServerPacket[] clientPacket = new ClientToServerPacket[1];
    private ReassemblyBuffer.ReassembledPacketData lastWorldPacket = null;
    /// <summary>
    /// Starts at MaxValue, so the first received snapshot with any lower index is loaded.
    /// </summary>
    private UInt32 lastWorldPacketLoaded = UInt32.MaxValue;

    private ulong lastServerToClientPacketIndex = 0;

    private PlayerDataList lastPlayerDataList;

    public Client(string host) // host is ip address
    {
        Debug.Log("Connecting to " + host);
        // Built before the thread starts, so the first send carries player data instead of a
        // default packet.
        setupSendPacket();
        // First throws if the host resolves to no IPv4 address.
        var serverIP = Dns.GetHostAddresses(host).First(x => x.AddressFamily == AddressFamily.InterNetwork);
        var serverEndPoint = new IPEndPoint(serverIP, Server.port);
        udp = new UdpClient();
        udp.Connect(serverEndPoint);
        playerIndex = 1;
        
        networkThread = new Thread(new ThreadStart(networkThreadLoop));
        networkThread.Start();
    }

    public override void Dispose()
    {
        base.Dispose();
        udp.Dispose();
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        handleReceive(world);
        handleSend(world, inputActionManager);

    }

    private void handleReceive(World world)
    {
        ReassemblyBuffer.ReassembledPacketData worldPacket = null;
        PlayerDataList playerDataList;
        lock (mutex)
        {
            // Taking the packet and clearing the field hands each snapshot over once, and the
            // index check below also skips reloading an index already applied.
            worldPacket = lastWorldPacket;
            lastWorldPacket = null;
            playerDataList = lastPlayerDataList;
        }

        if (worldPacket != null && worldPacket.packetIndex != lastWorldPacketLoaded)
        {
            world.load(worldPacket.data);
            lastWorldPacketLoaded = worldPacket.packetIndex;

            

        }
        // Assigned every frame, even when no new snapshot arrived.
        world.data.players = playerDataList;
    }

    private void handleSend(World world, InputActionManager inputActionManager)
    {
        int localActionsConfirmedCount;
        lock (mutex)
        {
            localActionsConfirmedCount = actionsConfirmedCount;
        }

        // Example: the server confirms 5, actionsPassedCount is 3 and four actions are held, so
        // two are removed and actionsPassedCount becomes 5. The Count check stops removal once the
        // list is empty.
        while (localActionsConfirmedCount > actionsPassedCount && currentActions.Count > 0)
        {
            currentActions.RemoveAt(0);
            actionsPassedCount++;
        }
        // Refills free slots oldest-first, up to the packet's ActionCount.
        while (currentActions.Count < ClientToServerPacket.ActionCount && inputActionManager.myInputActions.Count > 0)
        {
            currentActions.Add(inputActionManager.myInputActions[0]);
            inputActionManager.myInputActions.RemoveAt(0);
            actionsGrabbedCount++;
        }

        setupSendPacket();
    }

    private unsafe void setupSendPacket()
    {
        lock (mutex)
        {
            // A fresh struct leaves slots beyond currentActions.Count empty instead of keeping old
            // actions.
            clientPacket[0] = new ClientToServerPacket();
            clientPacket[0].packetType = PacketType.ClientToServer;
            clientPacket[0].playerData = new PlayerData(SystemHolder.instance.playerId, SystemHolder.instance.playerObject);
            clientPacket[0].actionsSentCount = actionsGrabbedCount;
            for (int i = 0; i < currentActions.Count; i++)
            {
                clientPacket[0][i] = currentActions[i];
            }
        }
    }

    private unsafe void networkThreadLoop()
    {
        var reassemblyBuffer = new ReassemblyBuffer();
        long lastClientSendTime = 0;

        // The short receive timeout makes Receive return quickly, so the loop keeps its send
        // cadence. A timeout raises the SocketException that is swallowed below.
        udp.Client.ReceiveTimeout = 2;
        udp.Client.SendTimeout = 5000;
        while (!done)
        {
            var nowTime = getTimeMs();
            if (nowTime - lastClientSendTime >= 8)
            {
                var chunk = new PacketChunk(sizeof(ClientToServerPacket));
                lock (mutex)
                {
                    // The copy runs under the lock, so update cannot replace the packet partway
                    // through.
                    fixed (ClientToServerPacket* p = clientPacket)
                    {
                        Marshal.Copy(new IntPtr(p), chunk.allBytesTuple.Item1, 0, sizeof(ClientToServerPacket));
                    }
                }
                chunk.addChecksum();
                udp.Send(chunk.allBytesTuple.Item1, chunk.allBytesTuple.Item2);
                lastClientSendTime = nowTime;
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
                // Datagrams that fail the checksum are dropped.
                var valid = chunk.checkValid();
                if (valid)
                {
                    var type = chunk.getPacketType();
                    switch (type)
                    {
                        
                        case PacketType.Chunk:
                            // Snapshots arrive in parts. Only a complete one is published, and it
                            // replaces any snapshot update has not yet taken.
                            reassemblyBuffer.addPart(chunk);
                            var worldPacket = reassemblyBuffer.tryPopReassembled();
                            if (worldPacket != null)
                            {
                                lock (mutex)
                                {
                                    lastWorldPacket = worldPacket;
                                }
                            }
                            break;
                        case PacketType.ServerToClient:
                            // Datagrams too short for the struct are dropped before the bytes are
                            // reinterpreted as one.
                            if (buffer.Length < sizeof(ServerToClientPacket))
                            {
                                break;
                            }
                            fixed (byte* x = buffer)
                            {
                                ServerToClientPacket* received = (ServerToClientPacket*)x;
                                lock (mutex)
                                {
                                    // Only a strictly higher index is applied, so duplicate or
                                    // reordered older datagrams are ignored.
                                    if (lastServerToClientPacketIndex < received->packetIndex)
                                    {
                                        lastServerToClientPacketIndex = received->packetIndex;
                                        actionsConfirmedCount = received->actionsReceivedCount;
                                        lastPlayerDataList = received->playerDataList;
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

        }
        Debug.Log("CLIENT worker end");
    }
}
