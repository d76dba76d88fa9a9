/// <summary>
/// Goal juice a machine maker holds and the last machine it created.
/// </summary>
public struct MachineMakerData
{
    public long storedGoalJuice;
    public PropHandle lastMachineCreated;
}
