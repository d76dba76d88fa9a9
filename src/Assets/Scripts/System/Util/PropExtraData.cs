using System.Runtime.InteropServices;

// per-prototype data of a prop; which member is in use depends on Prop.prototypeId
[StructLayout(LayoutKind.Explicit)]
public struct PropExtraData
{
    /// <summary>
    /// All members overlap at offset 0, so writing one overwrites the others and the size is that
    /// of the largest.
    /// </summary>
    [FieldOffset(0)] public RefreshableData refreshable;
    [FieldOffset(0)] public ItemMakerData itemMaker;
    [FieldOffset(0)] public MachineMakerData machineMaker;
    [FieldOffset(0)] public ResearchNodeData researchNode;
    [FieldOffset(0)] public JunkData junk;
    [FieldOffset(0)] public CollectableData collectable;
    [FieldOffset(0)] public TelepadData telepad;
    [FieldOffset(0)] public PlatformExtraData platform;
}
