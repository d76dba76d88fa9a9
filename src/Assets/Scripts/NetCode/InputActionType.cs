/// <summary>
/// The one-byte tag at the start of each InputAction; values count up from None = 0 in declaration
/// order, so reordering changes packet bytes.
/// </summary>
public enum InputActionType : byte
{
    None = 0, // an empty slot
    PlacePropWithCost,
    RemovePropWithCraftCostRefund,
    MoveProp,
    Disintegrate,
    CollectCollectable,
    SetPropUpgradeSlot,
    CollectMakerOutput,
    InsertMakerInput,
    BuyMachine,
    BuyItem,
    CycleGoalSinkInput,
    CollectSubstrate,
    ConnectPipe,
    PlacePipeSphere,
    RemovePipe,
    RemoveBrokenPipe,
    PlacePlatform,
    RemovePlatform,
}
