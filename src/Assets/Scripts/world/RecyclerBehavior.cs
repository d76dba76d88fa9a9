/*
 * Shows a recycler prop's scrap input and output. Every twelfth tick, staggered per object, Update
 * copies the itemMaker counts and capacities into the input and output slots and refreshes the
 * visuals. The tooltip adds the shared status and fluid rows plus a scrap count. The recycler
 * reads as active only when its node is satisfied and some scrap is loaded.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RecyclerBehavior : PropBehaviour, IAmMovable, TooltipProvider {
    public StackOutputSlotContinuous outputSlot;
    public StackInputSlot inputSlot;

    public RecyclerBehavior() : base(PropPrototypeId.Recycler) {

    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    public override unsafe void Update() {
        base.Update();

        // Same staggered one-in-twelve tick throttle as the other props, applied after the base
        // Update.
        var tickrate = 12ul;
        if ((ulong)gameObject.GetInstanceID()%tickrate != SystemHolder.instance.world.data.currentTick%tickrate) {
            return;
        }

        // Returns early when the handle no longer refers to a live recycler.
        var prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.Recycler);
        if (prop == null) {
            return;
        }

        outputSlot.SetAmount(prop->data.itemMaker.storedCount);
        inputSlot.SetAmount(prop->data.itemMaker.inputCount);
        outputSlot.maxAmount = prop->data.itemMaker.maxStored;
        inputSlot.maxAmount = prop->data.itemMaker.maxInput;

        updateVisualisation();
    }

    public override TooltipElement createTooltip()
    {
        var tooltip = base.createTooltip();

        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);

        var scrapCountElement = new StatusElement
        {
            name = "scrap",
            title = "Item Scrap"
        };
        scrapCountElement.AddToClassList("tooltip_list_item");
        tooltip.Add(scrapCountElement);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);

        
        var prop = propHandle.p;
        var node = prop->getNode(0).p;

        var status = tooltip.Q<StatusElement>("scrap");
        // For example, inputCount 3 and maxInput 10 display as "3 / 10" and count as correct; 0
        // loaded scrap counts as incorrect.
        status.status = $"{prop->data.itemMaker.inputCount} / {prop->data.itemMaker.maxInput}";
        status.SetCorrectness(prop->data.itemMaker.inputCount > 0);

        var activeStatus = tooltip.Q<StatusElement>("satisfied");
        // A satisfied node with no scrap still reads "Inactive".
        activeStatus.status = node->satisfied && prop->data.itemMaker.inputCount > 0 ? "Active" : "Inactive";
        activeStatus.SetCorrectness(node->satisfied && prop->data.itemMaker.inputCount > 0);

        
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
