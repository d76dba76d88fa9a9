/// <summary>
/// Prop for the LootablePanel prototype, with all logic inherited.
/// </summary>
public class LootablePanelBehavior : RefreshableLootBehavior
{
    public LootablePanelBehavior() : base(PropPrototypeId.LootablePanel)
    {
    }
}
