/// <summary>
/// Goal progress: life support left, research produced, substrates claimed, machines made, and
/// one-time visit and unlock flags.
/// </summary>
public struct GoalData
{
    public double lifeSupportPointsRemaining;
    public long researchPointsProduced;
    public int substratesClaimed;
    public int machinesMade;
    public bool hasEverUnlockedPipes;
    public bool hasBeenToSubstrateMaker;
    public bool hasBeenToMachineMaker;
    public bool hasBeenToLifeSupport;
    public bool lifeSupportHasBeenOverFirstThreshold;
}
