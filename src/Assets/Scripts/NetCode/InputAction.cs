/*
 * A tagged union for one player action. A one-byte type sits at offset 0, and every data struct
 * overlays the others from offset 1, so only the member that type names holds meaning. Implicit
 * conversions from each data struct set the tag and that member together, so a caller can pass a
 * data struct wherever an InputAction is expected, such as a ClientToServerPacket slot. Pack = 1
 * leaves no padding, so the struct's bytes can be copied into a packet as they are.
 */
using System.Runtime.InteropServices;

// one player action: its type and, after it, the data of that type
[StructLayout(LayoutKind.Explicit, Pack = 1)]
public struct InputAction
{
    /// <summary>
    /// The packed size that ClientToServerPacket lays its action slots out with.
    /// ClientToServerPacket.slot asserts that sizeof(InputAction) equals it, so it must stay 1 plus
    /// the size of the largest data struct below.
    /// </summary>
    public const int SizeOf = 34;

    /// <summary>
    /// Read this first to learn which overlaid member is valid; a zeroed action has type 0.
    /// </summary>
    [FieldOffset(0)] public InputActionType type;
    /// <summary>
    /// All of these members share offset 1, so writing one overwrites the bytes of the others; read
    /// only the member that type names.
    /// </summary>
    [FieldOffset(1)] public PlacePropWithCostData placePropWithCost;
    [FieldOffset(1)] public RemovePropWithCraftCostRefundData removePropWithCraftCostRefund;
    [FieldOffset(1)] public MovePropData moveProp;
    [FieldOffset(1)] public DisintegrateData disintegrate;
    [FieldOffset(1)] public CollectCollectableData collectCollectable;
    [FieldOffset(1)] public SetPropUpgradeSlotData setPropUpgradeSlot;
    [FieldOffset(1)] public CollectMakerOutputData collectMakerOutput;
    [FieldOffset(1)] public InsertMakerInputData insertMakerInput;
    [FieldOffset(1)] public BuyMachineData buyMachine;
    [FieldOffset(1)] public BuyItemData buyItem;
    [FieldOffset(1)] public CycleGoalSinkInputData cycleGoalSinkInput;
    [FieldOffset(1)] public CollectSubstrateData collectSubstrate;
    [FieldOffset(1)] public ConnectPipeData connectPipe;
    [FieldOffset(1)] public PlacePipeSphereData placePipeSphere;
    [FieldOffset(1)] public RemovePipeData removePipe;
    [FieldOffset(1)] public RemoveBrokenPipeData removeBrokenPipe;
    [FieldOffset(1)] public PlacePlatformData placePlatform;
    [FieldOffset(1)] public RemovePlatformData removePlatform;

    /// <summary>
    /// Each conversion starts from a zeroed action, so bytes past the written member stay zero. For
    /// example, a MovePropData d becomes type MoveProp with moveProp = d.
    /// </summary>
    public static implicit operator InputAction(PlacePropWithCostData d) => new InputAction { type = InputActionType.PlacePropWithCost, placePropWithCost = d };
    public static implicit operator InputAction(RemovePropWithCraftCostRefundData d) => new InputAction { type = InputActionType.RemovePropWithCraftCostRefund, removePropWithCraftCostRefund = d };
    public static implicit operator InputAction(MovePropData d) => new InputAction { type = InputActionType.MoveProp, moveProp = d };
    public static implicit operator InputAction(DisintegrateData d) => new InputAction { type = InputActionType.Disintegrate, disintegrate = d };
    public static implicit operator InputAction(CollectCollectableData d) => new InputAction { type = InputActionType.CollectCollectable, collectCollectable = d };
    public static implicit operator InputAction(SetPropUpgradeSlotData d) => new InputAction { type = InputActionType.SetPropUpgradeSlot, setPropUpgradeSlot = d };
    public static implicit operator InputAction(CollectMakerOutputData d) => new InputAction { type = InputActionType.CollectMakerOutput, collectMakerOutput = d };
    public static implicit operator InputAction(InsertMakerInputData d) => new InputAction { type = InputActionType.InsertMakerInput, insertMakerInput = d };
    public static implicit operator InputAction(BuyMachineData d) => new InputAction { type = InputActionType.BuyMachine, buyMachine = d };
    public static implicit operator InputAction(BuyItemData d) => new InputAction { type = InputActionType.BuyItem, buyItem = d };
    public static implicit operator InputAction(CycleGoalSinkInputData d) => new InputAction { type = InputActionType.CycleGoalSinkInput, cycleGoalSinkInput = d };
    public static implicit operator InputAction(CollectSubstrateData d) => new InputAction { type = InputActionType.CollectSubstrate, collectSubstrate = d };
    public static implicit operator InputAction(ConnectPipeData d) => new InputAction { type = InputActionType.ConnectPipe, connectPipe = d };
    public static implicit operator InputAction(PlacePipeSphereData d) => new InputAction { type = InputActionType.PlacePipeSphere, placePipeSphere = d };
    public static implicit operator InputAction(RemovePipeData d) => new InputAction { type = InputActionType.RemovePipe, removePipe = d };
    public static implicit operator InputAction(RemoveBrokenPipeData d) => new InputAction { type = InputActionType.RemoveBrokenPipe, removeBrokenPipe = d };
    public static implicit operator InputAction(PlacePlatformData d) => new InputAction { type = InputActionType.PlacePlatform, placePlatform = d };
    public static implicit operator InputAction(RemovePlatformData d) => new InputAction { type = InputActionType.RemovePlatform, removePlatform = d };
}
