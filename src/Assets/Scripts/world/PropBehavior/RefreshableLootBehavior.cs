/*
 * Mirrors a refreshable loot prop's simulation state into its scene objects and tooltip. Every
 * twelfth tick, staggered per object, Update copies the stored amount into the output slot,
 * refreshes the socket and sets a three-state ready indicator. The tooltip shows a countdown to
 * the next refresh, or a ready message once anything is stored. Disintegration is queued as an
 * input action and is allowed only while the inventory holds a disintegrator charge.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using Unity.Mathematics;

public class RefreshableLootBehavior : PropBehaviour, TooltipProvider, IDisintegrate {
    public ItemSocket openSocket;
    public StackOutputSlot outputSlot;
    public BaseStep readyIndicator;

    [FormerlySerializedAs("itemGiven")]
    public InventoryItemPrototypeId editorOnly_itemGiven = InventoryItemPrototypeId.Scrap;
    [FormerlySerializedAs("maxAmount")]
    public int editorOnly_maxAmount = 1;
    [FormerlySerializedAs("amountPerPull")]
    public int editorOnly_amountPerPull = 1;

    /// <summary>
    /// Takes the prototype id from the caller so subclasses such as the tool rack can bind their
    /// own prototype.
    /// </summary>
    public RefreshableLootBehavior(PropPrototypeId id) : base(id) {}

    public override unsafe void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);
        // The slot's capacity comes from the simulation's maxAmount on the prop, not from the
        // editor-only fields above.
        outputSlot.SetSlotMaxSize(propHandle.p->data.refreshable.maxAmount);

        if (readyIndicator == null) {
            return;
        }
        readyIndicator.Init();
    }

    public override unsafe void Update() {
        var tickrate = 12ul;
        // Runs only one tick in twelve, and the instance ID offsets which tick. For example, ID 25
        // gives 25 % 12 = 1, so it runs on ticks 1, 13, 25 and so on.
        if ((ulong)gameObject.GetInstanceID()%tickrate != SystemHolder.instance.world.data.currentTick%tickrate) {
            return;
        }

        // tryGet yields null once the handle no longer refers to a live prop of this prototype,
        // and the early return avoids dereferencing it.
        var prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if (prop == null) {
            return;
        }

        outputSlot.SetAmount(prop->data.refreshable.storedAmount);
        if (openSocket != null) {
            openSocket.UpdateVisuals();
        }

        updateStatusIndicator();
    }

    unsafe void updateStatusIndicator()
    {
        if (readyIndicator == null) {
            return;
        }

        var prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if (prop == null) {
            return;
        }

        // Full is tested before empty, so a prop with maxAmount 0 and storedAmount 0 shows state 2
        // rather than 0.
        var full = prop->data.refreshable.storedAmount == prop->data.refreshable.maxAmount;
        var empty = prop->data.refreshable.storedAmount == 0;
        if (full) {
            readyIndicator.SetState(2);
            return;
        }
        if (empty) {
            readyIndicator.SetState(0);
            return;
        }
        readyIndicator.SetState(1);
    }

    public override TooltipElement createTooltip()
    {
        var tooltip = base.createTooltip();

        // add timer to tooltip
        var timerElement = new Label();
        timerElement.name = "time";
        timerElement.AddToClassList("hudtext");
        tooltip.Add(timerElement);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        var prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId);
        if (prop == null) {
            return;
        }

        // Fallback text when no refresh is scheduled: 9000 ticks per unit pulled, divided by 60.
        // For example, amountPerPull 2 gives 18000 / 60 = 300.
        string respawnString = $"Respawns in {Utils.formatSecondsAsTime((ulong)(9000L * prop->data.refreshable.amountPerPull) / 60)}";
        // A nextRefreshTick of ulong.MaxValue means no refresh is pending; otherwise the remaining
        // ticks are divided by 60 for display.
        if (prop->data.refreshable.nextRefreshTick != ulong.MaxValue)
        {
            respawnString = $"Respawns in {Utils.formatSecondsAsTime((prop->data.refreshable.nextRefreshTick - SystemHolder.instance.world.data.currentTick) / 60)}";
        }

        var timerElement = tooltip.Q<Label>("time");
        // The class is removed first so "correct" does not linger after the stock is collected.
        timerElement.RemoveFromClassList("correct");
        // Any stored amount replaces the countdown with the ready text.
        if (prop->data.refreshable.storedAmount > 0)
        {
            timerElement.AddToClassList("correct");
            respawnString = "Ready for Collection";
        }
        timerElement.text = respawnString;
    }

    public void Disintegrate(InteractionMode interactionMode)
    {
        var data = new DisintegrateData();
        data.prop = new PropNetworkIdentifier(this);
        SystemHolder.instance.inputActionManager.add(data);
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        var world = SystemHolder.instance.world;
        // Disintegration needs at least one charge, and GetCost reports that same item.
        var chargeCount = world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge);
        return chargeCount > 0;
    }

    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.DisintegratorCharge;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
