/// <summary>
/// World state: tick counters, dirty flag, inventory, research, goals and players.
/// </summary>
public struct WorldData
{
    public ulong currentTick;
    public ulong lastBucketUpdateTick;
    public bool dirty;
    public Inventory inventory;
    public ResearchData researchData;
    public GoalData goalData;
    public PlayerDataList players;
}
