/// <summary>
/// Research ids with explicit numbers, so each name keeps its value; Base is 0.
/// </summary>
public enum ResearchId
{
    Base = 0,
    Pipes = 1,
    Platforms = 2,
    OrganicsProcessing = 3,
    Nanites = 4,
    Lights = 5,
    OverrideModules = 6,
    HackSpikes = 7,
    PowerCellManufacture = 8,
    DisintegrationTool = 9,
    FixFoamHarvesting = 10,
    MachineMoving = 11,
}
