using System;
using System.Diagnostics;
using System.Threading;

/// Singleplayer, Server or Client: moves input actions and player data between the players once a tick.
public abstract class NetworkManager : IDisposable
{
    protected Thread networkThread;
    public volatile bool done;
    public int playerIndex;

    /// <summary>
    /// One stopwatch shared by all managers, so getTimeMs counts from when this type was first
    /// used.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();

    public abstract void update(World world, InputActionManager inputActionManager);

    public static long getTimeMs()
    {
        return clock.ElapsedMilliseconds;
    }

    // Writes the player's slot of the player list, found by id, or else the first free slot.
    public static void updatePlayerData(World world, PlayerData playerData)
    {
        // A slot matching the id wins over an earlier free slot. If there is neither, the data is
        // not stored.
        int freeSlot = -1;
        for (int i = 0; i < PlayerDataList.Count; ++i)
        {
            NetUid id = world.data.players.get(i).id;
            if (id.Equals(playerData.id))
            {
                world.data.players.set(i, playerData);
                return;
            }
            if (freeSlot == -1 && id.Equals(NetUid.Empty))
            {
                freeSlot = i;
            }
        }
        if (freeSlot != -1)
        {
            world.data.players.set(freeSlot, playerData);
        }
    }

    public virtual void Dispose()
    {
        // done is volatile so the network thread sees it. Join blocks until that thread stops.
        done = true;
        if (networkThread != null && networkThread.IsAlive)
        {
            networkThread.Join();
        }
    }
}
