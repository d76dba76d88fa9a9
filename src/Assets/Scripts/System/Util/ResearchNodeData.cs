/// <summary>
/// Which ResearchId a research node holds.
/// </summary>
public struct ResearchNodeData
{
    public ResearchId researchId;
}
