/*
 * Keeps a consolidator prop's output slot, optional working indicator and tooltip in step with the
 * simulation. A staggered Update copies the item maker's stored count and capacity into the slot,
 * and lights the indicator while any node is satisfied. The tooltip adds connection, storage and
 * time-until-full rows.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class ConsolidatorBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    public StackOutputSlotContinuous outputSlot;
    public BaseIndicator workingIndicator;

    public ConsolidatorBehaviour() : base(PropPrototypeId.Consolidator)
    {
    }

    public PropHandle GetHandle()
    {
        return this.propHandle;
    }

    public override unsafe void Update()
    {
        base.Update();

        // Proceeds only on ticks whose remainder mod 12 matches the instance ID's. Separate
        // consolidators therefore refresh on different ticks: a remainder of 5 runs on ticks 5,
        // 17, 29.
        ulong tickrate = 12;
        if ((ulong)gameObject.GetInstanceID() % tickrate != SystemHolder.instance.world.data.currentTick % tickrate)
        {
            return;
        }

        // A handle that no longer resolves to a Consolidator prop leaves the visuals unchanged.
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.Consolidator);
        if (prop == null)
        {
            return;
        }

        // Only whether this count is above zero matters for the indicator.
        int satisfiedCount = 0;
        for (int i = 0; i < prop->nodeCount; i++)
        {
            if (SystemHolder.instance.world.get(prop->getNode(i))->satisfied) {
                satisfiedCount++;
            }
        }

        this.outputSlot.SetAmount(prop->data.itemMaker.storedCount);
        this.outputSlot.maxAmount = prop->data.itemMaker.maxStored;

        if (this.workingIndicator != null) {
            this.workingIndicator.SetState(satisfiedCount > 0, false);
        }
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();

        
        var connectedLabel = new Label() { name = "count" };
        connectedLabel.AddToClassList("hudtext");
        tooltip.Add(connectedLabel);
        
        var storedLabel = new Label() { name = "stored" };
        storedLabel.AddToClassList("hudtext");
        tooltip.Add(storedLabel);
        
        var fullLabel = new Label() { name = "full" };
        fullLabel.AddToClassList("hudtext");
        tooltip.Add(fullLabel);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        Prop* prop = propHandle.p;

        int satisfiedCount = 0;
        for (int i = 0; i < prop->nodeCount; i++)
        {
            if (prop->getNode(i).p->satisfied) {
                satisfiedCount++;
            }
        }

        tooltip.Q<Label>("count").text = string.Format("Connected: {0} / {1}", satisfiedCount, prop->nodeCount);
        tooltip.Q<Label>("stored").text = string.Format("Stored: {0} / {1}", prop->data.itemMaker.storedCount, prop->data.itemMaker.maxStored);

        string fullTimeText = "Time until full: Never";
        // With no satisfied node the text stays Never. Otherwise the estimate assumes each
        // satisfied node adds one item at every 9000-tick boundary.
        if (satisfiedCount > 0)
        {
            int amountFree = prop->data.itemMaker.maxStored - prop->data.itemMaker.storedCount;

            // This is a ceiling division with a minimum of 1. For example, max 10, stored 3 and
            // two satisfied nodes gives 7 free and (7+1)/2 = 4 intervals. At tick 4500 that is
            // 4500 + 3 × 9000 = 31500 ticks, and 31500 / 60 = 525 seconds.
            int intervalsNeededToFill = Math.Max(1, (amountFree + satisfiedCount - 1) / satisfiedCount);
            ulong firstInterval = 9000ul - (SystemHolder.instance.world.data.currentTick % 9000ul);
            ulong restOfIntervals = 9000ul * ((ulong)intervalsNeededToFill - 1);
            ulong ticksUntilFull = firstInterval + restOfIntervals;

            // A full store shows Output Full instead of the estimate.
            fullTimeText = prop->data.itemMaker.storedCount == prop->data.itemMaker.maxStored ? "Output Full" : "Time until full: " + Utils.formatSecondsAsTime(ticksUntilFull / 60);
        }

        tooltip.Q<Label>("full").text = fullTimeText;
    }

    public override void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        // The indicator is optional; it starts off until Update decides.
        if (this.workingIndicator != null) {
            this.workingIndicator.Init(false);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
