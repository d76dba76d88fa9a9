/// <summary>
/// A telepad's group number, the one value it stores.
/// </summary>
public struct TelepadData
{
    public int group;
}
