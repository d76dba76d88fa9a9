/*
 * Static game tables read by other code: machine maker goal juice, substrate research thresholds,
 * goal juice rates per fluid, pipe radii and research texts. Each table is built once, when
 * Constants is first used. Readonly fixes only the references, so an entry changed at run time
 * stays changed for every reader.
 */
using System.Collections.Generic;

public static class Constants
{
    // goal juice a machine maker gathers per machine (the first machine is ready at once)
    public const long machineMakerGoalJuiceNeeded = 600000;

    // research points at which each substrate becomes available; [0] = 0 gives the first at once,
    // the last is never reached so the count stops there
    public static readonly long[] substrateCosts = new long[]
    {
        0,
        60000,
        300000,
        1000000,
        3000000,
        10000000,
        30000000,
        100000000,
        long.MaxValue,
    };

    // goal juice per second that a satisfied goal sink node adds, by the fluid it takes (1000 = 1 effort)
    public static readonly Dictionary<FluidPrototypeId, long> goalSinkNodeValues = new Dictionary<FluidPrototypeId, long>
    {
        { FluidPrototypeId.None, 0 },
        { FluidPrototypeId.Aether, 1000 },
        { FluidPrototypeId.Drift, 1000 },
        { FluidPrototypeId.Echo, 1000 },
        { FluidPrototypeId.Glimmer, 1000 },
        { FluidPrototypeId.Spark, 1000 },
        { FluidPrototypeId.Void, 1000 },
        { FluidPrototypeId.FixFoam, 1000 },
        { FluidPrototypeId.Flux, 2000 },
        { FluidPrototypeId.Matter, 2000 },
        { FluidPrototypeId.Sludge, 5000 },
        { FluidPrototypeId.Chunks, 5000 },
        { FluidPrototypeId.Gel, 5000 },
        { FluidPrototypeId.Filament, 5000 },
        { FluidPrototypeId.Nanites, 10000 },
        { FluidPrototypeId.Endo, 10000 },
        { FluidPrototypeId.Exo, 10000 },
        { FluidPrototypeId.Neurogel, 10000 },
        { FluidPrototypeId.DataT1, 20000 },
        { FluidPrototypeId.DataT2, 40000 },
        { FluidPrototypeId.DataT3, 80000 },
        { FluidPrototypeId.DataT4, 160000 },
        { FluidPrototypeId.DataT5, 320000 },
    };

    /// <summary>
    /// The pipe tool reads this with the indexer for the start point's pipe type. It lifts a placed
    /// sphere off the surface by the radius and passes the radius to the path clearance test. A
    /// PipeType with no entry makes that lookup throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<PipeType, float> pipeTypeRadii = new Dictionary<PipeType, float>
    {
        { PipeType.Standard, 0.25f },
    };

    /// <summary>
    /// Text for each research. Reading it with the indexer for a ResearchId that has no entry
    /// throws KeyNotFoundException rather than giving null.
    /// </summary>
    public static readonly Dictionary<ResearchId, string> researchDescriptions = new Dictionary<ResearchId, string>
    {
        { ResearchId.Base, "The ship's basic systems." },
        { ResearchId.Pipes, "Unlocks Obtainium at the Vending Machine." },
        { ResearchId.Platforms, "Unlocks Platforms and the platform tool." },
        { ResearchId.OrganicsProcessing, "Unlocks the Congealer, the Loom and the Reducer." },
        { ResearchId.Nanites, "Unlocks the Nanite Press." },
        { ResearchId.Lights, "Unlocks Light Units and the light tool." },
        { ResearchId.OverrideModules, "Unlocks Override Modules, which open high security doors." },
        { ResearchId.HackSpikes, "Unlocks Hack Spikes, which open locked doors." },
        { ResearchId.PowerCellManufacture, "Unlocks Power Cells, which upgrade machines." },
        { ResearchId.DisintegrationTool, "Unlocks Disintegrator Charges and the disintegration tool." },
        { ResearchId.FixFoamHarvesting, "Unlocks the Consolidator, which turns FixFoam into Scrap." },
        { ResearchId.MachineMoving, "Unlocks the move tool, which moves machines." },
    };
}
