/*
 * Runs the host side of a networked game. The constructor starts networkThreadLoop on its own
 * thread. Each update keeps, under `mutex`, a world save made at most every 100 ms and the current
 * player list, so the network thread can read them. It then merges each client's latest packet,
 * meaning its player data and any input actions not yet applied. Last, it clears player slots
 * whose id belongs neither to the host nor to a connected client. `clients` is locked while it is
 * read because the network thread shares it.
 */
using shortid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

public partial class Server : NetworkManager
{
    long lastDumpTimeMs = -10000;
    byte[] lastDump;
    /// <summary>
    /// Guards lastDump and lastPlayerDataList, which update writes on the main thread.
    /// </summary>
    object mutex = new object();

    PlayerDataList lastPlayerDataList;

    Dictionary<NetUid, ClientData> clients = new Dictionary<NetUid, ClientData>();

    public Server()
    {
        UnityEngine.Debug.Log("Server is running...");
        networkThread = new Thread(() =>
        {
            networkThreadLoop();
        });
        networkThread.Start();
    }

    private class ClientData : ICloneable
    {
        /// <summary>
        /// Holds one connected client's address, the time and contents of its last packet, and how
        /// many of its input actions have been applied so far.
        /// </summary>
        public IPEndPoint endPoint;
        public long lastMessageReceivedMs = -1;
        public ClientToServerPacket lastReceivedPacket;
        public int processedInputActionCount;

        /// <summary>
        /// Builds a new instance with each field copied over.
        /// </summary>
        public ClientData Clone()
        {
            return new ClientData
            {
                endPoint = endPoint,
                lastMessageReceivedMs = lastMessageReceivedMs,
                lastReceivedPacket = lastReceivedPacket,
                processedInputActionCount = processedInputActionCount
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    private struct LocalClientData
    {
        public IPEndPoint endPoint;
        public int processedInputActionCount;
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        inputActionManager.moveMyActions();

        long nowMs = getTimeMs();
        if (nowMs - lastDumpTimeMs >= 100)
        {
            lastDumpTimeMs = nowMs;
            lock (mutex)
            {
                lastDump = world.save();
            }
        }

        lock (mutex)
        {
            lastPlayerDataList = world.data.players;
        }

        // server also receives updated data from ourself, so it can be found in the player list
        PlayerData playerData = new PlayerData(SystemHolder.instance.playerId, SystemHolder.instance.playerObject);
        NetworkManager.updatePlayerData(world, playerData);

        lock (clients)
        {
            foreach (var kvp in clients)
            {
                ClientData clientData = kvp.Value;

                // The client's last player data is applied on every update, even when no new
                // packet has come in.
                NetworkManager.updatePlayerData(world, clientData.lastReceivedPacket.playerData);

                int firstEmptySpace = 0;
                for (; firstEmptySpace < ClientToServerPacket.ActionCount; firstEmptySpace++)
                {
                    if (clientData.lastReceivedPacket[firstEmptySpace].type == InputActionType.None)
                    {
                        break;
                    }
                }

                int numberOfActions = clientData.lastReceivedPacket.actionsSentCount;
                // The packet holds the client's most recent actions in its first filled slots, and
                // actionsSentCount is the client's running total. So slot 0 holds action number
                // total minus filled slots. Example: total 10 with 3 filled slots puts action 7 in
                // slot 0. With 8 already applied, the loop adds actions 8 and 9 from slots 1 and
                // 2.
                int firstActionIndex = numberOfActions - firstEmptySpace;
                // actions before the packet's first slot are gone: go on from there
                clientData.processedInputActionCount = Math.Max(clientData.processedInputActionCount, firstActionIndex);
                for (int i = clientData.processedInputActionCount; i < clientData.lastReceivedPacket.actionsSentCount; i++)
                {
                    int index = i - firstActionIndex;
                    UnityEngine.Debug.Log("Add input action " + clientData.lastReceivedPacket[index].type);
                    inputActionManager.inputActions.Add(clientData.lastReceivedPacket[index]);
                    clientData.processedInputActionCount++;
                }
            }

            // a client that timed out has left: its player slot is freed
            for (int i = 0; i < PlayerDataList.Count; i++)
            {
                // Runs while `clients` is still locked, so it sees the same client set as the
                // merge above.
                NetUid id = world.data.players.get(i).id;
                if (!id.Equals(NetUid.Empty) && !id.Equals(SystemHolder.instance.playerId) && !clients.ContainsKey(id))
                {
                    world.data.players.set(i, default(PlayerData));
                }
            }
        }
    }
}
