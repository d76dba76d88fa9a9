/*
 * Tests chunk reassembly on its own and the UDP server and client against each other on loopback.
 * part builds a chunk as a sender does (header, payload, checksum) and wraps a copy of its bytes
 * as a received datagram. The server tests bind the fixed Server.port and set the process-wide
 * SystemHolder, so they wait for the port and run one at a time. Server and client are pumped
 * alternately from the test thread, with SystemHolder.playerId switched to whichever side is
 * updating.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestWorld;

// SystemHolder.instance is one for the whole process: tests that set it must not run side by side
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class NetworkTests
{
    // a part of a chunked packet, as the client receives it
    static PacketChunk part(uint packet, int index, int count, params byte[] payload)
    {
        // Room for exactly the header and the payload; addChecksum then fills in the checksum.
        var chunk = new PacketChunk(sizeof(PacketChunkHeader) + payload.Length);
        // Part index and count are stored as ushort.
        var header = new PacketChunkHeader { packetType = PacketType.Chunk, packetIndex = packet, partIndex = (ushort)index, partCount = (ushort)count };
        MemoryMarshal.Write(chunk.bytes, in header);
        payload.CopyTo(chunk.bytes.Slice(sizeof(PacketChunkHeader)));
        chunk.addChecksum();
        // The receiver gets a copy of allBytes, the whole chunk after the checksum is added.
        return new PacketChunk(chunk.allBytes.ToArray());
    }

    [Fact]
    public void ReassemblesPartsInOrderAndOutOfOrder()
    {
        var buffer = new ReassemblyBuffer();
        buffer.addPart(part(1, 0, 2, 1, 2));
        // Popping returns nothing until every part has come; once popped, the packet is gone.
        Assert.Null(buffer.tryPopReassembled());
        buffer.addPart(part(1, 1, 2, 3));
        var packet = buffer.tryPopReassembled();
        Assert.Equal(new byte[] { 1, 2, 3 }, packet.data);
        Assert.Equal(1u, packet.packetIndex);
        Assert.Null(buffer.tryPopReassembled());

        buffer.addPart(part(4, 2, 3, 5));
        buffer.addPart(part(4, 0, 3, 1));
        buffer.addPart(part(4, 1, 3, 3));
        // Parts arriving as 2, 0, 1 still join in index order.
        Assert.Equal(new byte[] { 1, 3, 5 }, buffer.tryPopReassembled().data);
    }

    [Fact]
    public void NewerPacketStartsOverAndStaleOrMisfitPartsAreDropped()
    {
        var buffer = new ReassemblyBuffer();
        buffer.addPart(part(1, 0, 2, 1));
        buffer.addPart(part(2, 0, 2, 7));
        buffer.addPart(part(1, 1, 2, 2));
        // Part 0 of packet 2 drops packet 1's partial data, so packet 1's late part 1 completes
        // nothing.
        Assert.Null(buffer.tryPopReassembled());
        buffer.addPart(part(2, 1, 2, 8));
        var packet = buffer.tryPopReassembled();
        Assert.Equal(new byte[] { 7, 8 }, packet.data);
        Assert.Equal(2u, packet.packetIndex);

        // a part whose index or count does not fit its packet is dropped too
        buffer.addPart(part(3, 2, 2, 9));
        buffer.addPart(part(3, 0, 2, 1));
        buffer.addPart(part(3, 1, 3, 5));
        Assert.Null(buffer.tryPopReassembled());
        buffer.addPart(part(3, 1, 2, 2));
        Assert.Equal(new byte[] { 1, 2 }, buffer.tryPopReassembled().data);
    }

    // the player as the program makes it: a GameObject with the controller and its camera
    static FirstPersonController player()
    {
        var player = new GameObject("Player");
        var camera = new GameObject("Camera");
        camera.transform.SetParent(player.transform, false);
        // Controller on the root, camera on a child, as the other tests expect.
        var fpc = player.AddComponent<FirstPersonController>();
        fpc.characterCamera = camera.AddComponent<Camera>();
        return fpc;
    }

    // waits, bounded, until no server of an earlier test holds the game's port
    static void waitForFreePort()
    {
        var clock = Stopwatch.StartNew();
        while (true)
        {
            // Binding the port and releasing it shows it is free; a SocketException retries every
            // 50 ms, and after 5 s the filter fails so the exception ends the test.
            try { new UdpClient(Server.port).Dispose(); return; }
            catch (SocketException) when (clock.ElapsedMilliseconds < 5000) { Thread.Sleep(50); }
        }
    }

    /// <summary>
    /// Checks every player slot, used or not, for the id.
    /// </summary>
    static bool lists(World world, NetUid id) => Enumerable.Range(0, PlayerDataList.Count).Any(i => world.data.players.get(i).id == id);

    static int buyActions(InputActionManager actions) => actions.inputActions.Count(a => a.type == InputActionType.BuyItem);

    [Fact]
    public void ServerAndClientExchangeAWorldAndAnAction()
    {
        // The server world has the goals and 42 Obtainium, the client world starts empty, and the
        // client queues one purchase to send.
        var serverWorld = new World();
        addGoals(serverWorld);
        serverWorld.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 42);
        var clientWorld = new World();
        SystemHolder h = holder(serverWorld);
        h.playerObject = player();
        NetUid serverId = new NetUid(Guid.NewGuid()), clientId = new NetUid(Guid.NewGuid());
        var serverActions = new InputActionManager();
        var clientActions = new InputActionManager();
        clientActions.add(new BuyItemData { itemToBuy = InventoryItemPrototypeId.Obtainium });

        waitForFreePort();
        using var server = new Server();
        h.playerId = clientId;
        using var client = new Client("127.0.0.1");
        var clock = Stopwatch.StartNew();
        long syncedMs = -1;
        // after it all arrives, 200 ms more: the client resends the action until the server confirms it
        while (clock.ElapsedMilliseconds < 5000 && (syncedMs < 0 || clock.ElapsedMilliseconds - syncedMs < 200))
        {
            // SystemHolder is shared, so each side updates with its own id set.
            h.playerId = serverId;
            server.update(serverWorld, serverActions);
            h.playerId = clientId;
            client.update(clientWorld, clientActions);
            // Synced once the client has the server's inventory, both players are listed, and the
            // server has received the purchase.
            if (syncedMs < 0 && clientWorld.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) == 42
                && lists(clientWorld, serverId) && lists(clientWorld, clientId) && buyActions(serverActions) > 0)
            {
                syncedMs = clock.ElapsedMilliseconds;
            }
            Thread.Sleep(5);
        }
        Assert.True(syncedMs >= 0);
        Assert.Equal(serverWorld.props.slabs.sizeInBytes, clientWorld.props.slabs.sizeInBytes);
        // However often the client resent it, the server queued the purchase once.
        Assert.Equal(1, buyActions(serverActions));
        Assert.Equal(InventoryItemPrototypeId.Obtainium, serverActions.inputActions.First(a => a.type == InputActionType.BuyItem).buyItem.itemToBuy);
    }

    // packets the socket gets within ms
    static int receiveFor(UdpClient udp, int ms)
    {
        // A 50 ms timeout lets the loop check the clock; each timeout's SocketException is
        // ignored.
        udp.Client.ReceiveTimeout = 50;
        int count = 0;
        var clock = Stopwatch.StartNew();
        while (clock.ElapsedMilliseconds < ms)
        {
            IPEndPoint remote = null;
            try { udp.Receive(ref remote); count++; }
            catch (SocketException) { }
        }
        return count;
    }

    [Fact]
    public void ServerIgnoresADamagedPacketAndForgetsASilentClient()
    {
        Engine.DestroyScene();
        var world = new World();
        SystemHolder h = holder(world);
        (h.playerObject, h.playerId, h.liveListObject) = (player(), new NetUid(Guid.NewGuid()), new GameObject("LiveList"));
        var syncer = new OtherPlayerSyncer(world);
        var actions = new InputActionManager();
        waitForFreePort();
        using var server = new Server();
        using var udp = new UdpClient();
        udp.Connect("127.0.0.1", Server.port);
        // the client's 20th action, alone in the packet: the packets with the first 19 were lost
        var packet = new ClientToServerPacket { packetType = PacketType.ClientToServer, actionsSentCount = 20 };
        packet[0] = new BuyItemData { itemToBuy = InventoryItemPrototypeId.Obtainium };
        NetUid clientId = packet.playerData.id = new NetUid(Guid.NewGuid());
        // The packet goes as one chunk, sized exactly to the struct.
        var chunk = new PacketChunk(sizeof(ClientToServerPacket));
        MemoryMarshal.Write(chunk.bytes, in packet);
        chunk.addChecksum();
        byte[] good = chunk.allBytes.ToArray();
        byte[] damaged = (byte[])good.Clone();
        // Flipping one bit after the checksum was computed makes the two disagree.
        damaged[20] ^= 0x01;

        udp.Send(damaged, damaged.Length);
        // No reply within 300 ms shows the damaged packet was ignored; the good one draws replies.
        Assert.Equal(0, receiveFor(udp, 300));
        udp.Send(good, good.Length);
        Assert.True(receiveFor(udp, 300) > 0);
        // The update queues the received purchase, and the sync gives the new client an avatar.
        server.update(world, actions);
        syncer.sync();
        Assert.Equal(1, buyActions(actions));
        Assert.True(lists(world, clientId));
        Assert.Equal(1, h.liveListObject.transform.childCount); // its avatar

        // After 3.5 s of silence from the client, the server has stopped sending to it.
        receiveFor(udp, 3500);
        Assert.Equal(0, receiveFor(udp, 300));
        server.update(world, actions);
        syncer.sync();
        // A frame lets Unity finish destroying the removed avatar; the local player stays listed.
        Engine.Frame();
        Assert.False(lists(world, clientId));
        Assert.True(lists(world, h.playerId));
        Assert.Equal(0, h.liveListObject.transform.childCount);
    }
}
